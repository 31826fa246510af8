/*
 * Fills two scroll lists with entries built from effectPrefab: one from the stored effect
 * dictionary, and one per stored Wugong from its skill effects. The data arrives through
 * updateEffectMap and updateEffectList, and is read only when updateListData runs. That method
 * clears both lists and then rebuilds them. Each entry gets a colored name with a level label. Its
 * description has every occurrence of the text value replaced by the slash-joined per-level
 * values, with the current level highlighted. updateEntryWugongData is a separate path that
 * appends one item's or title's effects to the first list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class LoaderAllEffects : MonoBehaviour
{
    public GameObject effectPrefab;
    /// <summary>
    /// Set only through updateEffectMap; a null map is treated as empty when the list is rebuilt.
    /// </summary>
    Dictionary<int, WugongEffect> effectMap;
    /// <summary>
    /// Set only through updateEffectList; when it is null or empty, the skill section is skipped
    /// entirely.
    /// </summary>
    List<Wugong> skillEffectWugongList;
    public GameObject listContentObject;
    public GameObject skillListContentObject;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Stores the reference only; nothing is redrawn until updateListData is called.
    /// </summary>
    public void updateEffectMap(Dictionary<int, WugongEffect> map)
    {
        this.effectMap = map;
    }
    /// <summary>
    /// Like updateEffectMap, this only stores the list; the skill entries are built later in
    /// updateListData.
    /// </summary>
    public void updateEffectList(List<Wugong> list)
    {
        this.skillEffectWugongList = list;
    }
    public void updateListData()
    {
        // Destroy is deferred to the end of the frame, so removing entries here does not change
        // the children being walked; the old entries are gone before the next frame.
        foreach (Transform t in listContentObject.transform)
        {
            Destroy(t.gameObject);
        }
        foreach (Transform t in skillListContentObject.transform)
        {
            Destroy(t.gameObject);
        }
        if (effectMap == null)
        {
            effectMap = new Dictionary<int, WugongEffect>();
        }
        List<WugongEffect> effects = effectMap.Values.ToList();
        for (int i = 0; i < effects.Count; i++)
        {
            // A displayLevel of 0 replaces the numbered label with a fixed label, so an unlearned
            // effect never shows a level number.
            string level = "(等级" + effects[i].displayLevel + ")";
            if (effects[i].displayLevel == 0)
            {
                level = "(尚未习得)";
            }
            // The same color string drives both the rich-text name and, once parsed below, the
            // tint of nameImage.
            string color = ColorPicker.GetEffectColorFromScale(effects[i].displayLevel, effects[i].maxLevel);
            string nameText = ColorPicker.getRichTextWithColor(effects[i].name + level, color);
            string descriptionText = effects[i].description;
            // Both branches build the same slash-joined string and differ only in the percent sign
            // after each value. Example: values [5, 10, 15] with displayLevel 2 give 5%/, then a
            // highlighted 10%, then /15%, because index j is highlighted when displayLevel equals
            // j + 1. A displayLevel of 0, or one above the array length, highlights nothing.
            if (effects[i].isPercent)
            {
                string valueStr = string.Empty;
                for (int j = 0; j < effects[i].values.Length; j++)
                {
                    if (effects[i].displayLevel == j + 1)
                    {
                        valueStr += ColorPicker.getWugongColorPrefix() + effects[i].values[j] + "%" + ColorPicker.getColorEnd();
                    }
                    else
                    {
                        valueStr += effects[i].values[j] + "%";
                    }
                    if (j != effects[i].values.Length - 1)
                    {
                        valueStr += "/";
                    }
                }
                // Replace swaps every occurrence of the literal text value in the description, so
                // a description without that text is shown unchanged.
                descriptionText = descriptionText.Replace("value", valueStr);
            }
            else
            {
                string valueStr = string.Empty;
                for (int j = 0; j < effects[i].values.Length; j++)
                {
                    if (effects[i].displayLevel == j + 1)
                    {
                        valueStr += ColorPicker.getWugongColorPrefix() + effects[i].values[j] + string.Empty + ColorPicker.getColorEnd();
                    }
                    else
                    {
                        valueStr += effects[i].values[j] + string.Empty;
                    }
                    if (j != effects[i].values.Length - 1)
                    {
                        valueStr += "/";
                    }
                }
                descriptionText = descriptionText.Replace("value", valueStr);
            }
            GameObject effectObj = Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);
            EffectListEntryControl entryControl = effectObj.GetComponent<EffectListEntryControl>();
            entryControl.nameText.text = nameText;
            entryControl.descriptionText.text = descriptionText;
            Color buttonColor;
            buttonColor = new Color();
            // Parses the same color string used for the name text, so the image tint matches it.
            ColorUtility.TryParseHtmlString(color, out buttonColor);
            entryControl.nameImage.color = buttonColor;
            // Passing false keeps the prefab's local position, rotation and scale under the layout
            // parent instead of preserving its world placement.
            effectObj.transform.SetParent(listContentObject.transform, false);
        }
        //生成绝学效果
        if (skillEffectWugongList != null && skillEffectWugongList.Count > 0)
        {
            //先构造新的wugong
            for (int i = 0; i < skillEffectWugongList.Count; i++)
            {
                // Each stored Wugong becomes its own list of effects. The list is deduplicated,
                // and each effect is marked learned or unlearned by comparing the Wugong's level
                // with that effect's getWugongLevel.
                Wugong newWugong = new Wugong(skillEffectWugongList[i]);
                List<WugongEffect> newEffectList = new List<WugongEffect>();
                for (int j = 0; j < newWugong.skillEffect.Count; j++)
                {
                    // Level reached: add the effect, or, if the list already contains it, raise
                    // the stored entry's displayLevel to the larger of the two. Contains decides
                    // by WugongEffect equality, while the lookup on the next line matches by id.
                    if (newWugong.level >= newWugong.skillEffect[j].getWugongLevel)
                    {
                        if (newEffectList.Contains(newWugong.skillEffect[j]))
                        {
                            WugongEffect existedEffect = newEffectList.Find(x => x.id == newWugong.skillEffect[j].id);
                            existedEffect.displayLevel = newWugong.skillEffect[j].displayLevel > existedEffect.displayLevel ? newWugong.skillEffect[j].displayLevel : existedEffect.displayLevel;
                        }
                        else
                        {
                            // The list stores new WugongEffect objects built from the source
                            // effects, so the displayLevel updates above act on these entries in
                            // newEffectList.
                            newEffectList.Add(new WugongEffect(newWugong.skillEffect[j]));
                        }
                    }
                    else
                    {
                        // Level not reached: an effect already in the list keeps its entry;
                        // otherwise it is added with displayLevel forced to 0, so it shows as not
                        // yet learned. Example: a Wugong at level 3 with effects needing 2 and 5
                        // keeps the first effect's displayLevel and shows the second at 0.
                        if (newEffectList.Contains(newWugong.skillEffect[j]))
                        {
                            continue;
                        }
                        else
                        {
                            WugongEffect newEffect = new WugongEffect(newWugong.skillEffect[j]);
                            newEffect.displayLevel = 0;
                            newEffectList.Add(newEffect);
                        }
                    }
                }
                for (int j = 0; j < newEffectList.Count; j++)
                {
                    string nameText = string.Empty;
                    string level = "(等级" + newEffectList[j].displayLevel + ")";
                    if (newEffectList[j].displayLevel == 0)
                    {
                        level = "(尚未习得)";
                    }
                    // The name is prefixed with the Wugong's name and colored by its tier through
                    // ColorPicker.tierTextColor, not by effect level; the same tier color tints
                    // the image below.
                    nameText = ColorPicker.getRichTextWithColor(newWugong.name + " - " + newEffectList[j].name + level, ColorPicker.tierTextColor[newWugong.tier]);
                    string descriptionText = newEffectList[j].description;
                    string valueStr = string.Empty;
                    // Unlike the first section, a null values array is allowed here. It leaves
                    // valueStr empty, so the Replace below removes any value text from the
                    // description.
                    if (newEffectList[j].values != null)
                    {
                        for (int k = 0; k < newEffectList[j].values.Length; k++)
                        {
                            // Same highlighting rule as above: the value at index k is marked when
                            // displayLevel equals k + 1, and the percent sign follows isPercent in
                            // both branches.
                            if (newEffectList[j].displayLevel == k + 1)
                            {
                                if (newEffectList[j].isPercent)
                                {
                                    valueStr += ColorPicker.getWugongColorPrefix() + newEffectList[j].values[k] + "%" + ColorPicker.getColorEnd();
                                }
                                else
                                {
                                    valueStr += ColorPicker.getWugongColorPrefix() + newEffectList[j].values[k] + ColorPicker.getColorEnd();
                                }
                            }
                            else
                            {
                                if (newEffectList[j].isPercent)
                                {
                                    valueStr += newEffectList[j].values[k] + "%";
                                }
                                else
                                {
                                    valueStr += newEffectList[j].values[k];
                                }
                            }
                            if (k != newEffectList[j].values.Length - 1)
                            {
                                valueStr += "/";
                            }
                        }
                    }
                    descriptionText = descriptionText.Replace("value", valueStr);
                    GameObject effectObj = Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);
                    EffectListEntryControl entryControl = effectObj.GetComponent<EffectListEntryControl>();
                    entryControl.nameText.text = nameText;
                    entryControl.descriptionText.text = descriptionText;
                    Color buttonColor;
                    buttonColor = new Color();
                    ColorUtility.TryParseHtmlString(ColorPicker.tierTextColor[newWugong.tier], out buttonColor);
                    entryControl.nameImage.color = buttonColor;
                    effectObj.transform.SetParent(skillListContentObject.transform, false);
                }
            }
        }
    }
    //更新重要词条列表
    public void updateEntryWugongData(Item item, Title title)
    {
        // Item takes precedence: a title is used only when item is null, and when both are null
        // nothing is added. Existing children of listContentObject are not removed, so these
        // entries follow whatever the list already shows.
        if (item != null)
        {
            updateEntryEffects(item.effects);
        }
        else if (title != null)
        {
            updateEntryEffects(title.effectList);
        }
    }
    /// <summary>
    /// Renders like the first section of updateListData, but labels and highlights by level while
    /// the name color still comes from displayLevel and maxLevel. There is no unlearned label, so a
    /// level of 0 shows as a number and highlights no value. effects must not be null.
    /// </summary>
    private void updateEntryEffects(List<WugongEffect> effects)
    {
        for (int j = 0; j < effects.Count; j++)
        {

            string level = "(等级" + effects[j].level + ")";

            string color = ColorPicker.GetEffectColorFromScale(effects[j].displayLevel, effects[j].maxLevel);

            string nameText = ColorPicker.getRichTextWithColor(effects[j].name + level, color);
            string descriptionText = effects[j].description;
            if (effects[j].isPercent)
            {
                string valueStr = string.Empty;
                for (int k = 0; k < effects[j].values.Length; k++)
                {
                    if (effects[j].level == k + 1)
                    {
                        valueStr += ColorPicker.getWugongColorPrefix() + effects[j].values[k] + "%" + ColorPicker.getColorEnd();
                    }
                    else
                    {
                        valueStr += effects[j].values[k] + "%";
                    }
                    if (k != effects[j].values.Length - 1)
                    {
                        valueStr += "/";
                    }
                }
                descriptionText = descriptionText.Replace("value", valueStr);
            }
            else
            {
                string valueStr = string.Empty;
                for (int k = 0; k < effects[j].values.Length; k++)
                {
                    if (effects[j].level == k + 1)
                    {
                        valueStr += ColorPicker.getWugongColorPrefix() + effects[j].values[k] + string.Empty + ColorPicker.getColorEnd();
                    }
                    else
                    {
                        valueStr += effects[j].values[k] + string.Empty;
                    }
                    if (k != effects[j].values.Length - 1)
                    {
                        valueStr += "/";
                    }
                }
                descriptionText = descriptionText.Replace("value", valueStr);
            }

            GameObject effectObj = Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);
            EffectListEntryControl entryControl = effectObj.GetComponent<EffectListEntryControl>();
            entryControl.nameText.text = nameText;
            entryControl.descriptionText.text = descriptionText;
            Color buttonColor;
            buttonColor = new Color();
            ColorUtility.TryParseHtmlString(color, out buttonColor);
            entryControl.nameImage.color = buttonColor;
            effectObj.transform.SetParent(listContentObject.transform, false);
        }
    }
}
