/*
 * Shows the selected Wugong in a side panel and routes the panel's buttons. SetupWugong is the
 * entry point: it stores the Wugong and its list item, refreshes the equip buttons when a callback
 * is given, runs the detail page's Init and updateEffectsDisplay, then fills tier colors, name,
 * level, tier, effects and exp. It then picks a layout by type: 7 for hp and mp growth with
 * per-lane damage reduction, 8 for shenfa growth with per-lane dodge, any other positive type for
 * damage, qi, cooldown, mp cost and crit. OpenLevelUpView and OpenDetailView act on the Wugong
 * SetupWugong stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WugongDetailPanelControl : MonoBehaviour
{
    public ControlsWugongLevelUp levelUpControls;
    public WugongDetailPageControl detailPageControl;
    public LoaderWugong wugongLoader;
    public GameObject wugongPanel;
    public Button yungongButton;
    public Button unEquipButton;
    public Button levelUpButton;
    public Button detailButton;
    public int slotId;
    public Wugong wugong;
    public Image WugongNameImage;
    public Image wugongBorderImage;
    public Outline wugongBorderOutlineImage;
    public Image wugongTypeImage;
    public Text wugonNameText;
    public Text wugongLevelText;
    public Text tierText;
    public Text skillsText;
    public Text expText;
    public Text damageNHpUpText;
    public Text qiNMpUpText;
    public Text pathText;
    public Text mpText;
    public Text cdText;
    public Text criticalText;
    public Text topText;
    public Text midText;
    public Text bottomText;

    public Text factorTitleText;
    public Text damageFactorText;
    public Text qiFactorText;

    public GameObject sharedObj;
    public GameObject basicStatusObj;
    public GameObject threeLanesObj;
    public GameObject factorObj;
    /// <summary>
    /// Saved by SetupWugong for OpenLevelUpView to pass on to the level-up controls.
    /// </summary>
    WugongListItemControl currentWugongListControl;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenLevelUpView() {
        // Before any SetupWugong, wugong is null and both open methods do nothing.
        if (wugong != null) {
            levelUpControls.Init(wugong, currentWugongListControl);
        }
    }

    public void OpenDetailView() {
        if (wugong != null) {
            // Only shows the page; its content was filled when SetupWugong called Init.
            detailPageControl.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// A null selectedWugong returns early and keeps the previous wugong, so the flag passed on the
    /// next line is always true.
    /// </summary>
    public void SetupWugong(Wugong selectedWugong, PlayerData playerData, 
        PlayerCaculatedStatus playerCaculatedStatus, WugongListItemControl listButtonControl, Action<Wugong> callback) {
        if (selectedWugong == null) {
            return;
        }
        wugong = selectedWugong;
        UpdateDetailButtons(wugong != null);
        // The callback is only tested for null: a non-null value makes the loader refresh the
        // equip and unequip buttons for this Wugong.
        if (callback != null) {
            wugongLoader.UpdateEquipButton(yungongButton, unEquipButton, wugong);
        }
        currentWugongListControl = listButtonControl;
        detailPageControl.Init(wugong, playerData, playerCaculatedStatus);
        detailPageControl.updateEffectsDisplay(wugong);
        LoaderImage.LoadWugongTypeImage(wugongTypeImage, wugong.type);
        Color borderColor = new Color();
        // Same tier-indexed color lookup as the detail page, so tier must be valid in both tables.
        string borderHex = ColorPicker.borderColorTiers[wugong.tier];
        ColorUtility.TryParseHtmlString(borderHex, out borderColor);
        wugongBorderImage.color = borderColor;
        Color outlineColor = new Color();
        string outlinelHex = ColorPicker.borderOutlineColorTiers[wugong.tier];
        ColorUtility.TryParseHtmlString(outlinelHex, out outlineColor);
        wugongBorderOutlineImage.effectColor = outlineColor;

        // Same spacing scale as the detail page: 2 characters use 4, 3 use 2, 4 use 1.35, any
        // other length uses 1.
        if (wugong.name.Length == 2) {
            wugonNameText.lineSpacing = 4;
        } else if (wugong.name.Length == 3) {
            wugonNameText.lineSpacing = 2f;
        } else if (wugong.name.Length == 4) {
            wugonNameText.lineSpacing = 1.35f;
        } else if (wugong.name.Length == 5) {
            wugonNameText.lineSpacing = 1f;
        } else {
            wugonNameText.lineSpacing = 1f;
        }
        wugonNameText.text = wugong.name;
        // A limited Wugong keeps only the first two characters of the level text and adds a fixed
        // suffix in red, so that text must be at least two characters long.
        if (wugong.limited) {
            string text = WugongUtils.getTwoLinesWugongLevel(wugong.level).Substring(0, 2) + "瓶颈";
            wugongLevelText.text = ColorPicker.getRichTextWithColor(text, ColorPicker.colorDamageRed);
        } else {
            wugongLevelText.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);
        }
        // tier also indexes tierTextColor.
        tierText.text = ColorPicker.getRichTextWithColor(WugongUtils.getTierName(wugong.tier), ColorPicker.tierTextColor[wugong.tier]);
        // Reads the string built by updateEffectsDisplay, so this must run after the calls above.
        skillsText.text = detailPageControl.effectsString;
        // Shows current exp against the exp WugongUtils returns for this Wugong's level.
        expText.text = "经验: " + wugong.exp + " / " + WugongUtils.getWugongLevelExp(wugong);
        // Type 7 turns on the shared and three-lane blocks and hides the basic block; pathText is
        // reused for mp regeneration per second, and the lane texts show defRates 0 to 2 as
        // percentages.
        if (wugong.type == 7) {
            threeLanesObj.SetActive(true);
            sharedObj.SetActive(true);
            basicStatusObj.SetActive(false);
            factorObj.SetActive(true);
            damageNHpUpText.text = "气血: +" + ColorPicker.getRichTextWithColor(wugong.GetCurrentHpUp() + string.Empty, ColorPicker.colorGreenHp);
            qiNMpUpText.text = "内力: +" + ColorPicker.getRichTextWithColor(wugong.GetCurrentMpUp() + string.Empty, ColorPicker.colorMp);
            factorTitleText.text = "每层增加";
            damageFactorText.text = ColorPicker.getRichTextWithColor(wugong.hpGrowth + string.Empty, ColorPicker.colorGreenHp);
            qiFactorText.text = ColorPicker.getRichTextWithColor(wugong.mpGrowth + string.Empty, ColorPicker.colorMp);
            pathText.text = "内力回复: " + wugong.mpGen + "/秒";
            topText.text = "上路减伤: " + wugong.defRates[0] + "%";
            midText.text = "中路减伤: " + wugong.defRates[1] + "%";
            bottomText.text = "下路减伤: " + wugong.defRates[2] + "%";
        } else if (wugong.type == 8) {
            sharedObj.SetActive(false);
            threeLanesObj.SetActive(true);
            basicStatusObj.SetActive(false);
            factorObj.SetActive(true);
            damageNHpUpText.text = "敏: +" + ColorPicker.getRichTextWithColor(wugong.GetCurrentShenfaUp().ToString(), ColorPicker.colorLightBlue);
            qiNMpUpText.text = string.Empty;
            factorTitleText.text = "每层增加";
            damageFactorText.text = ColorPicker.getRichTextWithColor(wugong.shenfaGrowth.ToString("F1"), ColorPicker.colorLightBlue);
            qiFactorText.text = string.Empty;
            topText.text = "上路闪避: " + wugong.dodgeRates[0] + "%";
            midText.text = "中路闪避: " + wugong.dodgeRates[1] + "%";
            bottomText.text = "下路闪避: " + wugong.dodgeRates[2] + "%";
        } else if (wugong.type > 0) {
            sharedObj.SetActive(true);
            threeLanesObj.SetActive(false);
            basicStatusObj.SetActive(true);
            factorObj.SetActive(true);
            // A null playerCaculatedStatus counts as no cooldown or mp reduction; shenfa always
            // comes from playerData.
            float cd = WugongUtils.GetCurrentCD(wugong,
                        WugongUtils.GetPlayerShenfa(playerData),
                        playerCaculatedStatus != null? playerCaculatedStatus.cdReduce : 0);
            pathText.text = "弹道: " + WugongUtils.getWugongPath(wugong.path);
            mpText.text = "耗内: " + wugong.GetAfterMpReduceMp(playerCaculatedStatus != null? 
                playerCaculatedStatus.mpReduce : 0);
            cdText.text = "冷却: " + cd.ToString("F1") + "s";
            // criticalRate is a fraction truncated to a whole percent, e.g. 0.157 shows 15%.
            criticalText.text = "暴击: " + ((int)(wugong.criticalRate * 100)) + "%";
            int extraDamageUp = 0;
            int extraQiUp = 0;

            factorTitleText.text = "<color=#ff6280>伤害</color>/<color=#f8ff3b>真气</color> 加成";

            string damageFactorsStrings = string.Empty;
            // dmgFactorTier, type, qiStatus and qiFactorTier are 1-based indexes into WugongUtils
            // tables, so each must be at least 1; the extra damage is the tier factor times the
            // player's value for this type, truncated to int.
            extraDamageUp += (int)((WugongUtils.damageWugongFactors[wugong.dmgFactorTier - 1])
                            * WugongUtils.getWugongValueByType(wugong.type, playerCaculatedStatus));
            // Lists the type name followed by the factor tier name.
            damageFactorsStrings +=
                WugongUtils.wugongTypeNames[wugong.type - 1] +
                WugongUtils.factorNames[wugong.dmgFactorTier - 1] + " ";

            if (damageFactorsStrings == string.Empty) {
                damageFactorsStrings = "无";
            }

            string qiFactorsStrings = string.Empty;
            // Extra qi works the same way, with the qiFactorTier factor times the player's value
            // for qiStatus.
            extraQiUp += (int)((WugongUtils.qiStatusFactors[wugong.qiFactorTier - 1])
                        * WugongUtils.getStatusValueByType(wugong.qiStatus, playerCaculatedStatus));
            qiFactorsStrings +=
                WugongUtils.statusNames[wugong.qiStatus - 1] +
                WugongUtils.factorNames[wugong.qiFactorTier - 1] + " ";
            if (qiFactorsStrings == string.Empty) {
                qiFactorsStrings = "无";
            }

            damageFactorText.text = damageFactorsStrings;
            qiFactorText.text = qiFactorsStrings;
            // Base damage grows linearly with level before truncation: damage 100 at level 20 with
            // a growth of 0.05 shows 200, followed by the extra damage in red.
            damageNHpUpText.text = "伤害: " 
                    + ((int)(wugong.damage *
                    (1 + (wugong.level * WugongUtils.wugongDamageLevelGrowth)))) + " + " +
                    ColorPicker.getRichTextWithColor(extraDamageUp + string.Empty, ColorPicker.colorDamageRed);
            // Qi uses the same linear growth with its own per-level rate.
            qiNMpUpText.text = "真气: " + ((int)(wugong.qi *
                    (1 + (wugong.level * WugongUtils.wugongQiLevelGrowth)))) +
                    " + " +
                    ColorPicker.getRichTextWithColor(extraQiUp + string.Empty, ColorPicker.colorQiYellow);
        }
    }

    /// <summary>
    /// Equip and unequip buttons are shown or hidden together.
    /// </summary>
    public void UpdateYungongButton(bool show) {
        yungongButton.gameObject.SetActive(show);
        unEquipButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// SetupWugong calls this with true to show the level-up and detail buttons.
    /// </summary>
    public void UpdateDetailButtons(bool show) {
        levelUpButton.gameObject.SetActive(show);
        detailButton.gameObject.SetActive(show);
    }
}
