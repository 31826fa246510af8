/*
 * Shows one active buff as a name label and a shrinking fill bar, counting its duration down each
 * frame once Init has run. Init takes the duration from the effect's list: the only entry, or the
 * entry for the effect's level. For effect id 47 it also arms a repeating 2-second timer that
 * calls the circle callback with the current stack count. RefreshTimeLeft adds a stack and
 * restarts the countdown. When time runs out, the destroy callback receives the effect id and the
 * GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
public class BuffItemControl:MonoBehaviour
{
    public Text effectShortName;
    public Image progressImage;
    private int stack = 1;
    public int effectId;
    float totalTime;
    float totalTimeLeft;
    float triggerCircle;
    float currentCircleLeft;
    bool hasCircleEffect;
    bool started;

    System.Action<int> circleCallback;
    System.Action<int> destroyCallback;

    public void Init(WugongEffect effect, System.Action<int> circleAction, System.Action<int> destoryAction)
    {
        if(effect.buffDurations != null)
        {
            if(effect.buffDurations.Length == 1)
            {
                totalTime = effect.buffDurations[0];
            }else if(effect.buffDurations.Length > 1)
            {
                // Level is 1-based: a level 3 effect reads buffDurations[2].
                totalTime = effect.buffDurations[effect.level - 1];
            }
        }
        
        totalTimeLeft = totalTime;
        effectShortName.text = effect.buffName;
        effectId = effect.id;
        switch (effectId)
        {
            case 47: //公孙树叶从天而降
                triggerCircle = 2f;
                currentCircleLeft = triggerCircle;
                hasCircleEffect = true;
                break;
        }
        progressImage.fillAmount = 1f;
        circleCallback = circleAction;
        destroyCallback = destoryAction;
        started = true;
    }

    public void RefreshTimeLeft()
    {
        // Each refresh adds one stack with no upper bound; the count is what the circle callback
        // receives.
        stack++;
        progressImage.fillAmount = 1f;
        totalTimeLeft = totalTime;
    }

    public void TriggerCircleEffect()
    {
        circleCallback(stack);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            totalTimeLeft -= Time.deltaTime;
            // Example: a totalTime of 10 with 2.5 seconds left gives a fill of 0.25.
            progressImage.fillAmount = totalTimeLeft / totalTime;
            if (hasCircleEffect)
            {
                currentCircleLeft -= Time.deltaTime;
                if(currentCircleLeft <= 0)
                {
                    TriggerCircleEffect();
                    // Resets to a full period instead of carrying the overshoot, so one long frame
                    // fires at most one tick.
                    currentCircleLeft = triggerCircle;
                }
            }
            if (totalTimeLeft <= 0)
            {
                // The callback runs before Destroy, so the owner is told while this object still
                // exists.
                destroyCallback(effectId);
                GameObject.Destroy(this.gameObject);
            }
        }
    }


}
