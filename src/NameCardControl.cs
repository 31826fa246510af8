/*
 * Builds the player's name card: Init reads the global player data and its computed status, then
 * writes titles, sect, equipment, skills, four value bars, an estimated leaderboard rank and a
 * generated biography paragraph. Each bar repeats the same piecewise fill mapping against its own
 * threshold array. The biography is the concatenation of five helper methods, each returning a
 * rich-text sentence coloured by tier or highlight colours.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NameCardControl : MonoBehaviour
{

    public Text titleText;
    public Text nameText;
    public Text menpaiText;
    public Text equipText;
    public Text neiqingText;
    public Text wugongText;
    public Text barStatusText;
    public Text barWugongText;
    public Text barMpText;
    public Text barHpText;
    public Image barStatusImage;
    public Image barWugongImage;
    public Image barMpImage;
    public Image barHpImage;
    public Image headImage;
    public Text rankText;
    public Text strengthText;
    public Text contentText;
    TaskManager taskManager;

    /// <summary>
    /// Each threshold array marks the values at which its bar reaches 25%, 50%, 75% and 100%; fill
    /// is linear between consecutive thresholds, so entries must increase. Status and wugong share
    /// one scale, hp and mp another.
    /// </summary>
    int[] statusFillValues = new int[] { 120, 240, 360, 600 };
    int[] wugongFillValues = new int[] { 120, 240, 360, 600 };
    int[] mpFillValues = new int[] { 2000, 5000, 8000, 12000 };
    int[] hpFillValues = new int[] { 2000, 5000, 8000, 12000 };

    /// <summary>
    /// Phrases come in pairs, one pair per trait: GetBornString picks a pair's even (first) entry
    /// for the clause after 虽然 and its odd (second) entry for the clause after 但却, from a 1-based
    /// trait number. The last pair is the fallback when the magnitude test fails.
    /// </summary>
    string[] bornStatusStrings = new string[]
        {
            "胆小如鼠"
            ,"浑身是胆"

            ,"薄情寡义"
            ,"义薄云天"

            ,"麻木不仁"
            ,"是仁人君子"

            ,"宛若智障"
            ,"足智多谋"

            ,"天生腿短"
            ,"腿长一米八"

            ,"资质平平"
            ,"无甚短板"
        };
    /// <summary>
    /// Paired like bornStatusStrings, one pair per weapon category; the magnitude in GetBornString
    /// chooses between a pair's even and odd entry.
    /// </summary>
    string[] bornWugongStrings = new string[]
        {
            "拳上能站人，臂上能走马"
            ,"一拳打下去你可能会死"

            ,"能百分百空手接白刃"
            ,"差点一脚踢出大结局"

            ,"一刀下去999"
            ,"的大刀早已饥渴难耐"

            ,"是剑胎转世，俗称“剑人”"
            ,"常自诩“天不生我某某某，万古剑道如长夜”"

            ,"擅于制杖"
            ,"躺着也能让人中枪"

            ,"的飞刀玩得贼溜"
            ,"鼻屎也能弹死人"
        };
    string bornWugongNoneString = "十八般武艺样样精通";



    /// <summary>
    /// The literal token wugong is replaced with the coloured skill name; the three entries serve
    /// skill level below 30, below 60, and 60 or more.
    /// </summary>
    string[] wugongPowerTemplates = new string[]
        {
            "对wugong颇有体会"
            ,"wugong使得炉火纯青"
            ,"一招wugong练得出神入化"
        };
    /// <summary>
    /// Indexed by the equipped internal skill's tier minus one, so the six entries cover tiers 1 to
    /// 6.
    /// </summary>
    string[] neigongPowerTemplates = new string[]
    {
        "靠修行wugong步入江湖"
            ,"以wugong应对各路好手"
            ,"练成wugong而江湖闻名"
            ,"以wugong大战江湖群雄"
            ,"凭借wugong威震江湖"
            ,"凭着失传已久的wugong而问鼎天下"
            };
    void Start()
    {
        // Looked up once by tag, so an object tagged task_manager must exist when this component
        // starts, and Init relies on it being set.
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        taskManager.UpdateTaskStatus("9,1");
        PlayerData player = UniversalClass.playerData;
        // This one computed snapshot supplies the display name and every base and Up value summed
        // into the bars below.
        PlayerCaculatedStatus playerStatus = new PlayerCaculatedStatus(player);
        nameText.text = "" + playerStatus.name;


        // Female heads use indices offset by 4 from the male set, e.g. imageIndex 2 becomes head
        // 6.
        int headIndex = UniversalClass.playerData.imageIndex;
        if (UniversalClass.playerData.genderF == true)
        {
            headIndex += 4;
        }
        LoaderImage.LoadUserHeadImage(headImage, headIndex);

        updateInfoTitleText(titleText, DatabaseTitle.LoadTitleJson(player.title1), DatabaseTitle.LoadTitleJson(player.title2), DatabaseTitle.LoadTitleJson(player.title3));

        if (player.currentMenpai != null)
        {
            menpaiText.text = (player.currentMenpai.name);
        }
        else
        {
            menpaiText.text = ("散人");
        }

        string equipStr = string.Empty;
        // With a weapon equipped the line shows the weapon plus at most one armour piece,
        // preferring slot 1; without a weapon both armour pieces can appear, slot 1 first. Nothing
        // equipped shows a fixed bare-hands label in tier 1 colour.
        if (player.equippedWeaponItem != null)
        {
            equipStr += ColorPicker.getRichTextWithColor(player.equippedWeaponItem.name, ColorPicker.nameCardTierColor[player.equippedWeaponItem.tier]);
            if (player.equippedArmorItem1 != null || player.equippedArmorItem2 != null)
            {
                if (equipStr != string.Empty)
                    equipStr += "，";
                Item item = player.equippedArmorItem1 == null ? player.equippedArmorItem2 : player.equippedArmorItem1;
                equipStr += ColorPicker.getRichTextWithColor(item.name, ColorPicker.nameCardTierColor[item.tier]);
            }
        }
        else if (player.equippedArmorItem1 != null || player.equippedArmorItem2 != null)
        {
            if (player.equippedArmorItem1 == null)
            {
                equipStr += ColorPicker.getRichTextWithColor(player.equippedArmorItem2.name, ColorPicker.nameCardTierColor[player.equippedArmorItem2.tier]);
            }
            else
            {

                equipStr += ColorPicker.getRichTextWithColor(player.equippedArmorItem1.name, ColorPicker.nameCardTierColor[player.equippedArmorItem1.tier]);
                if (player.equippedArmorItem2 != null)
                    equipStr += "，" + ColorPicker.getRichTextWithColor(player.equippedArmorItem2.name, ColorPicker.nameCardTierColor[player.equippedArmorItem2.tier]);
            }
        }
        else
        {
            equipStr = ColorPicker.getRichTextWithColor("赤手空拳", ColorPicker.nameCardTierColor[1]);
        }

        equipText.text = equipStr;

        string neiqingGongStr = string.Empty;
        // Internal skill first, then movement skill, comma-separated only when both exist; with
        // neither, a fixed label in tier 1 colour is shown.
        if (player.equippedNeigong != null || player.equippedQinggong != null)
        {
            if (player.equippedNeigong != null)
            {
                neiqingGongStr += ColorPicker.getRichTextWithColor(player.equippedNeigong.name, ColorPicker.nameCardTierColor[player.equippedNeigong.tier]);

            }

            if (player.equippedQinggong != null)
            {
                if (neiqingGongStr != string.Empty)
                    neiqingGongStr += "，";
                neiqingGongStr += ColorPicker.getRichTextWithColor(player.equippedQinggong.name, ColorPicker.nameCardTierColor[player.equippedQinggong.tier]); ;
            }
        }
        else
        {
            neiqingGongStr = ColorPicker.getRichTextWithColor("尚未运行功法", ColorPicker.nameCardTierColor[1]);
        }

        neiqingText.text = neiqingGongStr;

        string wugongStr = string.Empty;
        if (player.equippedWugongList.Count > 0)
        {
            // Sorting a copy ascending by tier leaves the highest tiers at the end, so the last
            // one or two entries are the top skills; the player's own list keeps its order.
            List<Wugong> wugongs = new List<Wugong>(player.equippedWugongList);
            wugongs = wugongs.OrderBy(a => a.tier).ToList();
            wugongStr += ColorPicker.getRichTextWithColor(wugongs[wugongs.Count - 1].name, ColorPicker.nameCardTierColor[wugongs[wugongs.Count - 1].tier]);
            if (wugongs.Count > 1)
            {
                wugongStr += "，";
                wugongStr += ColorPicker.getRichTextWithColor(wugongs[wugongs.Count - 2].name, ColorPicker.nameCardTierColor[wugongs[wugongs.Count - 2].tier]);
            }
        }
        else
        {
            // With no skills equipped, the two highest-tier learned skills are shown instead.
            List<Wugong> wugongs = new List<Wugong>(player.wugongList);
            wugongs = wugongs.OrderBy(a => a.tier).ToList();
            wugongStr += ColorPicker.getRichTextWithColor(wugongs[wugongs.Count - 1].name, ColorPicker.nameCardTierColor[wugongs[wugongs.Count - 1].tier]);
            wugongStr += "，";
            wugongStr += ColorPicker.getRichTextWithColor(wugongs[wugongs.Count - 2].name, ColorPicker.nameCardTierColor[wugongs[wugongs.Count - 2].tier]);
        }

        wugongText.text = wugongStr;

        int hp = playerStatus.hp;
        int mp = playerStatus.mp;
        // The status total sums five base attributes and their five Up bonuses; the wugong total
        // sums six weapon categories and their bonuses.
        int status = playerStatus.bili + playerStatus.qili + playerStatus.gengu + playerStatus.wuxing + playerStatus.shenfa + playerStatus.biliUp + playerStatus.qiliUp + playerStatus.genguUp + playerStatus.wuxingUp + playerStatus.shenfaUp;
        int wugong = playerStatus.quanzhang + playerStatus.zhitui + playerStatus.daofa + playerStatus.jianfa + playerStatus.qimen + playerStatus.anqi
            + playerStatus.quanzhangUp + playerStatus.zhituiUp + playerStatus.daofaUp + playerStatus.jianfaUp + playerStatus.qimenUp + playerStatus.anqiUp;

        barHpText.text = hp.ToString();
        barMpText.text = mp.ToString();
        barStatusText.text = status.ToString();
        barWugongText.text = wugong.ToString();

        barHpImage.fillAmount = 0;
        barMpImage.fillAmount = 0;
        barStatusImage.fillAmount = 0;
        barWugongImage.fillAmount = 0;

        bool valueValid = false;

        // Finds the first threshold at or above hp; segment z covers fill 0.25*z to 0.25*(z+1).
        // Example: hp 3500 falls in z=1 (2000..5000), fill = 1500*0.25/3000 + 0.25 = 0.375. Values
        // above the last threshold leave valueValid false and fill the bar completely.
        for (int z = 0; z < 4; z++)
        {
            if (hp <= hpFillValues[z])
            {
                valueValid = true;
                if (z == 0)
                {
                    barHpImage.fillAmount = hp * 0.25f / hpFillValues[z];
                }
                else
                {
                    barHpImage.fillAmount = ((hp - hpFillValues[z - 1]) * 0.25f / (hpFillValues[z] - hpFillValues[z - 1])) + 0.25f * (z);
                }
                break;
            }
        }
        if (valueValid == false)
        {

            barHpImage.fillAmount = 1;
        }

        // The value label follows the bar's top edge at y = 360*(1-fill) - 490, so fill 0.375
        // gives -265 and fill 0 gives -130; a full bar pins the label at -420.
        barHpText.transform.localPosition = new Vector3(0, barHpImage.fillAmount >= 1 ? -420 : (int)(360f * (1 - barHpImage.fillAmount) - 490), 0);


        valueValid = false;
        // Same mapping for mp on its own thresholds; e.g. mp 9000 lies in z=3 (8000..12000), fill
        // = 1000*0.25/4000 + 0.75 = 0.8125.
        for (int z = 0; z < 4; z++)
        {
            if (mp <= mpFillValues[z])
            {
                valueValid = true;
                if (z == 0)
                {
                    barMpImage.fillAmount = mp * 0.25f / mpFillValues[z];
                }
                else
                {
                    barMpImage.fillAmount = ((mp - mpFillValues[z - 1]) * 0.25f / (mpFillValues[z] - mpFillValues[z - 1])) + 0.25f * (z);
                }
                break;
            }
        }
        if (valueValid == false)
        {

            barMpImage.fillAmount = 1;
        }

        barMpText.transform.localPosition = new Vector3(0, barMpImage.fillAmount >= 1 ? -420 : (int)(360f * (1 - barMpImage.fillAmount) - 490), 0);

        valueValid = false;
        // Status example: 300 lies in z=2 (240..360), fill = 60*0.25/120 + 0.5 = 0.625.
        for (int z = 0; z < 4; z++)
        {
            if (status <= statusFillValues[z])
            {
                valueValid = true;
                if (z == 0)
                {
                    barStatusImage.fillAmount = status * 0.25f / statusFillValues[z];
                }
                else
                {
                    barStatusImage.fillAmount = ((status - statusFillValues[z - 1]) * 0.25f / (statusFillValues[z] - statusFillValues[z - 1])) + 0.25f * (z);
                }
                break;
            }
        }
        if (valueValid == false)
        {

            barStatusImage.fillAmount = 1;
        }

        barStatusText.transform.localPosition = new Vector3(0, barStatusImage.fillAmount >= 1 ? -420 : (int)(360f * (1 - barStatusImage.fillAmount) - 490), 0);

        valueValid = false;
        for (int z = 0; z < 4; z++)
        {
            if (wugong <= wugongFillValues[z])
            {
                valueValid = true;
                if (z == 0)
                {
                    barWugongImage.fillAmount = wugong * 0.25f / wugongFillValues[z];
                }
                else
                {
                    barWugongImage.fillAmount = ((wugong - wugongFillValues[z - 1]) * 0.25f / (wugongFillValues[z] - wugongFillValues[z - 1])) + 0.25f * (z);
                }
                break;
            }
        }

        if (valueValid == false)
        {

            barWugongImage.fillAmount = 1;
        }

        barWugongText.transform.localPosition = new Vector3(0, barWugongImage.fillAmount >= 1 ? -420 : (int)(360f * (1 - barWugongImage.fillAmount) - 490), 0);



        // The rank comes from the second leaderboard as last cached in PlayerPrefs; with no cached
        // data the rank shows 未知.
        string boardCache2 = PlayerPrefs.GetString(BOARD_TWO_CACHE, string.Empty);
        if (boardCache2 != string.Empty)
        {
            BoardNetwork.BoardData boardData2 = JsonUtility.FromJson<BoardNetwork.BoardData>(boardCache2);
            int[] topTenScores = new int[10];
            int strengthScore = WugongUtils.GetStrengthScore(UniversalClass.playerData);

            // Reads the first ten entries' strength scores, so the cached top list must hold at
            // least ten entries.
            for (int i = 0; i < 10; i++)
            {
                topTenScores[i] = boardData2.topList[i].strength;
            }

            // Estimated from the player's strength score, the cached rank ranges, the total count
            // and the top ten scores; myRank is zero-based, 0 meaning first place.
            int myRank = ApiUtils.GetMyEstimateRank(strengthScore, boardData2.rankRangeList, boardData2.total, topTenScores);

            string rankStr = string.Empty;
            // Places 1 to 10 read as 天下第 plus a Chinese numeral, places 11 to 100 are spelled in
            // Chinese numerals, and lower places use Arabic digits.
            if (myRank < 10)
            {
                rankStr = "天下第" + WugongUtils.getChineseNumber(myRank + 1);
            }
            else if (myRank < 100)
            {

                // Place 100 (myRank 99) gets a fixed spelling because the scheme below only
                // handles two digits.
                if (myRank == 99)
                {
                    rankStr = "一百";
                }
                else
                {
                    // Builds tens digit + 十 + units digit via getChineseNumber, dropping a zero
                    // units digit; e.g. myRank 34 gives place 35 (tens 3, units 5), and myRank 39
                    // gives 40 with no units part.
                    string tensStr = WugongUtils.getChineseNumber((myRank + 1) / 10);
                    string unitsStr = string.Empty;
                    if ((myRank + 1) % 10 != 0)
                        unitsStr = WugongUtils.getChineseNumber((myRank + 1) % 10);

                    rankStr = tensStr + "十" + unitsStr;
                }
            }
            else
            {
                rankStr = (myRank + 1).ToString();
            }

            rankText.text = (rankStr);
        }
        else
        {
            rankText.text = ("未知");
        }


        // The biography runs in a fixed order: background, innate traits, skills, closest friend,
        // then events.
        strengthText.text = (UtilsPlayer.getStrengthTierName(player));
        contentText.text = (GetBornTitleText(player) + GetBornString(player) + GetWugongString(player) + GetFriendString(player) + GetEventString(player, player.nameCardEventId));
    }

    /// <summary>
    /// Only title1 gets a joiner: ids up to 24 are followed by 的, higher ids by a middle dot;
    /// title2 and title3 are appended directly. A null title is skipped, so three nulls give an
    /// empty string.
    /// </summary>
    public void updateInfoTitleText(Text textTitles, Title title1, Title title2, Title title3)
    {
        string str = string.Empty;
        if (title1 != null)
        {
            if (title1.id <= 24)
                str = title1.name + "的";
            else
                str = title1.name + "·";
        }
        if (title2 != null)
            str += title2.name;
        if (title3 != null)
            str += title3.name;

        textTitles.text = (str);
    }

    /// <summary>
    /// bornExtremStatus is read as three pairs of trait number and magnitude: [0]/[1], [2]/[3] and
    /// [4]/[5] for the weapon rumour. Trait numbers are 1-based, so (n-1)*2 selects a pair's even
    /// entry and +1 its odd one.
    /// </summary>
    public string GetBornString(PlayerData playerData)
    {
        string str = "刚来时";

        // A magnitude below 10 uses that trait's even phrase, e.g. [0] = 3 picks index 4;
        // otherwise fallback entry 10 is used.
        if (playerData.bornExtremStatus[1] < 10)
        {
            str = str + "虽然" + ColorPicker.getRichTextWithColor((bornStatusStrings[(playerData.bornExtremStatus[0] - 1) * 2]), ColorPicker.colorButtonHighlightText) + "，";
        }
        else
        {
            str = str + "虽然" + ColorPicker.getRichTextWithColor((bornStatusStrings[10]), ColorPicker.colorButtonHighlightText) + "，";
        }

        // A magnitude above 20 picks that trait's odd phrase, e.g. [2] = 2 picks index 3;
        // otherwise fallback entry 11.
        if (playerData.bornExtremStatus[3] > 20)
        {
            str = str + "但却" + ColorPicker.getRichTextWithColor((bornStatusStrings[(playerData.bornExtremStatus[2] - 1) * 2 + 1]), ColorPicker.colorButtonHighlightText) + "，";
        }
        else
        {
            str = str + "但却" + ColorPicker.getRichTextWithColor((bornStatusStrings[11]), ColorPicker.colorButtonHighlightText) + "，";
        }

        string pronoun = playerData.genderF ? "她" : "他";
        // Weapon magnitude above 25 picks the pair's odd entry, 16 to 25 the even entry, and 15 or
        // less the fixed all-round phrase with no pronoun.
        if (playerData.bornExtremStatus[5] > 25)
        {
            str += "更有传闻" + pronoun + ColorPicker.getRichTextWithColor((bornWugongStrings[(playerData.bornExtremStatus[4] - 1) * 2 + 1]), ColorPicker.colorButtonHighlightText) + "。";
        }
        else if (playerData.bornExtremStatus[5] > 15)
        {
            str += "更有传闻" + pronoun + ColorPicker.getRichTextWithColor((bornWugongStrings[(playerData.bornExtremStatus[4] - 1) * 2]), ColorPicker.colorButtonHighlightText) + "。";
        }
        else
        {
            str = str + bornWugongNoneString + "。";
        }

        return str;
    }

    /// <summary>
    /// nameCardEventIds is read at indexes 0 to 2, with 0 meaning empty: slot 0 is the recent
    /// event, slots 1 and 2 earlier ones checked independently. Square brackets in an event's
    /// nameCardString become red colour tags, so [x] renders x in red.
    /// </summary>
    public string GetEventString(PlayerData playerData, int[] nameCardEventIds)
    {
        string str = string.Empty;
        if (nameCardEventIds[0] != 0)
        {
            Event recentEvent = DatabaseEvent.getSpecialEventById(nameCardEventIds[0], playerData);

            string recentText = recentEvent.nameCardString.Replace("[", "<color=#cc0000>").Replace("]", "</color>");
            str = str + "最近" + recentText + "，";
        }
        else
        {
            str += "最近无所事事，";
        }

        if (nameCardEventIds[1] == 0 && nameCardEventIds[2] == 0)
        {
            str += "很少插足江湖纷争。";

        }
        else
        {
            if (nameCardEventIds[1] != 0)
            {
                Event earlierEvent = DatabaseEvent.getSpecialEventById(nameCardEventIds[1], playerData);
                string earlierText = earlierEvent.nameCardString.Replace("[", "<color=#cc0000>").Replace("]", "</color>");
                str = str + "曾" + earlierText + "，";
            }
            if (nameCardEventIds[2] != 0)
            {
                Event otherEvent = DatabaseEvent.getSpecialEventById(nameCardEventIds[2], playerData);
                string otherText = otherEvent.nameCardString.Replace("[", "<color=#cc0000>").Replace("]", "</color>");
                str = str + "也曾" + otherText + "。";
            }
        }

        return str;
    }

    /// <summary>
    /// Picks the known NPC with the highest friendship after a stable ascending sort, so ties go to
    /// the later one in list order; below 200, 200 to 499, and 500 or more choose three wordings.
    /// </summary>
    public string GetFriendString(PlayerData playerData)
    {
        string str = string.Empty;
        if (playerData.knownNPCList.Count == 0)
        {
            str = "在江湖中没什么朋友。";
        }
        else
        {

            List<NPC> friendlist = new List<NPC>(playerData.knownNPCList);
            friendlist = friendlist.OrderBy(npc => npc.friendship).ToList();
            NPC buddy = friendlist[friendlist.Count - 1];

            if (buddy.friendship < 200)
            {
                str = "与" + ColorPicker.getRichTextWithColor((buddy.name), ColorPicker.colorButtonHighlightText) + "略有交情。";
            }
            else if (buddy.friendship < 500)
            {
                str = "与" + ColorPicker.getRichTextWithColor((buddy.name), ColorPicker.colorButtonHighlightText) + "相交甚笃。";
            }
            else
            {
                str = "与" + ColorPicker.getRichTextWithColor((buddy.name), ColorPicker.colorButtonHighlightText) + "情同手足。";
            }
        }

        return str;
    }
    /// <summary>
    /// The internal-skill clause appears only when one is equipped. The top skill comes from the
    /// equipped list, or all learned skills when none are equipped, ranked by highest tier then
    /// highest level; e.g. tier 3 level 20 beats tier 2 level 80.
    /// </summary>
    public string GetWugongString(PlayerData playerData)
    {
        string str = string.Empty;
        if (playerData.equippedNeigong != null)
        {
            string wugongStr = ColorPicker.getRichTextWithColor(playerData.equippedNeigong.name, ColorPicker.nameCardTierColor[playerData.equippedNeigong.tier]);
            str = (neigongPowerTemplates[playerData.equippedNeigong.tier - 1].Replace("wugong", wugongStr)) + "，";
        }
        List<Wugong> wugongs = new List<Wugong>();
        if (playerData.equippedWugongList.Count == 0)
        {
            wugongs.AddRange(playerData.wugongList);
        }
        else
        {
            wugongs.AddRange(playerData.equippedWugongList);
        }

        wugongs = wugongs.OrderBy(w => -w.tier).ThenBy(w => -w.level).ToList();

        string wugongStrMax = ColorPicker.getRichTextWithColor(wugongs[0].name, ColorPicker.nameCardTierColor[wugongs[0].tier]);

        if (wugongs[0].level < 30)
        {
            str += (wugongPowerTemplates[0].Replace("wugong", wugongStrMax));
        }
        else if (wugongs[0].level < 60)
        {
            str += (wugongPowerTemplates[1].Replace("wugong", wugongStrMax));
        }
        else
        {
            str += (wugongPowerTemplates[2].Replace("wugong", wugongStrMax));
        }

        str += "。";

        return str;
    }
    /// <summary>
    /// Starts with the default office-worker background; every third-title id from 134 to 145
    /// rebuilds the whole sentence with that title's name, so the last matching id in thirdTitles
    /// wins.
    /// </summary>
    public string GetBornTitleText(PlayerData playerData)
    {
        string str = ColorPicker.getRichTextWithColor((playerData.name), ColorPicker.colorButtonHighlightText) + "穿越到" + ColorPicker.getRichTextWithColor(("《旅行江湖》"), ColorPicker.colorGreenHp) + "之前是个普通上班族，";

        foreach (int id in playerData.thirdTitles)
        {
            if (id > 133 && id < 146)
            {
                Title title = DatabaseTitle.LoadTitleJson(id);
                str = (ColorPicker.getRichTextWithColor((playerData.name), ColorPicker.colorButtonHighlightText) + "穿越到" + ColorPicker.getRichTextWithColor(("《旅行江湖》"), ColorPicker.colorGreenHp) + "之前是一名" + ColorPicker.getRichTextWithColor((title.name), ColorPicker.colorButtonHighlightText) + "，");
            }
        }
        return str;
    }

    /// <summary>
    /// PlayerPrefs key of the cached leaderboard JSON read by Init.
    /// </summary>
    static string BOARD_TWO_CACHE = "board2cache";
}
