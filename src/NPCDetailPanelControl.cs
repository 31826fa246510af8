/*
 * Fills an NPC detail panel from one NPC object when Init is called: name, gender, tier-coloured
 * internal and movement skill names, computed HP and MP, the skill list, a partly gated
 * description, a strength title and a portrait. Each call overwrites every text and the image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPCDetailPanelControl : MonoBehaviour
{
    public Text npcNameText;
    public Text npcStrText;
    public Text npcGenderText;
    public Text npcNeiText;
    public Text npcQingText;
    public Text npcHpText;
    public Text npcMpText;
    public Text npcWugongListText;
    public Text npcDescriptionText;
    public Image npcImage;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(NPC npc)
    {
         npcNameText.text = npc.name;
        npcGenderText.text = (npc.isGenderF ? "女" : "男");
        npcNeiText.text = ("【" + ColorPicker.getRichTextWithColor(npc.neigong.name, ColorPicker.colorTiers[npc.neigong.tier]) + "】");
        npcQingText.text = ("【" + ColorPicker.getRichTextWithColor(npc.qinggong.name, ColorPicker.colorTiers[npc.qinggong.tier]) + "】");

        // Combines the base value with leveled attributes (10 per gengu, 5 per bili) plus growth
        // and bonuses from the internal skill.
        int finalHp = npc.hp + 10 * WugongUtils.GetLeveledValue(npc.gengu, WugongUtils.npcStatusGrowth, npc.level) + 5 * WugongUtils.GetLeveledValue(npc.bili, WugongUtils.npcStatusGrowth, npc.level) + npc.neigong.hpGrowth * npc.level + npc.neigong.hpUp;

        // MP uses only qili scaled by 5 at the NPC's level, plus the internal skill's per-level
        // growth and flat bonus; e.g. mp 100, leveled qili 20, mpGrowth 3 at level 10 and mpUp 50
        // give 100+100+30+50 = 280.
        int finalMp = npc.mp + 5 * WugongUtils.GetLeveledValue(npc.qili, WugongUtils.npcStatusGrowth, npc.level) + npc.neigong.mpGrowth * npc.level + npc.neigong.mpUp;
        npcHpText.text = ("气血:" + finalHp);
        npcMpText.text = ("内力:" + finalMp);

        string wugongStr = string.Empty;
        foreach (var item in npc.wugongList)
        {
            wugongStr = wugongStr + "【" + ColorPicker.getRichTextWithColor(item.name, ColorPicker.colorTiers[item.tier]) + "】";
        }
        npcWugongListText.text = (wugongStr);

        // The description holds a public part and a private part split on '='; text after a second
        // '=' is never shown. The private part appears only when friendship exceeds 500 and level
        // exceeds 50, both strictly; otherwise a notice replaces it.
        string[] sentences = npc.description.Split('=');
        if (sentences.Length > 1)
        {
            if (npc.friendship > 500 && npc.level > 50)
                npcDescriptionText.text = ("人物简介: \n" + sentences[0] + "\n" + sentences[1]);
            else
                npcDescriptionText.text = ("人物简介: \n" + sentences[0] + "\n" + "<好感度或修为不足，无法探知私密信息>");
        }
        else
        {
            npcDescriptionText.text = ("人物简介: \n" + npc.description);
        }

        int strength = WugongUtils.GetStrengthScore(npc, npc.level) ;
        // The strength score is bucketed into a tier that indexes both the title array and the
        // colour array.
        int strengthTier = WugongUtils.getTierFromStrength(strength);
        npcStrText.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[strengthTier], DataBase.powerTitleColors[strengthTier]);

        List<int> ids;
        // Only these NPC ids load the large boss portrait; every other id uses the standard
        // character image.
        int[] individual = { 2001, 2107, 2207, 2307, 2407, 2507, 2607, 2707, 2807 };
        ids = new List<int>();
        ids.AddRange(individual);

        if (ids.Contains(npc.id))
        {
            LoaderImage.LoadBossBigImages(npcImage, npc.id);
            
        }
        else
        {
            LoaderImage.LoadCharacterImage(npcImage, npc.id);
        }
    }
}
