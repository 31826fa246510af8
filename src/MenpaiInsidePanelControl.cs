/*
 * Runs the screen shown while the player belongs to a sect: reputation text, a bar with milestone
 * markers, the sect's martial-art buttons, and NPC slots that open one shared action window. Most
 * actions build an Event and pass it, alone in a new queue, to gameEventManager.EventTrigger
 * together with UniversalClass.playerData, which is the state every method reads and changes.
 * Daily limits live in PlayerPrefs. A spar counter is reset by UpdateMenpaiFight, and three
 * one-use flags are reset by UpdateMenpaiActionDate, each time the stored local date differs from
 * today. InitMenpaiInsidePanel wires everything for one sect, and UpdateReput redraws the parts
 * that depend on reputation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.AntiCheat.Attribute;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenpaiInsidePanelControl : MonoBehaviour
{
    public Text menpaiNameText;

    public Text menpaiFightLeftText;

    public WugongListItemControl[] menpaiWugongs;
    public GameEventManager gameEventManager;

    public MenpaiNpcButtonControl[] npcButtonControls;
    public GameObject menpaiNpcActionWindow;
    public Image actionWindowHeadImage;
    public Image actionWindowBorderImage;
    public Text actionWindowNameText;

    public Text actionWindowHintText1;
    public Text actionWindowHintText2;

    public Button actionButton1;
    public Button actionButton2;

    public LoaderGift loaderGift;

    public GameObject giftPanel;

    public Text menpaiReputText;
    public Image menpaiReputFillImage;
    public Button betrayConfirmButton;
    public Text betrayText1;
    public Text betrayText1_0;
    public Text betrayText2;

    public MenpaiPanelControl menpaiPanelControl;

    public GameObject confirmBetrayPanel;

    public GameObject[] progressWayPoints;
    public GameObject[] buttonWayPoints;
    /// <summary>
    /// Width in local units over which InitWayPoints spreads the milestone markers, which start at
    /// x = -620, so a moved marker lands between -620 and 580.
    /// </summary>
    private int fillLineLength = 1200;

    /// <summary>
    /// Reputation must be strictly greater than this to leave by defeating the master, so exactly
    /// 10000 is refused.
    /// </summary>
    private static int graduateRepLimit = 10000;
    /// <summary>
    /// PlayerPrefs keys for the remaining spar count and the local date it was last reset;
    /// UpdateMenpaiFight rewrites both.
    /// </summary>
    private static string menpaiFightLeftPrefName = "MENPAI_FIGHT_LEFT";
    private static string menpaiFightDatePrefName = "MENPAI_LAST_DATE";

    /// <summary>
    /// PREF_MENPAI_DATE holds the date of the last daily reset; the other three are one-per-day
    /// flags for exp lessons, chores and gifts, where 1 means still available and 0 means used.
    /// </summary>
    private static string PREF_MENPAI_DATE = "menpai_action_date";
    private static string PREF_MENPAI_HELP = "pref_menpai_help";
    private static string PREF_MENPAI_EXP = "pref_menpai_exp";
    private static string PREF_MENPAI_GFIT = "pref_menpai_gift";

    /// <summary>
    /// Sect reputation per NPC slot; GenerateFriendFightEvent reads it in reverse order, so slot 0 (the
    /// master) pays 600 and slot 5 pays 100.
    /// </summary>
    int[] menpaiNpcRewards = { 100, 200, 300, 400, 500, 600 };
    /// <summary>
    /// Opponent level per NPC slot, master first. Slot 0's 70 is also the base of the
    /// leave-the-sect fight, which adds 3 for each sect already betrayed.
    /// </summary>
    int[] menpaiNpcLevel = { 70, 50, 35, 20, 10, 1 };
    /// <summary>
    /// The label and description of slot i's special action sit at index i, and
    /// HandleSpecialActionButton's cases 1 to 6 follow the same order.
    /// </summary>
    string[] npcSpecialActionNames = { "出山", "退派", "传功", "请教", "贡礼", "帮工" };
    string[] npcSpecialActionDescription = { "击败掌门离开门派，保留武功。", "自废武功退出门派，失去门派武功", "学习门派新武功", "请教前辈武学感悟", "赠送礼物提升声望", "帮忙打杂提升声望" };
    /// <summary>
    /// Chore lines picked at random by ActionSayHello; the picked index also sets the reward.
    /// </summary>
    string[] actionHelpString = { "把这一大堆衣服洗了？", "把这一堆柴都劈了？", "把这几缸水都打满？" };
    /// <summary>
    /// Sparring turns granted on each new day and on joining a sect.
    /// </summary>
    [ProtectField]
    private int dailyFightLimit = 5;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fills the panel for the given sect and wires the six NPC slots to the shared action window.
    /// </summary>
    public void InitMenpaiInsidePanel(Menpai menpai)
    {
        menpaiNameText.text = menpai.name;
        menpaiReputText.text = "门派声望: " + UniversalClass.playerData.menPaiRep;
        // GetInt returns 0 when the key was never written; if the day has changed,
        // UpdateMenpaiFight below overwrites this text with the full count.
        menpaiFightLeftText.text = "今日剩余切磋次数:" + PlayerPrefs.GetInt(menpaiFightLeftPrefName);

        // Fill is reputation over the last entry of wugongReputList, clamped to 1; for example
        // 3000 against a last entry of 12000 gives 0.25.
        float reputFill = (float)UniversalClass.playerData.menPaiRep / menpai.wugongReputList[menpai.wugongReputList.Count - 1];
        reputFill = reputFill > 1 ? 1 : reputFill;
        menpaiReputFillImage.fillAmount = reputFill;


        UpdateWugongButtons(menpai);
        // Restores the spar count and the three daily flags if the date changed since they were
        // stored, before any slot can be used.
        UpdateMenpaiFight(false);

        for (int i = 0; i < npcButtonControls.Length; i++)
        {
            // Slot i speaks as NPC 3001 + sect id * 100 + i, e.g. sect 2, slot 3 gives 3204. Other
            // methods hard-code the same scheme: 3001 is the master, 3003 teaches, 3004 gives exp,
            // 3005 takes gifts and 3006 asks for help.
            int npcId = 3001 + menpai.id * 100 + i;
            // Indexing menpaiNpcLevel means npcButtonControls can hold at most six entries.
            int level = menpaiNpcLevel[i];
            // npcId, level, actionType and buttonNpc are declared inside the loop body, so each
            // click handler captures its own slot's values rather than the final i.
            int actionType = i + 1;
            NPC buttonNpc = DatabaseNPC.LoadNPCFromId(npcId, level);

            MenpaiNpcButtonControl controller = npcButtonControls[i];
            controller.nameText.text = buttonNpc.name;
            LoaderImage.LoadHeadImage(controller.headImage, buttonNpc.id);
            Color borderColor = new Color();
            // Tier 6 - i gives slot 0 tier 6 and slot 5 tier 1, so borderColorTiers needs at least
            // seven entries.
            string colorString = ColorPicker.borderColorTiers[6 - i];
            ColorUtility.TryParseHtmlString(colorString, out borderColor);
            controller.border.color = borderColor;

            // Clears earlier runtime listeners so that calling this method again does not stack
            // handlers on the same button.
            controller.button.onClick.RemoveAllListeners();
            // A click fills the single shared action window with this NPC and rebinds both of its
            // buttons, so the window always acts for the last slot clicked.
            controller.button.onClick.AddListener(delegate
            {
                actionWindowNameText.text = buttonNpc.name;

                LoaderImage.LoadHeadImage(actionWindowHeadImage, buttonNpc.id);
                actionWindowBorderImage.color = borderColor;

                actionButton2.GetComponentsInChildren<Text>()[0].text = npcSpecialActionNames[actionType - 1];
                actionWindowHintText2.text = npcSpecialActionDescription[actionType - 1];
                actionButton2.onClick.RemoveAllListeners();
                actionButton2.onClick.AddListener(delegate
                {
                    HandleSpecialActionButton(actionType);
                });

                actionButton1.onClick.RemoveAllListeners();
                actionButton1.onClick.AddListener(delegate
                {
                    // The spar event is built at click time, so the daily counter is read and
                    // spent on each press.
                    Event fightEvent = GenerateFriendFightEvent(npcId, level, menpai);
                    Queue<Event> eventQueue = new Queue<Event>();
                    eventQueue.Enqueue(fightEvent);
                    gameEventManager.EventTrigger(eventQueue, UniversalClass.playerData);
                });

                menpaiNpcActionWindow.SetActive(true);
            });
        }

        InitWayPoints(menpai);
    }

    /// <summary>
    /// Builds a teaching event spoken by NPC 3003 + sect id * 100. Id 9999 means nothing is left to
    /// teach, and an id already in any of the three martial-art lists gets a reminder. Otherwise
    /// reputEnough decides between a type 4 trophy carrying the id and a refusal. Passing 0 with
    /// reputEnough false yields the refusal unless the player owns id 0.
    /// </summary>
    private Event GenerateLearnWugongEvent(int wugongId, Menpai menpai, bool reputEnough)
    {
        Event newEvent = new Event();
        newEvent.type = 5;
        newEvent._eventName = "传功";
        newEvent.locationId = menpai.locationId;
        int npcId = 3003 + menpai.id * 100;

        // The lists are searched with a fresh Wugong carrying only the id, so a match depends on
        // how Wugong defines equality.
        Wugong wugongToTeach = new Wugong();
        wugongToTeach.id = wugongId;
        if (wugongId == 9999)
        {
            newEvent._eventDisplayString = npcId + "::我已没什么可以教你的了，今后自行修炼即可。";
        }
        else if (UniversalClass.playerData.wugongList.Contains(wugongToTeach) ||
           UniversalClass.playerData.neigongList.Contains(wugongToTeach) ||
           UniversalClass.playerData.qinggongList.Contains(wugongToTeach))
        {
            newEvent._eventDisplayString = npcId + "::你已学会此武功，今后自行修炼即可。";
        }
        else if (reputEnough)
        {
            newEvent._eventDisplayString = npcId + "::今日便教你一套新的武功, 且看好了.";
            Trophy wugongTrophy = new Trophy();
            wugongTrophy.type = 4;
            wugongTrophy.entryId = wugongId;
            newEvent.trophyList.Add(wugongTrophy);
        }
        else
        {
            // Display strings hold segments of the form id::text separated by =, here two lines
            // from the same NPC.
            newEvent._eventDisplayString = npcId + "::想学更高深的武功？=" + npcId + "::你资质尚浅，仍需好好历练一番.";
        }
        return newEvent;
    }

    /// <summary>
    /// Builds a spar event against the given NPC at the given level, or a no-battle refusal when
    /// the stored count is 0 or below.
    /// </summary>
    private Event GenerateFriendFightEvent(int npcId, int level, Menpai menpai)
    {
        int fightLeft = PlayerPrefs.GetInt(menpaiFightLeftPrefName);
        Event newEvent = new Event();
        newEvent.type = 5;
        newEvent._eventName = "切磋";
        newEvent.locationId = menpai.locationId;
        if (fightLeft > 0)
        {
            // npcId % 100 recovers slot + 1 from InitMenpaiInsidePanel's scheme, so 1 is the
            // master and gets its own greeting; the reward is then read at menpaiNpcRewards[6 -
            // index].
            int index = npcId % 100;
            int rewardIndex = 7 - index;
            string helloText = index == 1 ? "::你今日既诚心请教，那为师便指点你一二，出手吧。" : "::这是要与我比划比划吗？那就请吧。";
            newEvent._eventDisplayString = npcId + helloText;
            newEvent._hasBattle = true;
            newEvent.fightNPCIdList.Add(npcId);
            newEvent.fightNPClevelList.Add(level);
            newEvent.postEventStringSuccess = npcId + "::好身手，将本派武学发扬光大的重担就交给你了。";
            newEvent.postEventStringFailure = npcId + "::这样就不行了？看来你仍需努力练功啊。";
            Trophy menpaiRepTrophy = new Trophy();
            menpaiRepTrophy.type = 1;
            menpaiRepTrophy.entryId = 1;
            // Trophy type 1 with entry 1 is the reputation reward shape that gifts and chores also
            // use.
            menpaiRepTrophy.deltaValue = menpaiNpcRewards[rewardIndex - 1];
            newEvent.trophyList.Add(menpaiRepTrophy);

            // The count is spent when the event is built, before the battle, so a lost fight still
            // uses a turn.
            PlayerPrefs.SetInt(menpaiFightLeftPrefName, fightLeft - 1);
            menpaiFightLeftText.text = "今日剩余挑战次数:" + (fightLeft - 1);
        }
        else
        {
            newEvent._hasBattle = false;
            newEvent._eventDisplayString = npcId + "::今日暂且如此，若要再行比试，便明日再来吧。";
            menpaiFightLeftText.text = "今日剩余挑战次数:" + 0;
        }


        return newEvent;
    }



    /// <summary>
    /// Builds the leave-the-sect challenge against the master, NPC 3001 + sect id * 100. Above
    /// graduateRepLimit it is a battle at level 70 plus 3 per sect already betrayed, e.g. 76 after
    /// two, and it carries a type 9 narrative trophy. Otherwise the refusal quotes the threshold.
    /// </summary>
    private Event GenerateBetrayFightEvent(Menpai menpai)
    {
        Event newEvent = new Event();
        newEvent.type = 8;
        newEvent._eventName = "出山";
        newEvent.locationId = menpai.locationId;
        int npcId = 3001 + menpai.id * 100;

        bool reputEnough = UniversalClass.playerData.menPaiRep > graduateRepLimit;
        if (reputEnough)
        {
            newEvent._hasBattle = true;
            newEvent.fightNPCIdList.Add(npcId);
            newEvent.fightNPClevelList.Add(UniversalClass.playerData.betrayedMenpai.Count * 3 + menpaiNpcLevel[0]);
            newEvent._eventDisplayString = npcId + "::想要出山自立门户? 你可得先过了为师这关！";
            newEvent.postEventStringSuccess = npcId + "::罢了罢了，你既已得本门真传，又具江湖名望，出师自立亦无不可。望你今后好自为之！=0::徒儿叩谢师父授业之恩，这便告辞了。";
            newEvent.postEventStringFailure = npcId + "::哼，就这点儿武艺，也敢言出师自立? 为师劝你回头再练上十年，再谈出师不迟。";
            Trophy narrativeTrophy = new Trophy();
            narrativeTrophy.type = 9;
            narrativeTrophy.displayString = "击败掌门,成功出山。";
            newEvent.trophyList.Add(narrativeTrophy);
        }
        else
        {
            newEvent._eventDisplayString = npcId + "::想要出山自立门户? 你还不够资格，哼。= (门派声望 > " + graduateRepLimit + " )";
        }

        return newEvent;
    }

    /// <summary>
    /// Redraws the reputation text, bar, martial-art buttons and milestone markers for the current
    /// sect; with no current sect it does nothing. Rebuilding the buttons matters because their
    /// learn events capture whether reputation sufficed when they were made.
    /// </summary>
    public void UpdateReput()
    {
        if (UniversalClass.playerData.currentMenpai == null)
        {
            return;
        }
        menpaiReputText.text = "门派声望: " + UniversalClass.playerData.menPaiRep;
        float reputFill = (float)UniversalClass.playerData.menPaiRep / UniversalClass.playerData.currentMenpai.wugongReputList[UniversalClass.playerData.currentMenpai.wugongReputList.Count - 1];
        reputFill = reputFill > 1 ? 1 : reputFill;
        menpaiReputFillImage.fillAmount = reputFill;
        UpdateWugongButtons(UniversalClass.playerData.currentMenpai);
        InitWayPoints(UniversalClass.playerData.currentMenpai);
    }

    /// <summary>
    /// Places and tints milestone markers for wugongReputList entries 1 to 10, with marker i - 1
    /// showing entry i. The list therefore needs at least eleven entries, and both marker arrays
    /// need at least ten.
    /// </summary>
    public void InitWayPoints(Menpai menpai)
    {
        for (int i = 0; i < 11; i++)
        {
            if (i == 0)
            {
                continue;
            }
            GameObject wayPoint = progressWayPoints[i - 1];
            Text[] texts = wayPoint.GetComponentsInChildren<Text>();
            // The second Text under each marker shows the threshold.
            texts[1].text = menpai.wugongReputList[i].ToString();
            // A zero threshold pins the marker to the start of the bar.
            if (menpai.wugongReputList[i] == 0)
            {
                float yPos = wayPoint.transform.localPosition.y;
                float xPos = 0;
                Debug.Log("x pos:" + xPos);
                wayPoint.transform.localPosition = new Vector2(xPos - 620, yPos);
            }
            else if (i != 10)
            {
                float yPos = wayPoint.transform.localPosition.y;
                // Int arithmetic, truncated: threshold 3000 against a last entry of 12000 gives
                // 1200 * 3000 / 12000 = 300, placed at 300 - 620 = -320.
                float xPos = fillLineLength * menpai.wugongReputList[i] / menpai.wugongReputList[menpai.wugongReputList.Count - 1];
                Debug.Log("x pos:" + xPos);
                wayPoint.transform.localPosition = new Vector2(xPos - 620, yPos);
            }

            // Reached thresholds, a zero one included, tint both the marker and its button light
            // yellow; the others get the dim white below.
            if (UniversalClass.playerData.menPaiRep >= menpai.wugongReputList[i])
            {
                Color reachedColor = new Color();
                string colorString = ColorPicker.colorLightYellowAlpha;
                ColorUtility.TryParseHtmlString(colorString, out reachedColor);
                wayPoint.GetComponent<Image>().color = reachedColor;
                GameObject button = buttonWayPoints[i - 1];
                button.GetComponent<Image>().color = reachedColor;
            }
            else
            {
                // Color takes components from 0 to 1: white at an alpha of 82/255.
                wayPoint.GetComponent<Image>().color = new Color(1, 1, 1, 82 / 255f);
                GameObject button = buttonWayPoints[i - 1];
                button.GetComponent<Image>().color = new Color(1, 1, 1, 82 / 255f);
            }
        }
    }

    /// <summary>
    /// For each sect martial art i, fills slot i of menpaiWugongs with the name, type icon and tier
    /// colors, greys the slot unless the player owns the art, and binds a learn event. Entry i of
    /// wugongReputList is that art's threshold, and equal reputation reaches it. menpaiWugongs must
    /// be at least as long as wugongIdList.
    /// </summary>
    public void UpdateWugongButtons(Menpai menpai)
    {
        for (int i = 0; i < menpai.wugongIdList.Count; i++)
        {
            WugongListItemControl controller = menpaiWugongs[i];
            Wugong wugong = DatabaseWugong.LoadWugongFromId(menpai.wugongIdList[i]);
            controller.wugongName.text = wugong.name;
            LoaderImage.LoadWugongTypeImage(controller.wugongTypeImage, wugong.type);
            Color color = new Color();
            string colorString = ColorPicker.borderColorTiers[wugong.tier];
            ColorUtility.TryParseHtmlString(colorString, out color);
            controller.wugongLevelBorderImage.color = color;

            Color colorBorderOutline = new Color();
            string colorOutlineString = ColorPicker.borderOutlineColorTiers[wugong.tier];
            ColorUtility.TryParseHtmlString(colorOutlineString, out colorBorderOutline);
            controller.wugongLevelBorderOutline.effectColor = colorBorderOutline;


            // Contains uses the database-loaded Wugong here, so ownership depends on Wugong's
            // equality.
            bool learned = UniversalClass.playerData.wugongList.Contains(wugong) ||
                            UniversalClass.playerData.neigongList.Contains(wugong) ||
                            UniversalClass.playerData.qinggongList.Contains(wugong);

            string buttonBackgroundColorString = "#9d9d9d";
            if (learned)
            {
                buttonBackgroundColorString = "#ffffff";
            }

            Color colorButtonBackground = new Color();
            ColorUtility.TryParseHtmlString(buttonBackgroundColorString, out colorButtonBackground);
            controller.wugongButtonBackground.color = colorButtonBackground;


            Button wugongButton = controller.gameObject.GetComponent<Button>();
            bool reputEnough = UniversalClass.playerData.menPaiRep >= menpai.wugongReputList[i];
            // The event is made now, not on click, so its outcome stays fixed until UpdateReput or
            // InitMenpaiInsidePanel rebuilds the buttons.
            Event learnEvent = GenerateLearnWugongEvent(menpai.wugongIdList[i], menpai, reputEnough);
            wugongButton.onClick.RemoveAllListeners();
            wugongButton.onClick.AddListener(delegate
            {
                Queue<Event> newEventQueue = new Queue<Event>();
                newEventQueue.Enqueue(learnEvent);
                // When reputation suffices, the background is brightened on click, before the
                // event runs.
                if (reputEnough)
                {
                    controller.wugongButtonBackground.color = new Color(255, 255, 255, 255);
                }
                gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
            });
        }
    }

    /// <summary>
    /// With joinMenpai true it starts fresh: today's date and a full count are stored, and
    /// PREF_MENPAI_DATE is set to DateTime.MinValue so UpdateMenpaiActionDate sees a different day
    /// and grants all three daily actions. Otherwise the spar count resets only if the stored date
    /// is not today. Both paths finish with UpdateMenpaiActionDate.
    /// </summary>
    public void UpdateMenpaiFight(bool joinMenpai)
    {
        if (joinMenpai)
        {
            PlayerPrefs.SetString(menpaiFightDatePrefName, TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString());
            PlayerPrefs.SetInt(menpaiFightLeftPrefName, dailyFightLimit);
            PlayerPrefs.SetString(PREF_MENPAI_DATE, DateTime.MinValue.ToBinary().ToString());
            menpaiFightLeftText.text = "今日剩余挑战次数:" + dailyFightLimit;
            UpdateMenpaiActionDate();
            return;
        }
        string time = PlayerPrefs.GetString(menpaiFightDatePrefName);
        // A missing key comes back empty, and substituting MinValue makes the first check count as
        // a new day.
        if (time == null || time.Equals(string.Empty))
        {
            time = DateTime.MinValue.ToBinary().ToString();
        }
        // Convert.ToInt64 throws if the stored text is not a number.
        long temp = Convert.ToInt64(time);
        string utcTimeString = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();
        // The whole date is compared, so the same calendar day in a different year is a new day.
        if (DateTime.FromBinary(temp).Date != TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().Date)
        {
            PlayerPrefs.SetString(menpaiFightDatePrefName, utcTimeString);
            PlayerPrefs.SetInt(menpaiFightLeftPrefName, dailyFightLimit);
            menpaiFightLeftText.text = "今日剩余挑战次数:" + dailyFightLimit;
        }
        UpdateMenpaiActionDate();
    }

    /// <summary>
    /// Leaves the sect after beating the master. The sect index is recorded once in betrayedMenpai,
    /// which raises the next such fight by 3 levels. The sect fields are cleared while learned
    /// martial arts are kept. InitMenpaiPanel then shows the pick screen because currentMenpai is
    /// null.
    /// </summary>
    public void BetrayFightWin()
    {
        if (!UniversalClass.playerData.betrayedMenpai.Contains(UniversalClass.playerData.menPaiIndex))
        {
            UniversalClass.playerData.betrayedMenpai.Add(UniversalClass.playerData.menPaiIndex);
        }
        UniversalClass.playerData.currentMenpai = null;
        UniversalClass.playerData.menPaiRep = 0;
        UniversalClass.playerData.menPaiIndex = 0;
        UniversalClass.playerData.menPaiName = "无";
        confirmBetrayPanel.SetActive(false);
        menpaiPanelControl.InitMenpaiPanel();
    }

    /// <summary>
    /// type is slot + 1, in the order of npcSpecialActionNames.
    /// </summary>
    public void HandleSpecialActionButton(int type)
    {
        Menpai menpai = UniversalClass.playerData.currentMenpai;
        switch (type)
        {
            // Leave: the confirm button shows only when reputation exceeds graduateRepLimit, and
            // its handler builds the fight from the sect current at click time.
            case 1:
                {
                    betrayText1.gameObject.SetActive(false);
                    betrayText1_0.gameObject.SetActive(false);
                    betrayText2.gameObject.SetActive(true);
                    betrayConfirmButton.onClick.RemoveAllListeners();
                    betrayConfirmButton.onClick.AddListener(delegate
                    {
                        Event newEvent = GenerateBetrayFightEvent(UniversalClass.playerData.currentMenpai);
                        Queue<Event> newEventQueue = new Queue<Event>();
                        newEventQueue.Enqueue(newEvent);
                        gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
                    });
                    if (UniversalClass.playerData.menPaiRep > graduateRepLimit)
                    {
                        betrayConfirmButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        betrayConfirmButton.gameObject.SetActive(false);
                    }
                    menpaiNpcActionWindow.SetActive(false);
                    confirmBetrayPanel.SetActive(true);
                    break;
                }
            // Quit: the confirm button is always shown. Its handler strips every martial art of
            // the captured sect from the three lists and from where they are equipped. It then
            // clears the sect fields without adding to betrayedMenpai.
            case 2:
                {

                    betrayText1.gameObject.SetActive(true);
                    betrayText1_0.gameObject.SetActive(true);
                    betrayText2.gameObject.SetActive(false);
                    betrayConfirmButton.gameObject.SetActive(true);
                    betrayConfirmButton.onClick.RemoveAllListeners();
                    betrayConfirmButton.onClick.AddListener(delegate
                    {
                        List<int> npcOwnedWugongs = menpai.wugongIdList;
                        foreach (var wugongId in npcOwnedWugongs)
                        {
                            // Find and Remove take out one entry per list for each id.
                            Wugong wugong = UniversalClass.playerData.wugongList.Find(owned => owned.id == wugongId);
                            if (wugong != null)
                            {
                                if (UniversalClass.playerData.equippedWugongList.Contains(wugong))
                                {
                                    UniversalClass.playerData.equippedWugongList.Remove(wugong);
                                }
                                // Only the first pad slot holding the id is cleared to 0.
                                for (int i = 0; i < UniversalClass.playerData.wugongPadEquipped.Length; i++)
                                {
                                    if (UniversalClass.playerData.wugongPadEquipped[i] == wugong.id)
                                    {
                                        UniversalClass.playerData.wugongPadEquipped[i] = 0;
                                        break;
                                    }
                                }
                                UniversalClass.playerData.wugongList.Remove(wugong);
                            }
                            wugong = UniversalClass.playerData.neigongList.Find(owned => owned.id == wugongId);
                            if (wugong != null)
                            {
                                if (UniversalClass.playerData.equippedNeigong != null &&
                                   UniversalClass.playerData.equippedNeigong.id == wugong.id)
                                {
                                    UniversalClass.playerData.equippedNeigong = null;
                                }
                                UniversalClass.playerData.neigongList.Remove(wugong);
                            }

                            wugong = UniversalClass.playerData.qinggongList.Find(owned => owned.id == wugongId);
                            if (wugong != null)
                            {
                                if (UniversalClass.playerData.equippedQinggong != null &&
                                   UniversalClass.playerData.equippedQinggong.id == wugong.id)
                                {
                                    UniversalClass.playerData.equippedQinggong = null;
                                }
                                UniversalClass.playerData.qinggongList.Remove(wugong);
                            }

                        }
                        UniversalClass.playerData.currentMenpai = null;
                        UniversalClass.playerData.menPaiRep = 0;
                        UniversalClass.playerData.menPaiIndex = 0;
                        UniversalClass.playerData.menPaiName = "无";
                        confirmBetrayPanel.SetActive(false);
                        menpaiPanelControl.InitMenpaiPanel();
                    });
                    menpaiNpcActionWindow.SetActive(false);
                    confirmBetrayPanel.SetActive(true);

                    break;
                }
            // Teach: walks the sect's list in order and teaches the first art that is reachable
            // and not yet owned, returning at once; that path leaves the action window open. If
            // none qualifies, id 9999 answers when every art is owned, and otherwise id 0 with
            // reputEnough false draws the refusal. For example, reputation 4000 with thresholds 0,
            // 2000 and 5000 and the first two owned ends in the refusal.
            case 3:
                {
                    Event newEvent = new Event();
                    bool allLearned = true;
                    for (int i = 0; i < menpai.wugongIdList.Count; i++)
                    {
                        Wugong wugong = new Wugong();
                        wugong.id = menpai.wugongIdList[i];
                        bool learned = UniversalClass.playerData.wugongList.Contains(wugong) ||
                            UniversalClass.playerData.neigongList.Contains(wugong) ||
                            UniversalClass.playerData.qinggongList.Contains(wugong);
                        // allLearned only covers the entries checked before a return.
                        allLearned = allLearned && learned;
                        if (UniversalClass.playerData.menPaiRep >= menpai.wugongReputList[i] && !learned)
                        {
                            if (!learned)
                            {
                                allLearned = false;
                            }
                            newEvent = GenerateLearnWugongEvent(wugong.id, menpai, true);
                            Queue<Event> newEventQueue = new Queue<Event>();
                            newEventQueue.Enqueue(newEvent);
                            gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
                            return;
                        }
                    }
                    if (allLearned)
                    {
                        newEvent = GenerateLearnWugongEvent(9999, menpai, false);
                    }
                    else
                    {
                        newEvent = GenerateLearnWugongEvent(0, menpai, false);
                    }
                    Queue<Event> eventQueue = new Queue<Event>();
                    eventQueue.Enqueue(newEvent);
                    gameEventManager.EventTrigger(eventQueue, UniversalClass.playerData);
                    menpaiNpcActionWindow.SetActive(false);
                    break;
                }
            case 4:
                ActionGetExp();
                menpaiNpcActionWindow.SetActive(false);
                break;
            // Gift: opens the gift list, and the action window stays open.
            case 5:
                giftPanel.SetActive(true);
                loaderGift.updateListContent();
                break;
            case 6:
                ActionSayHello();
                menpaiNpcActionWindow.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// One gift per day, received by NPC 3005 + sect id * 100; a null item does nothing. Once
    /// today's flag is spent, the gift is refused and handed back through AddItem(item, 1).
    /// Otherwise reputation rises, e.g. exp 30 gives 300.
    /// </summary>
    public void ActionHandInGift(Item item)
    {
        if (item == null)
        {
            return;
        }
        int todayGiftLeft = PlayerPrefs.GetInt(PREF_MENPAI_GFIT);
        // A flag never set reads 0, so the action counts as used until UpdateMenpaiActionDate sets
        // it to 1.
        bool usedToday = todayGiftLeft <= 0;
        if (todayGiftLeft > 0)
        {
            PlayerPrefs.SetInt(PREF_MENPAI_GFIT, 0);
        }

        Event newEvent = new Event();
        newEvent.type = 9;
        newEvent._eventName = "贡礼";
        // Like the other daily actions, this assumes currentMenpai is set.
        newEvent.locationId = UniversalClass.playerData.currentMenpai.locationId;
        int npcId = 3005 + UniversalClass.playerData.currentMenpai.id * 100;
        if (usedToday)
        {
            newEvent._eventDisplayString = npcId + "::咳。。咳。。。你一天内送这么多东西干嘛，所谓无事不登三宝殿，你这样影响不好，改日再来吧。";
            UniversalClass.playerData.AddItem(item, 1);
        }
        else
        {
            newEvent._eventDisplayString = npcId + "::这礼物我就暂代师父收下了，以后好好修行，总有你功成名就的一天。";
            Trophy menpaiRepTrophy = new Trophy();
            menpaiRepTrophy.type = 1;
            menpaiRepTrophy.entryId = 1;
            // Sect reputation reward is ten times the gift item's exp value.
            menpaiRepTrophy.deltaValue = item.exp * 10;
            menpaiRepTrophy.displayString = string.Empty;
            newEvent.trophyList.Add(menpaiRepTrophy);
        }
        Queue<Event> newEventQueue = new Queue<Event>();
        newEventQueue.Enqueue(newEvent);
        gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
    }

    /// <summary>
    /// One lesson per day from NPC 3004 + sect id * 100. The bonus is reputation / 5000, capped at
    /// 3. Random.Range with ints excludes its upper bound, so the type 3 trophy's value is 1 to 3 +
    /// bonus, e.g. reputation 12000 gives 1 to 5.
    /// </summary>
    public void ActionGetExp()
    {
        int todayExpLeft = PlayerPrefs.GetInt(PREF_MENPAI_EXP);
        bool usedToday = todayExpLeft <= 0;
        if (todayExpLeft > 0)
        {
            PlayerPrefs.SetInt(PREF_MENPAI_EXP, 0);
        }

        Event newEvent = new Event();
        newEvent.type = 9;
        newEvent._eventName = "请教";
        newEvent.locationId = UniversalClass.playerData.currentMenpai.locationId;
        int npcId = 3004 + UniversalClass.playerData.currentMenpai.id * 100;
        if (usedToday)
        {
            newEvent._eventDisplayString = npcId + "::今日到此为止，你若还有疑问，明日再来找我吧。";
        }
        else
        {
            newEvent._eventDisplayString = npcId + "::今日闲来无事，正好指点你几手，你可要看仔细了。";
            Trophy expTrophy = new Trophy();
            expTrophy.type = 3;
            int extraExp = UniversalClass.playerData.menPaiRep / 5000;
            extraExp = extraExp > 3 ? 3 : extraExp;
            expTrophy.deltaValue = UnityEngine.Random.Range(1, 4 + extraExp);
            expTrophy.displayString = string.Empty;
            newEvent.trophyList.Add(expTrophy);
        }
        Queue<Event> newEventQueue = new Queue<Event>();
        newEventQueue.Enqueue(newEvent);
        gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
    }

    /// <summary>
    /// One chore per day for NPC 3006 + sect id * 100, who addresses the player by a title chosen
    /// by genderF.
    /// </summary>
    public void ActionSayHello()
    {
        int todayHelpLeft = PlayerPrefs.GetInt(PREF_MENPAI_HELP);
        bool usedToday = todayHelpLeft <= 0;
        if (todayHelpLeft > 0)
        {
            PlayerPrefs.SetInt(PREF_MENPAI_HELP, 0);
        }

        Event newEvent = new Event();
        newEvent.type = 9;
        newEvent._eventName = "帮工";
        newEvent.locationId = UniversalClass.playerData.currentMenpai.locationId;
        int npcId = 3006 + UniversalClass.playerData.currentMenpai.id * 100;
        string title = UniversalClass.playerData.genderF ? "师姐" : "师兄";
        if (usedToday)
        {

            newEvent._eventDisplayString = npcId + "::" + title + "，你今天已经帮我这么多忙了，怎么好意思再麻烦你呢，如果明天你也有空那再说吧，多谢。";
        }
        else
        {
            // Picks one of the three chores. Chore n (from 0) pays 50*(n+1): 50, 100 or 150 reputation.
            int helpType = UnityEngine.Random.Range(0, 3);
            newEvent._eventDisplayString = npcId + "::" + title + "，你来得正好，我这里还有好多活没干完呢，" + actionHelpString[helpType] + "=0:: 小事一桩，交给我了！";
            Trophy menpaiRepTrophy = new Trophy();
            menpaiRepTrophy.type = 1;
            menpaiRepTrophy.entryId = 1;
            menpaiRepTrophy.deltaValue = 50 * (helpType + 1);
            menpaiRepTrophy.displayString = string.Empty;
            newEvent.trophyList.Add(menpaiRepTrophy);
        }
        Queue<Event> newEventQueue = new Queue<Event>();
        newEventQueue.Enqueue(newEvent);
        gameEventManager.EventTrigger(newEventQueue, UniversalClass.playerData);
    }

    /// <summary>
    /// Sets the exp, gift and help flags back to 1 and stores today's date when the stored date
    /// differs from today's local date; an empty key counts as a new day. The daily actions rely on
    /// this running first, through UpdateMenpaiFight.
    /// </summary>
    public void UpdateMenpaiActionDate()
    {
        string time = PlayerPrefs.GetString(PREF_MENPAI_DATE, string.Empty);
        if (time == null || time.Equals(string.Empty))
        {
            time = DateTime.MinValue.ToBinary().ToString();
        }
        Debug.Log(time);
        long temp = Convert.ToInt64(time);
        string utcTimeString = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();
        if (DateTime.FromBinary(temp).Date != TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().Date)
        {
            PlayerPrefs.SetInt(PREF_MENPAI_EXP, 1);
            PlayerPrefs.SetInt(PREF_MENPAI_GFIT, 1);
            PlayerPrefs.SetInt(PREF_MENPAI_HELP, 1);
            PlayerPrefs.SetString(PREF_MENPAI_DATE, utcTimeString);
        }
    }
}
