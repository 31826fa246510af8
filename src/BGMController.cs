 /*
  * Keeps one FMOD Studio event instance for background music and swaps it on request: each Play
  * method stops and releases the current instance, then creates, starts and stores a new one from
  * a fixed event path. isPlayingMain records whether the main track was the last one requested,
  * and battle music also sets its "level" parameter from the given intensity.
  */
 using UnityEngine;
 
 // A BGM loader will control the BGM played in the game
 public class BGMController : MonoBehaviour
 {
     private FMOD.Studio.EventInstance musicEvent;
 
     public bool isPlayingMain = false;
 
 
     #region Unity Methods
     // Use this for initialization
     void Start()
     {
     }
 
     // Update is called once per frame
     void Update()
     {
     }
     #endregion
 
     #region BGM Change Methods
     public void StopPlay()
     {
         musicEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
         musicEvent.release();
     }
 
     public void PlayBattleMusic(float intensity)
     {
         isPlayingMain = false;
         StopPlay();
         musicEvent = FMODUnity.RuntimeManager.CreateInstance("event:/Music/Zhandou");
         musicEvent.start();
         musicEvent.setParameterValue("level", intensity);
     }
 
     public void PlayLoginMusic()
     {
         isPlayingMain = false;
         StopPlay();
         musicEvent = FMODUnity.RuntimeManager.CreateInstance("event:/Music/Denglu");
         musicEvent.start();
     }
 
 
     public void PlayMainMusic()
     {
         isPlayingMain = true;
         StopPlay();
         musicEvent = FMODUnity.RuntimeManager.CreateInstance("event:/Music/Main");
         musicEvent.start();
     }
     #endregion
 }
