/*
 * Shows the player's stamina as current / max and regenerates it. Start writes the text and
 * launches an endless coroutine that counts the shared countdown in UniversalClass down one second
 * at a time, adds a point if stamina is below its maximum and restarts the countdown. Returning
 * from pause rewrites the text after 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StaminaDisplayControl : MonoBehaviour
{

    public Text staminaDisplay;
    private float tickDelay = 1f;

    // Start is called before the first frame update
    void Start()
    {
        UpdateStaminaInstantly();
        StartCoroutine(StartStaminaCircle());
    }

    void OnDisable()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator StartStaminaCircle()
    {
        while (true) {
            while (UniversalClass.StaminaUpSecondLeft > 0) {
                yield return new WaitForSeconds(tickDelay);
                UniversalClass.StaminaUpSecondLeft -= (int)tickDelay;
            }

            if (UniversalClass.playerData != null && UniversalClass.playerData.stamina < UniversalClass.playerData.staminaMax) {
                UniversalClass.playerData.stamina += 1;
                UpdateStaminaInstantly();
            }
            // The countdown is in seconds, so StaminaUpCircle 60 with staminaRegSpeed 200 gives
            // the next point after 60 * 100 / 200 = 30 seconds; a higher speed shortens the wait.
            UniversalClass.StaminaUpSecondLeft = UniversalClass.StaminaUpCircle * 100 / UniversalClass.playerData.staminaRegSpeed;
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
        }
        else {
            StartCoroutine(UpdateUIWithDelay(0.2f));
        }
    }

    IEnumerator UpdateUIWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        staminaDisplay.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
    }

    public void UpdateStaminaInstantly() {
        staminaDisplay.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
    }
}
