 using UnityEngine;
 using System;
 
 /// <summary>
 /// Counts down to local midnight and triggers a black-market refresh once each time the count
 /// reaches zero.
 /// </summary>
 public class BlackMarketTimer : MonoBehaviour
 {
     #region Attributes
     public UnityEngine.UI.Text text;
     public ShopSceneSystem shopSceneSystem;
 
     private float timeLeft = 100f;
     private bool midnightUpdated;
     #endregion
 
     #region Unity Methods
     void Start()
     {
         midnightUpdated = false;
     }
 
     private void OnEnable()
     {
         DateTime now = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime();
         // Next local midnight; for example 22:30 gives 5400 seconds.
         DateTime daystart = now.AddDays(1).Date;
         TimeSpan diff = daystart - now;
         timeLeft = (float)diff.TotalSeconds;
     }
 
     // Update is called once per frame
     void Update()
     {
         timeLeft -= Time.deltaTime;
         int remainSeconds = (int)Mathf.Round(timeLeft);
         int hours = remainSeconds / 3600;
         int minutes = (remainSeconds % 3600) / 60;
         // Only an exact rounded zero fires, once per midnight: the flag clears once the count has
         // left zero, so the next midnight fires too.
         if (remainSeconds == 0 && !midnightUpdated)
         {
             midnightUpdated = true;
             timeLeft += 86400f; // counts to the next midnight
             shopSceneSystem.UpdateBlackMarketAtMidnight();
         }
         else if (remainSeconds != 0)
         {
             midnightUpdated = false;
         }
         // Under an hour only minutes show, so the last 59 seconds read "0分钟".
         if (hours == 0)
         {
             text.text = minutes + "分钟";
         }
         else
         {
             text.text = hours + "小时" + minutes + "分钟";
         }
 
 
     }
     #endregion
 }
