/*
 * Fills a detail page for one Wugong: tier colors for border and outline, type icon, name,
 * description, level text, stat bonuses at the current level and at level 100, and a rich-text
 * list of effects. Init drives everything, handing the Wugong to WugongRouteControl and calling
 * updateEffectsDisplay. That method builds effectsString and feeds an effect map and a one-item
 * list to LoaderAllEffects, using updateWugongEffectMap to merge static effects by effect ID.
 * Other components read effectsString only after updateEffectsDisplay has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WugongDetailPageControl : MonoBehaviour {
    private Wugong currentWugong;
    public Image WugongNameImage;
    public Image wugongBorderImage;
    public Image wugongTypeImage;
    public Outline wugongBorderOutlineImage;
    public Text wugongNameText;
    public Text wugongLevelText;
    public Text wugongDescriotionText;
    public LoaderAllEffects effectsLoader;
    public WugongRouteControl wugongRouteControl;
    public Text currentBuffText;
    /// <summary>
    /// Rebuilt on each updateEffectsDisplay call; WugongDetailPanelControl reads it into its skills
    /// text after that call.
    /// </summary>
    public string effectsString = string.Empty;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Init(Wugong wugong, PlayerData playerData, PlayerCaculatedStatus playerCaculatedStatus) {
        currentWugong = wugong;
        // A null Wugong stops here after clearing currentWugong, so every widget keeps whatever
        // the previous Init drew.
        if (wugong == null) {
            return;
        }
        // SetWugong must come before the route control's Init, which reads the stored Wugong.
        wugongRouteControl.SetWugong(wugong);
        wugongRouteControl.Init();
        LoaderImage.LoadWugongTypeImage(wugongTypeImage, wugong.type);
        Color borderColor = new Color();
        // tier indexes both color tables directly, so it must be a valid index into
        // borderColorTiers and borderOutlineColorTiers.
        ColorUtility.TryParseHtmlString(ColorPicker.borderColorTiers[wugong.tier], out borderColor);
        wugongBorderImage.color = borderColor;
        Color outlineColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.borderOutlineColorTiers[wugong.tier], out outlineColor);
        wugongBorderOutlineImage.effectColor = outlineColor;
        updateLinesData(wugong);
        updateEffectsDisplay(wugong);


        // Line spacing shrinks as the name gets longer: 2 characters use 4, 3 use 2, 4 use 1.35,
        // and any other length, including 5, uses 1.
        if (wugong.name.Length == 2) {
            wugongNameText.lineSpacing = 4;
        } else if (wugong.name.Length == 3) {
            wugongNameText.lineSpacing = 2f;
        } else if (wugong.name.Length == 4) {
            wugongNameText.lineSpacing = 1.35f;
        } else if (wugong.name.Length == 5) {
            wugongNameText.lineSpacing = 1f;
        } else {
            wugongNameText.lineSpacing = 1f;
        }
        wugongNameText.text = wugong.name;
        // A '|' splits the description: "A|B" shows A, then B on a new line in color #89fdf9; no
        // '|' shows the text as is; two or more '|' leave it blank.
        string[] lines = wugong.description.Split('|');
        if (lines.Length == 2){
            wugongDescriotionText.text = lines[0]
                        + $"\n" + "<color=#89fdf9>"
                        + lines[1] + "</color>";
        } else if (lines.Length == 1) {
            wugongDescriotionText.text = lines[0];
        } else {
            wugongDescriotionText.text = string.Empty;
        }
        wugongLevelText.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);

        // Bonuses at the current level and at level 100 are read with the same index i, so both
        // arrays must be as long as statsArray and covered by statusWugongNames.
        int[] statsArray = WugongUtils.GetLevelRewardValues(wugong, wugong.level);
        int[] statusArray100 = WugongUtils.GetLevelRewardValues(wugong, 100);
        string currentLevelSkillText = "";
        string maxLevelSkillText = "";
        for(int i = 0; i < statsArray.Length; i++) {
            // The first five stats are tinted light blue and the rest qi yellow.
            string color = i < 5 ? ColorPicker.colorLightBlue: ColorPicker.colorQiYellow;
            // Zero bonuses are skipped: values {0, 12, 0} add only the second stat's name followed
            // by 12.
            if (statsArray[i] != 0) {
                currentLevelSkillText += 
                    ColorPicker.getRichTextWithColor(WugongUtils.statusWugongNames[i] + statsArray[i] + " ", color);
            }
            if (statusArray100[i] != 0) {
                maxLevelSkillText +=
                    ColorPicker.getRichTextWithColor(WugongUtils.statusWugongNames[i] + statusArray100[i] + " ", color);
            }
        }
        // When no bonus is nonzero the line shows the fixed placeholder instead of being empty.
        currentLevelSkillText = currentLevelSkillText == string.Empty ? "无": currentLevelSkillText;
        maxLevelSkillText = maxLevelSkillText == string.Empty? "无": maxLevelSkillText;
        currentBuffText.text = "当前提升:\n" + currentLevelSkillText + "\n" + "满级提升:\n"+ maxLevelSkillText;
    }

    public void updateLinesData(Wugong wugong) {
        
    }

    /// <summary>
    /// Static effects come first, gray when at display level 0 and blue with the level otherwise,
    /// followed by at most one entry summarizing the skill effects.
    /// </summary>
    public void updateEffectsDisplay(Wugong wugong) {
        if (wugong == null) {
            return;
        }
        // Reset first because the method appends to the field and can run several times for one
        // page, as SetupWugong does right after Init.
        effectsString = string.Empty;
        List<Wugong> wugongs = new List<Wugong>();
        Dictionary<int, WugongEffect> map = new Dictionary<int, WugongEffect>();
        wugongs.Add(wugong);
        // A fresh map per call keeps display levels from earlier calls from accumulating.
        updateWugongEffectMap(map, wugong);

        foreach(int id in map.Keys) {
            WugongEffect effect = map[id];
            // updateWugongEffectMap stores locked effects with displayLevel 0, as can unlocked
            // data whose level is 0; both show gray without a number.
            if (effect.displayLevel == 0) {
                effectsString +=
                ColorPicker.getRichTextWithColor(effect.name, ColorPicker.colorLightGray) + " ";
            } else {
                effectsString +=
                ColorPicker.getRichTextWithColor(effect.name + effect.displayLevel, ColorPicker.colorLightBlue) + " ";
            }
        }

        string dynamicEffectName = string.Empty;
        int dynamicEffectDisplayLevel = 0;
        // The name comes from the last skillEffect entry, unlocked or not, while the level is the
        // highest displayLevel among entries whose getWugongLevel has been reached. E.g. entries
        // unlocking at 10 and 50 with levels 1 and 2, at Wugong level 30, give the last name plus
        // 1.
        for (int i = 0; i < wugong.skillEffect.Count; i++) {
            dynamicEffectName = wugong.skillEffect[i].name;
            if (wugong.level >= wugong.skillEffect[i].getWugongLevel) {
                if (dynamicEffectDisplayLevel < wugong.skillEffect[i].displayLevel) {
                    dynamicEffectDisplayLevel = wugong.skillEffect[i].displayLevel;
                }
            }
        }
        // No skill effects leaves the name empty and adds nothing; any unlocked one shows red with
        // its level, none unlocked shows gray.
        if (dynamicEffectName != string.Empty) {
            if (dynamicEffectDisplayLevel > 0) {
                dynamicEffectName += dynamicEffectDisplayLevel;
                effectsString +=
                ColorPicker.getRichTextWithColor(dynamicEffectName, ColorPicker.colorDamageRed) + " ";
            } else {
                effectsString +=
                ColorPicker.getRichTextWithColor(dynamicEffectName, ColorPicker.colorLightGray) + " ";
            }
        }
        // The loader receives the merged map and a list holding only this Wugong.
        effectsLoader.updateEffectMap(map);
        effectsLoader.updateEffectList(wugongs);
    }

    /// <summary>
    /// Merges one Wugong's static effects into map by effect id, so one map passed for several
    /// Wugongs sums the levels of shared effects.
    /// </summary>
    public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Wugong wugong) {
        if (wugong != null && wugong.staticEffect.Count > 0) {
            for (int i = 0; i < wugong.staticEffect.Count; i++) {
                // Unlocked effect: an existing entry gains this display level, capped at this
                // entry's maxLevel, e.g. 2 + 3 with maxLevel 4 gives 4; a new id stores a
                // WugongEffect built from the entry.
                if (wugong.staticEffect[i].getWugongLevel <= wugong.level) {
                    if (map.ContainsKey(wugong.staticEffect[i].id)) {
                        int originalDisplayLevel = map[wugong.staticEffect[i].id].displayLevel;
                        int nextDisplayLevel = wugong.staticEffect[i].displayLevel;
                        int maxLevel = wugong.staticEffect[i].maxLevel;
                        map[wugong.staticEffect[i].id].displayLevel = originalDisplayLevel + nextDisplayLevel >= maxLevel ?
                            maxLevel : originalDisplayLevel + nextDisplayLevel;
                    } else {
                        WugongEffect nextEffect = new WugongEffect(wugong.staticEffect[i]);
                        map[wugong.staticEffect[i].id] = nextEffect;
                    }
                } else {
                    // Locked effect: an existing entry is left alone, and a new id is stored with
                    // displayLevel 0 so it still lists; a later unlocked entry with that id then
                    // adds to 0.
                    if (map.ContainsKey(wugong.staticEffect[i].id)) {
                        continue;
                    }
                    WugongEffect newEffect = new WugongEffect(wugong.staticEffect[i]);
                    newEffect.displayLevel = 0;
                    map[wugong.staticEffect[i].id] = newEffect;
                }
            }
        }
    }
}
