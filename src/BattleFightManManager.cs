/*
 * Drives one fighter's battle panel: Init binds a FightMan and fills name, portrait and bars, then
 * Update polls that fighter every frame, redrawing HP only when it changes and regenerating MP
 * over time. At zero HP it tints the portrait red, stops polling and reports the defeat to the
 * BattleController. DamageAnimation and HealAnimation spawn floating texts and hit effects under
 * aboveHeadHolder, each destroyed after its animation clip ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleFightManManager : MonoBehaviour
{
    public Text name;
    public Image headImage;
    public Text hpText;
    public Text mpText;
    public Image hpBar;
    public Image mpBar;
    public BattleController battlerController;
    public GameObject floatingDamageParentPrefab;
    public GameObject floatingDamageEnemyParentPrefab;
    public GameObject floatingHealParentPrefab;
    public GameObject aboveHeadHolder;

    /// <summary>
    /// Last HP drawn; Update redraws the HP bar only when the fighter's hp differs from it.
    /// </summary>
    private int prevHp;

    /// <summary>
    /// MP regenerated per second; the default is replaced by the fighter's own rate in Init.
    /// </summary>
    private float mpGen = 30;

    private bool pause;

    private FightMan fightMan;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Mirrors the flag onto the bound FightMan, so Init must have run first.
    /// </summary>
    public void SetPause(bool isPause)
    {
        pause = isPause;
        fightMan.isPaused = isPause;
    }

    // Update is called once per frame
    void Update()
    {
        if(fightMan != null && !pause)
        {
            // Example: hp drops from 80 to 55, the bar redraws once and prevHp becomes 55, so
            // later frames skip this block until hp changes again.
            if (prevHp != fightMan.hp)
            {
                UpdateBar(hpText, hpBar, fightMan.hp, fightMan.maxHp);
                prevHp = fightMan.hp;
                if (fightMan.hp <= 0)
                {
                    headImage.color = new Color32(242, 30, 30, 255);
                    // Pausing here keeps Update from reaching this branch again, so the controller
                    // hears of the defeat only once per Init.
                    pause = true;
                    battlerController.FightManDefeated();
                }
            }

            if (!fightMan.isNeishang)
            {
                // Example: mpGen 30 at a 0.02 s frame adds 0.6 MP, or 0.3 when isNeishang halves
                // it; the sum is clamped to maxMp.
                float mp = fightMan.mp + (mpGen * Time.deltaTime);
                fightMan.mp = mp > fightMan.maxMp ? fightMan.maxMp : mp;
            }
            else
            {
                float mp = fightMan.mp + ((mpGen * Time.deltaTime) / 2);
                fightMan.mp = mp > fightMan.maxMp ? fightMan.maxMp : mp;
            }
            UpdateBar(mpText, mpBar, fightMan.mp, fightMan.maxMp);
        }
    }

    /// <summary>
    /// Binds the panel to a fighter and resets it, so a panel reused after a defeat is unpaused and
    /// its red tint cleared.
    /// </summary>
    public void Init(FightMan fightMan)
    {
        this.fightMan = fightMan;
        // A positive npcId picks an opponent portrait, a user-style head for PVP enemies;
        // otherwise the player's own head is shown.
        if (fightMan.npcId > 0)
        {
            if (fightMan.isPvpEnemey)
            {
                LoaderImage.LoadUserHeadImage(headImage, fightMan.npcId);
            }
            else
            {
                LoaderImage.LoadHeadImage(headImage, fightMan.npcId);
            }
        }
        else
        {
            int headIndex = UniversalClass.playerData.imageIndex;
            if (UniversalClass.playerData.genderF)
                headIndex = headIndex + 4;
            LoaderImage.LoadUserHeadImage(headImage, headIndex);
        }
        headImage.color = new Color32(255, 255, 255, 255);


        prevHp = fightMan.maxHp;
        pause = false;
        mpGen = fightMan.mpGen;

        name.text = fightMan.name;
        UpdateBar(hpText, hpBar, fightMan.hp, fightMan.maxHp);
        UpdateBar(mpText, mpBar, fightMan.mp, fightMan.maxMp);
    }

    /// <summary>
    /// Clamps value to 0..maxValue, writes it as "value / max" and sets the fill ratio; e.g. 150 of
    /// 100 shows 100 / 100 and a full bar.
    /// </summary>
    public void UpdateBar(Text barText, Image barImage, int value, int maxValue)
    {
        if(value >= maxValue)
        {
            value = maxValue;
        }

        if (value <= 0)
        {
            value = 0;
        }

        barText.text = value + " / " + maxValue;

        float fillAmount = (float)value / (float)maxValue;

        if (fillAmount >= 1)
        {
            fillAmount = 1;
        }
        // A maxValue of 0 leaves 0/0, whose NaN ratio is drawn as an empty bar.
        if (fillAmount <= 0 || float.IsNaN(fillAmount))
        {
            fillAmount = 0;
        }

        barImage.fillAmount = fillAmount;
    }

    /// <summary>
    /// Float overload used for MP: the text truncates, so 45.7 of 100 reads 45 / 100 while the bar
    /// fills to 0.457.
    /// </summary>
    public void UpdateBar(Text barText, Image barImage, float value, int maxValue)
    {
        if (value >= maxValue)
        {
            value = maxValue;
        }

        if (value <= 0)
        {
            value = 0;
        }
        
        barText.text = (int) value + " / " + maxValue;

        float fillAmount = value / (float)maxValue;
        if (fillAmount >= 1)
        {
            fillAmount = 1;
        }
        if (fillAmount <= 0 || float.IsNaN(fillAmount))
        {
            fillAmount = 0;
        }

        barImage.fillAmount = fillAmount;
    }

    /// <summary>
    /// Shows a floating damage text and a hit effect; path indexes both the effect object and the
    /// WugongUtils position and rotation tables.
    /// </summary>
    public void DamageAnimation(string text, bool isEnemy, bool isCritical, bool isMissed, int path)
    {
        // Base object which is going to be parent of the damage text
        var gameObj = isEnemy ?
            Instantiate(floatingDamageEnemyParentPrefab):
            Instantiate(floatingDamageParentPrefab);

        // Put under above-head holder
        gameObj.transform.SetParent(aboveHeadHolder.transform, false);

        // randomize the damage number position
        var randomizedX = Random.Range(-50, 0);
        // Integer Random.Range excludes its maximum, so X is -50..-1 and Y is -40..-1 for enemies
        // or -25..25 otherwise.
        var randomizedY = isEnemy ? Random.Range(-40, 0) : Random.Range(-25, 26);
        gameObj.transform.localPosition = new Vector3(randomizedX, randomizedY, 0);

        // Get objects controls to edit text and animation
        var floatingDamage = gameObj.GetComponent<FloatingDamageContainer>();
        floatingDamage.floatingDamageText.SetText(text);
        var animator = floatingDamage.floatingDamageText.animator;
        var clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        // A miss takes precedence over a critical; plain hits keep the prefab's color and size.
        if (isMissed)
        {
            floatingDamage.floatingDamageText.SetTextColor(ColorPicker.colorMissTextColor);
            floatingDamage.floatingDamageText.SetTextSize(70);
        }
        else if (isCritical)
        {
            floatingDamage.floatingDamageText.SetTextColor(ColorPicker.colorCriticalTextColor);
            floatingDamage.floatingDamageText.SetTextSize(85);
        }
        Destroy(gameObj, clipInfo[0].clip.length);

        // Create attack effect
        var effectObj = Instantiate(WugongUtils.getTakingDamageEffectObject(path));
        // Parenting keeps the world transform here, so scale and local placement are set right
        // after.
        effectObj.transform.SetParent(aboveHeadHolder.transform);
        effectObj.transform.localScale = Vector3.one;
        // Apply other effects
        if (isEnemy)
        {
            effectObj.transform.localPosition = WugongUtils.enemyDamageEffectPosition[path];
            effectObj.transform.localRotation = Quaternion.Euler(0f, 0f, WugongUtils.enemeyDamageEffectRotateZ[path]);
        }
        else
        {
            effectObj.transform.localPosition = WugongUtils.playerDamageEffectPosition[path];
            effectObj.transform.localRotation = Quaternion.Euler(0f, 0f, WugongUtils.playerDamageEffectRotateZ[path]);
        }
        // Destroy effect object
        var effectAnimator = effectObj.GetComponent<Animator>();
        var effectClipInfo = effectAnimator.GetCurrentAnimatorClipInfo(0);
        Destroy(effectObj, effectClipInfo[0].clip.length);

        // Lastly blink to attacked head
        HeadDamageBlink(isMissed);
    }

    public void HeadDamageBlink(bool isMissed)
    {
        // Get objects controls to edit text and animation
        Animator anim =
            this.headImage.gameObject.GetComponent<Animator>();
        if (isMissed)
        {
            anim.SetTrigger("MissTrigger");
        }
        else
        {
            anim.SetTrigger("DamageTrigger");
        }
        
    }

    /// <summary>
    /// Spawns a "+value" text centered on the holder, light blue for MP and green for HP, removed
    /// when its clip ends.
    /// </summary>
    public void HealAnimation(int value, bool isMp = false)
    {
        
        // Create floating heal text
        GameObject gameObj =
            Instantiate(floatingHealParentPrefab);
        gameObj.transform.SetParent(aboveHeadHolder.transform, false);
        gameObj.transform.localPosition = new Vector3(0, 0, 0);
        FloatingDamageContainer floatingHeal =
            gameObj.GetComponent<FloatingDamageContainer>();
        floatingHeal.floatingDamageText.SetText("+" + value.ToString());
        Animator anim = floatingHeal.floatingDamageText.animator;
        AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo(0);
        if (isMp)
        {
            floatingHeal.floatingDamageText.SetTextColor(ColorPicker.colorLightBlue);
        }
        else
        {
            floatingHeal.floatingDamageText.SetTextColor(ColorPicker.colorGreenHp);
        }
        Destroy(gameObj, clipInfo[0].clip.length);
    }
}
