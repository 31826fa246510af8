/*
 * Runs the modal event screen. It takes Event objects from a queue, plays a location banner, types
 * out dialogue that uses inline colour markers, starts battles, and applies and lists rewards on
 * PlayerData. EventTrigger checks the queue, fills and animates the location panel, and waits
 * three seconds through WaitLocationAnimationEnd. DisplayEvent then dequeues one event, resets the
 * per-event flags and starts its first page of dialogue. Each confirm press goes to the listener
 * built by UpdateConfirmButton, which skips typing, advances the page, or hands off to
 * HandleDialogStop. HandleDialogStop uses currentStatus to choose the next step: choices, battles,
 * rewards or the next event. Rewards are applied by ActivateTrophy before TrophyDisplayLoop
 * describes them, because the two share levelUpWugongs, practiseWugongs and consumedFood.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One component holds every reference the event flow needs, plus the mutable state of the single
/// event being shown. Only one event can be in progress at a time, because all flags, the dialogue
/// pages and mCurrentEvent are instance fields that DisplayEvent overwrites.
/// </summary>
public class GameEventManager : MonoBehaviour
{
    /// <summary>
    /// Target of every dialogueText coroutine; each new page clears it before typing starts.
    /// </summary>
    public Text eventString;
    /// <summary>
    /// Its content is relaid out and scrolled to the bottom after each typed character or coloured
    /// span, so the newest text stays in view.
    /// </summary>
    public ScrollRect scrollRect;
    /// <summary>
    /// Shared by several flows. UpdateConfirmButton, TriggerBattle and ClearedEventTrigger each
    /// call RemoveAllListeners before adding their own handler, so only the most recent wiring is
    /// active.
    /// </summary>
    public Button confirmButton;
    /// <summary>
    /// Wired in DisplayEvent only when the event has a choice; its listener selects the left branch
    /// text and sets pickedOptions to 1.
    /// </summary>
    public Button rightButton;
    public Button leftButton;
    public Text leftChoiceText;
    public Text rightChoiceText;
    /// <summary>
    /// Its listener is rebuilt by each UpdateTrophyText overload. One overload only closes the
    /// panels; the other also continues the event flow.
    /// </summary>
    public Button closeTrophyButton;
    /// <summary>
    /// Portrait for the player or speaker id 0. The active speaker is tinted full white and the
    /// other portrait grey (111, 111, 111).
    /// </summary>
    public Image imageLeft;
    public Image imageRight;
    /// <summary>
    /// Banner shown by EventTrigger with the location name, area and images.
    /// WaitLocationAnimationEnd hides it again after three seconds.
    /// </summary>
    public GameObject locationPanel;

    /// <summary>
    /// Main event modal. EventTrigger treats its active state as a sign that an event is still open
    /// and only closes it in that case.
    /// </summary>
    public GameObject modalPanelObject;
    public GameObject choicePanel;
    /// <summary>
    /// Reward panel made active by the UpdateTrophyText overloads; DisplayClearedTrophyText fills
    /// the text without activating it.
    /// </summary>
    public GameObject trophyPanel;

    /// <summary>
    /// Shows only silver. Changes to pocketMoney made by money rewards are not reflected here.
    /// </summary>
    public Text moneyDisplay;
    public Text trophyText;
    public Text choiceGuideText;

    /// <summary>
    /// Optional. When it is null the three Trigger...BattleEvent methods do nothing, and the flow
    /// waits without a battle.
    /// </summary>
    public BattleController battleController;

    /// <summary>
    /// Most recently created dialogueText enumerator. The BattleSuccessDialog branch of
    /// HandleDialogStop passes it to StartCoroutine again.
    /// </summary>
    private IEnumerator dialogueCoroutine;
    /// <summary>
    /// True while dialogueText is typing. A confirm press sets it to false, so the remaining plain
    /// characters appear without delay; the short wait after each coloured span still happens.
    /// </summary>
    private bool isCoroutineRunning = false;
    public Animator locationAnimator;
    public Text locationTypeText;
    public Text locationNameText;
    public Text locationAreaText;
    public Image locationImageSmall;
    public Image locationImageLarge;

    /// <summary>
    /// Optional marker shown after a won battle. The reference is then set to null, so it is shown
    /// at most once during this component's lifetime.
    /// </summary>
    public GameObject clearedTextObject;

    /// <summary>
    /// Optional counter badge. EventTrigger shows it with the number of queued events;
    /// TriggerAfterBattleEvent shows it with the number of playerData.unCheckedEvents.
    /// </summary>
    public GameObject eventsStackRadioObject;
    public Text eventsStackText;

    /// <summary>
    /// Optional views. After rewards are applied, ActivateTrophy refreshes each one only if it is
    /// assigned and its GameObject is active.
    /// </summary>
    public MenpaiInsidePanelControl menpaiInsidePanelControl;
    public LoaderNPC loaderNPC;
    public LoaderStoryButtons loaderMainStoryButtons;
    public LoaderStoryButtons loaderBookStoryButtons;
    public LoaderStoryButtons loaderDungeonButtons;
    public PVPSceneSystem pvpSceneSystem;

    /// <summary>
    /// WugongGetExp fills these two lists and consumedFood when a type 3 reward is applied.
    /// TrophyDisplayLoop reads them to describe that reward, then clears all three, so the
    /// describing call must come after the applying one.
    /// </summary>
    private List<Wugong> levelUpWugongs;
    private List<Wugong> practiseWugongs;
    private Item consumedFood;

    /// <summary>
    /// Speaker ids whose portraits are currently loaded, so repeated lines by the same speaker skip
    /// reloading the image. DisplayEvent resets both to -1 for each event.
    /// </summary>
    private int leftNPC = -1;
    private int rightNPC = -1;


    /// <summary>
    /// Per-event progress flags, reset in DisplayEvent. Of these, only isLeftConditionMeet and
    /// isRightConditionMeet are read by the shown flow, inside the choice button listeners.
    /// </summary>
    private bool isChoiceMade = true;
    private bool isBattleEnd = true;
    private bool isChoiceBattleEnd = true;
    private bool isConditionMeet = true;
    private bool isLeftConditionMeet = true;
    private bool isRightConditionMeet = true;

    private bool isDialogEnd;
    /// <summary>
    /// Set once ActivateTrophy has applied a reward list and reset by DisplayEvent. It stops the
    /// rewards of one event from being applied twice when several paths reach ActivateTrophy.
    /// </summary>
    private bool isTrophyTaken;

    /// <summary>
    /// Record which choice button was pressed. TriggerAfterBattleEvent uses them to pick the left
    /// or right post-battle text when the event has no main battle.
    /// </summary>
    private bool isLeftChoice;
    private bool isRightChoice;

    /// <summary>
    /// Describe the structure of mCurrentEvent and are computed in DisplayEvent. hasCondition is
    /// forced to false for a cleared replay, and hasTrophys becomes true when a failed condition
    /// injects the failure trophy.
    /// </summary>
    private bool hasBattle;
    private bool hasTrophys;
    private bool hasCondition;
    private bool hasChoice;
    private bool hasLeftCondition;
    private bool hasRightCondition;
    private bool hasLeftBattle;
    private bool hasLeftTrophys;
    private bool hasRightBattle;
    private bool hasRightTrophys;
    private bool isBattleWin;


    // 0 means no choice made, 1 means left is chosen, 2 means right is chosen
    private int pickedOptions;

    /// <summary>
    /// True only for type 1 events already in clearedSpecialEventList. While it is set,
    /// ActivateTrophy does nothing, battles are replaced by TriggerAfterBattleEvent with a win, and
    /// TrophyDisplayLoop blanks its text.
    /// </summary>
    private bool isCleared;

    /// <summary>
    /// Current step of the event. HandleDialogStop dispatches on it once all pages of dialogList
    /// have been shown, and the close-button listener in UpdateTrophyText checks it at click time.
    /// </summary>
    private Status currentStatus;
    /// <summary>
    /// Steps of one event: the opening dialogue, the outcomes of the main condition and battle, the
    /// outcomes of the left and right choices and their battles, and a final DialogEnd step. In
    /// DialogEnd, confirm shows rewards or moves on instead of paging.
    /// </summary>
    private enum Status
    {
        FirstDialog, // display
        FirstConditionSuccess, // condition success
        FirstConditionFailDialog, // condition failed
        BattleFailDialog, // battlefail
        BattleSuccessDialog, // battle success
        LeftConditionFail,
        LeftConditionSuccess, // left success
        RightConditionFail,
        RightConditionSuccess,
        LeftBattleFail,
        LeftBattleSuccess,
        RightBattleFail,
        RightBattleSuccess,
        /// <summary>
        /// When the confirm listener sees this status it stops paging; HandleDialogStop maps it
        /// straight to EventTrigger.
        /// </summary>
        DialogEnd
    }

    /// <summary>
    /// Pages of the text being shown, produced by splitting an event string on '='. For example,
    /// "a=b=c" gives three pages that are shown one confirm press at a time.
    /// </summary>
    private List<string> dialogList;
    private int currentDialogIndex;

    /// <summary>
    /// Event dequeued by DisplayEvent. Its trophyList can be replaced, with the condition-failure
    /// trophy, or extended, with left or right rewards, during the flow, and these changes are made
    /// on the Event object itself.
    /// </summary>
    private Event mCurrentEvent;

    private TaskManager taskManager;
    /// <summary>
    /// Looks up the TaskManager by the "task_manager" tag. Every reward or type-1 header path calls
    /// it, so that object must be present in the scene before any event runs.
    /// </summary>
    void Start()
    {
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
    }

    /// <summary>
    /// Hides only the main modal; the trophy, choice and location panels keep their own state.
    /// </summary>
    void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }

    /// <summary>
    /// Trophy display that does not continue the flow. A null list writes a placeholder and returns
    /// without showing the panel; otherwise closing the panel also closes the modal.
    /// </summary>
    public void UpdateTrophyText(Event localEvent, List<Trophy> trophyList, PlayerData playerData)
    {
        trophyText.text = string.Empty;
        if (trophyList == null)
        {
            trophyText.text += "无";
            return;
        }
        trophyPanel.SetActive(true);
        closeTrophyButton.onClick.RemoveAllListeners();
        closeTrophyButton.onClick.AddListener(() =>
        {
            trophyPanel.SetActive(false);
            ClosePanel();
        });
        TrophyDisplayLoop(trophyList, playerData, localEvent);

    }
    /// <summary>
    /// Trophy display that continues the event. The close listener reads currentStatus when it is
    /// clicked, not when this method is called, so status changes made after the call decide what
    /// happens next.
    /// </summary>
    public void UpdateTrophyText(Queue<Event> queue, Event localEvent, List<Trophy> trophyList, PlayerData playerData)
    {
        trophyText.text = string.Empty;
        if (trophyList == null)
        {
            trophyText.text += "无";
            return;
        }
        trophyPanel.SetActive(true);
        closeTrophyButton.onClick.RemoveAllListeners();
        closeTrophyButton.onClick.AddListener(() =>
        {
            trophyPanel.SetActive(false);
            // For type 6 events, the PVP view, when present and active, plays its result animation
            // with true before the flow continues.
            if (localEvent.type == 6 && pvpSceneSystem != null && pvpSceneSystem.gameObject.activeSelf)
            {
                pvpSceneSystem.AnimatePVPResult(true);
            }
            // These statuses mark an event with nothing left to show, so closing the panel moves
            // on to the queue through EventTrigger.
            if (currentStatus == Status.FirstConditionSuccess
            || currentStatus == Status.FirstConditionFailDialog
            || currentStatus == Status.LeftConditionFail
            || currentStatus == Status.RightConditionFail
            || currentStatus == Status.DialogEnd)
            {
                // from either battle or 3 choices
                // the center string needs update
                EventTrigger(queue, playerData);
            }
            else
            {
                // Battle-success statuses reload their post-battle text and switch to DialogEnd,
                // so the next confirm press after the typing takes the DialogEnd branch. Any other
                // status keeps the current dialogList and replays its first page.
                currentDialogIndex = 0;
                if (currentStatus == Status.LeftBattleSuccess)
                {
                    dialogList = localEvent.leftSuccessString.Split('=').ToList();
                    currentStatus = Status.DialogEnd;
                }
                else if (currentStatus == Status.RightBattleSuccess)
                {
                    dialogList = localEvent.rightSuccessString.Split('=').ToList();
                    currentStatus = Status.DialogEnd;
                }
                else if (currentStatus == Status.BattleSuccessDialog)
                {
                    dialogList = localEvent.postEventStringSuccess.Split('=').ToList();
                    currentStatus = Status.DialogEnd;
                }
                // Replaying always starts from page 0, with the 0.1 second delay between
                // characters used for first pages.
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);
            }
        });
        TrophyDisplayLoop(trophyList, playerData, localEvent);

    }

    /// <summary>
    /// Coroutine that types one page into displayText. An optional "id::" prefix selects the
    /// speaker portrait and adds a coloured name line. Seven marker characters open or close
    /// coloured spans, and '{' inserts a newline.
    /// </summary>
    public IEnumerator dialogueText(Text displayText, string richtext, float delay, Event localEvent, PlayerData playerData)
    {
        // Splits on "::" with no removal of empty parts. For example, "12::Hello" gives the id
        // text "12" and the body "Hello"; a page without "::" gives one part and is treated as
        // narration.
        string[] dialogStringArray = richtext.Split(new string[] { "::" }, System.StringSplitOptions.None);
        if (dialogStringArray.Length > 1)
        {
            richtext = dialogStringArray[1];
            int id = 0;
            // If parsing fails, id is set to 0, so any prefix that is not a number is treated as
            // the player speaking.
            int.TryParse(dialogStringArray[0], out id);
            if (id == 0)
            {
                // Player speaker. The player's portrait is loaded into imageLeft only when leftNPC
                // is not yet 0, and then leftNPC is set to 0, so later player lines only change
                // the tint.
                if (leftNPC == id)
                {
                    imageLeft.color = new Color32(255, 255, 255, 255);
                    imageRight.color = new Color32(111, 111, 111, 255);
                    imageLeft.gameObject.SetActive(true);
                }
                else
                {
                    leftNPC = 0;
                    LoaderImage.LoadCharacterImage(imageLeft, id);
                    imageLeft.color = new Color32(255, 255, 255, 255);
                    imageRight.color = new Color32(111, 111, 111, 255);
                    imageLeft.gameObject.SetActive(true);
                }
                string npcName = playerData.name;
                // The name is wrapped in '&' markers so the loop below colours it with the NPC
                // colour before the line break.
                richtext = "&" + npcName + "&:\n" + richtext;
            }
            else if (id == 9999)
            {
                imageRight.color = new Color32(255, 255, 255, 255);
                imageLeft.color = new Color32(111, 111, 111, 255);
                LoaderImage.LoadCharacterImageByType(imageRight, 0, false, localEvent.fightNPCIdList[0]);
                imageRight.gameObject.SetActive(true);
                string npcName = localEvent.shortName;
                richtext = "&" + npcName + "&:\n" + richtext;
            }
            else
            {
                // Same right-side speaker as before: only the tints change and the portrait is
                // reused.
                if (rightNPC == id)
                {
                    imageRight.color = new Color32(255, 255, 255, 255);
                    imageLeft.color = new Color32(111, 111, 111, 255);
                    imageRight.gameObject.SetActive(true);
                }
                else
                {
                    rightNPC = id;
                    imageRight.color = new Color32(255, 255, 255, 255);
                    imageLeft.color = new Color32(111, 111, 111, 255);
                    LoaderImage.LoadCharacterImage(imageRight, id);
                    imageRight.gameObject.SetActive(true);
                }
                // The name comes from DatabaseNPC at level 1 using rightNPC, which equals id at
                // this point.
                string npcName = DatabaseNPC.LoadNPCFromId(rightNPC, 1).name;
                richtext = "&" + npcName + "&:\n" + richtext;
            }



        }
        else
        {
            // Narration lines dim both portraits without hiding them, so the last speakers stay
            // visible but inactive.
            imageLeft.GetComponent<Image>().color = new Color32(111, 111, 111, 255);
            imageRight.GetComponent<Image>().color = new Color32(111, 111, 111, 255);
        }

        // Setting this before typing lets a confirm press during this page switch to instant
        // output.
        isCoroutineRunning = true;
        displayText.text = string.Empty;
        string richpart = string.Empty;

        // While inTag is set, characters are collected in richpart and appended as one block when
        // any closing marker appears, not only the marker that opened the span. For example,
        // "@Town@ road" appends the location-colour prefix, "Town" and "</color>" in one step,
        // then types " road" one character at a time.
        bool inTag = false;

        for (int i = 0; i < richtext.Length; i++)
        {

            if (inTag)
            {

                // Any of the seven markers closes the current span, so the same characters serve
                // as both openers and closers.
                if (richtext[i] == '@'
                || richtext[i] == '$'
                || richtext[i] == '^'
                || richtext[i] == '&'
                || richtext[i] == '|'
                || richtext[i] == '*'
                || richtext[i] == '#')
                {
                    richpart += "</color>";
                    inTag = false;
                    displayText.text += richpart;
                    richpart = string.Empty;
                    // The layout is forced to recalculate right away so that setting
                    // verticalNormalizedPosition to 0 scrolls to the new bottom in the same frame.
                    scrollRect.content.GetComponent<VerticalLayoutGroup>().CalculateLayoutInputVertical();
                    scrollRect.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                    scrollRect.verticalNormalizedPosition = 0;
                    // The wait after a span ignores isCoroutineRunning, so spans keep their delay
                    // even after a skip.
                    yield return new WaitForSeconds(delay);
                }
                else
                {
                    richpart += richtext[i];
                }

            }
            else if (richtext[i] == '@')
            {
                richpart += ColorPicker.getLocationColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '$')
            {
                richpart += ColorPicker.getMoreColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '^')
            {
                richpart += ColorPicker.getWugongColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '#')
            {
                richpart += ColorPicker.getItemColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '&')
            {
                richpart += ColorPicker.getNPCColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '|')
            {
                richpart += ColorPicker.getEventColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '*')
            {
                richpart += ColorPicker.getEnemyColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '{')
            {
                // '{' is a line-break marker; it is never printed and does not wait.
                displayText.text += "\n";
            }
            else
            {
                displayText.text += richtext[i];
                scrollRect.content.GetComponent<VerticalLayoutGroup>().CalculateLayoutInputVertical();
                scrollRect.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                scrollRect.verticalNormalizedPosition = 0;
                // After a confirm press clears isCoroutineRunning, the loop still appends the rest
                // of the text but yields no more, so the page completes at once.
                if (isCoroutineRunning)
                {
                    yield return new WaitForSeconds(delay);
                }

            }
        }
        // Marks typing as done, so the next confirm press advances the page instead of skipping.
        isCoroutineRunning = false;
        yield break;
    }
    /// <summary>
    /// Starts the main battle of an event. Event id 2999 runs the tutorial fight, type 6 runs a PVP
    /// fight, and any other event builds enemies from fightNPCIdList paired by index with
    /// fightNPClevelList.
    /// </summary>
    public void TriggerBattleEvent(Queue<Event> queue, Event localEvent, PlayerData playerdata)
    {

        if (battleController != null)
        {
            if (localEvent._eventId == 2999)
            {
                battleController.StartTutorialFight();
            }
            else if (localEvent.type == 6)
            {
                battleController.StartPVPFight(playerdata, localEvent);
            }
            else
            {
                // The array size follows the id list, so fightNPClevelList needs at least as many
                // entries, or indexing it throws.
                NPC[] enemies = new NPC[localEvent.fightNPCIdList.Count];
                for (int i = 0; i < enemies.Length; i++)
                {
                    enemies[i] = DatabaseNPC.LoadNPCFromId(localEvent.fightNPCIdList[i], localEvent.fightNPClevelList[i]);
                }
                battleController.StartNewFight(playerdata, enemies, localEvent);
            }
        }

    }

    /// <summary>
    /// Starts the battle for the left choice from leftEnemies and leftEnemiesLevels, paired by
    /// index. It passes the whole event to StartNewFight, as the main-battle path does.
    /// </summary>
    public void TriggerLeftBattleEvent(Queue<Event> queue, Event localEvent, PlayerData playerdata)
    {

        if (battleController != null)
        {
            NPC[] enemies = new NPC[localEvent.leftEnemies.Count];
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i] = DatabaseNPC.LoadNPCFromId(localEvent.leftEnemies[i], localEvent.leftEnemiesLevels[i]);
            }
            battleController.StartNewFight(playerdata, enemies, localEvent);
        }
    }

    /// <summary>
    /// Right-choice version of the left battle starter, using rightEnemies and rightEnemiesLevels
    /// with the same pairing.
    /// </summary>
    public void TriggerRightBattleEvent(Queue<Event> queue, Event localEvent, PlayerData playerdata)
    {
        if (battleController != null)
        {
            NPC[] enemies = new NPC[localEvent.rightEnemies.Count];
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i] = DatabaseNPC.LoadNPCFromId(localEvent.rightEnemies[i], localEvent.rightEnemiesLevels[i]);
            }
            battleController.StartNewFight(playerdata, enemies, localEvent);
        }
    }

    /// <summary>
    /// Entry point for showing the next queued event. It refreshes the counter badge, returns early
    /// if the modal is open or the queue is empty, and otherwise sets up the location banner and
    /// starts the delayed display.
    /// </summary>
    public void EventTrigger(Queue<Event> queue, PlayerData playerData)
    {
        if (eventsStackRadioObject != null)
        {
            // Shows how many events are still queued, including the one about to be displayed,
            // because it is only peeked below.
            if (queue.Count > 0)
            {
                eventsStackRadioObject.SetActive(true);
                eventsStackText.text = string.Empty + queue.Count;
            }
            else
            {
                eventsStackRadioObject.SetActive(false);
            }
        }
        // A call while the modal is active only closes it and returns. Showing the next event
        // therefore takes another EventTrigger call after the modal is hidden.
        if (modalPanelObject.activeInHierarchy)
        {
            ClosePanel();
            return;
        }
        Debug.Log("q len: " + queue.Count);
        // An empty queue hides both the banner and the modal, which ends the event sequence.
        if (queue.Count <= 0)
        {
            locationPanel.SetActive(false);
            ClosePanel();
            return;
        }


        modalPanelObject.SetActive(false);
        locationPanel.SetActive(true);
        trophyText.text = string.Empty;

        // Peek leaves the event in the queue; DisplayEvent dequeues it after the banner wait, so
        // the queue count stays unchanged during the animation.
        Event localEvent = queue.Peek();
        Location location = DatabaseLocation.LoadLocationFromId(localEvent.locationId);

        locationAreaText.text = location.area;
        locationNameText.text = location.name;
        // The header depends on the event type. Types with no branch keep the location's own area
        // and name texts and leave locationTypeText as it was.
        if (localEvent.type == 0)
        {
            locationTypeText.text = "奇遇";
        }
        else if (localEvent.type == 1)
        {
            // Type 1 events with ids below 100 get a fixed header. Higher ids report task "8,1"
            // and take their title from subStoryTitles at (id - 100) / 200; for example, id 350
            // gives 250 / 200 = index 1.
            if (localEvent._eventId < 100)
            {
                locationTypeText.text = "主线";
            }
            else
            {
                taskManager.UpdateTaskStatus("8,1");
                locationTypeText.text = DataBase.subStoryTitles[(localEvent._eventId - 100) / 200];
            }
        }
        else if (localEvent.type == GameEvent.E_BACK_HOME)
        {
            location = DatabaseLocation.LoadLocationFromId(1);
            locationTypeText.text = "家";
            locationAreaText.text = "小村";
            locationNameText.text = "家中";
        }
        else if (localEvent.type == 3)
        {
            locationTypeText.text = "挑战";

            locationAreaText.text = localEvent._eventName;
            locationNameText.text = localEvent.shortName;
        }
        else if (localEvent.type == 4)
        {
            locationTypeText.text = "称号";

            locationAreaText.text = "小村";
            locationNameText.text = "家";
        }
        else if (localEvent.type == 5)
        {
            locationTypeText.text = localEvent._eventName;
        }
        else if (localEvent.type == 6)
        {
            locationTypeText.text = localEvent._eventName;
            locationAreaText.text = "擂台";
            locationNameText.text = localEvent.shortName;
        }
        else if (localEvent.type == 9 || localEvent.type == 8)
        {
            locationTypeText.text = localEvent._eventName;
        }
        // Both the small and large images use the same background, from location id 1 for
        // back-home events and from the event's locationId for all others.
        LoaderImage.LoadLocationImage(locationImageSmall, location.background);
        LoaderImage.LoadLocationImage(locationImageLarge, location.background);
        locationPanel.SetActive(true);
        locationAnimator.Play("LocationAnimation");

        // The rest of the setup continues three seconds later in WaitLocationAnimationEnd, so
        // DisplayEvent sees the queue as it is at that moment.
        StartCoroutine(WaitLocationAnimationEnd(queue, playerData));

    }

    /// <summary>
    /// Opens the modal with a confirm button that only closes it; it fills in no event text of its
    /// own.
    /// </summary>
    public void ClearedEventTrigger(Event localEvent, PlayerData playerData)
    {
        modalPanelObject.SetActive(true);
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(ClosePanel);
    }


    /// <summary>
    /// The three-second wait is fixed and does not follow the animation's length. Afterwards the
    /// banner gives way to the modal, and the peeked event is displayed.
    /// </summary>
    public IEnumerator WaitLocationAnimationEnd(Queue<Event> queue, PlayerData playerData)
    {
        yield return new WaitForSeconds(3);
        locationPanel.SetActive(false);
        modalPanelObject.SetActive(true);
        DisplayEvent(queue, playerData);
    }
    /// <summary>
    /// Dequeues one event and prepares everything the confirm button and HandleDialogStop will rely
    /// on: state flags, portraits, the choice buttons and the first page of text. The text depends
    /// on whether the main conditions are met.
    /// </summary>
    public void DisplayEvent(Queue<Event> queue, PlayerData playerData)
    {
        trophyText.text = string.Empty;

        // Resets per-event state before checking the queue, so no flag from a previous event
        // carries into the next one.
        isDialogEnd = false;
        isConditionMeet = true;
        isLeftConditionMeet = true;
        isRightConditionMeet = true;
        isChoiceBattleEnd = true;
        isChoiceMade = false;
        isBattleEnd = false;
        isBattleWin = false;
        isTrophyTaken = false;
        currentStatus = Status.FirstDialog;

        // Forgetting the loaded speakers forces each portrait to be loaded again for the new
        // event.
        leftNPC = -1;
        rightNPC = -1;
        imageLeft.gameObject.SetActive(false);
        imageRight.gameObject.SetActive(false);

        // With nothing queued, the modal that WaitLocationAnimationEnd just opened is closed
        // again.
        if (queue.Count <= 0)
        {
            ClosePanel();
            return;
        }
        Event localEvent = queue.Dequeue();

        mCurrentEvent = localEvent;
        // Only type 1 events are checked against clearedSpecialEventList; every other type is
        // treated as never cleared.
        if (mCurrentEvent.type == 1)
        {
            isCleared = playerData.clearedSpecialEventList.Contains(mCurrentEvent._eventId);
        }
        else
        {
            isCleared = false;
        }
        // init 
        if (isCleared)
        {
            // clearedSpecialEventOptions is kept parallel to clearedSpecialEventList because
            // AddEventToCleared appends to both together, so the id's index finds the option saved
            // for it.
            pickedOptions = playerData.clearedSpecialEventOptions[playerData.clearedSpecialEventList.IndexOf(localEvent._eventId)];
        }
        else
        {
            pickedOptions = 0;
        }

        // isBattleEnd starts as true for events without a main battle.
        isBattleEnd = !mCurrentEvent._hasBattle;
        hasTrophys = mCurrentEvent.trophyList.Count > 0;
        hasBattle = mCurrentEvent._hasBattle;

        // A cleared replay skips the main conditions completely, so replays never fail them.
        hasCondition = mCurrentEvent.conditions.Count > 0 && !isCleared;

        // hasChoice only checks leftChoice, while isChoiceMade below requires both choice texts to
        // be non-empty.
        hasChoice = !string.IsNullOrEmpty(mCurrentEvent.leftChoice);
        hasLeftCondition = mCurrentEvent.leftConditions.Count > 0;
        hasRightCondition = mCurrentEvent.rightConditions.Count > 0;
        hasLeftBattle = mCurrentEvent.leftEnemies.Count > 0;
        hasRightBattle = mCurrentEvent.rightEnemies.Count > 0;
        hasLeftTrophys = mCurrentEvent.leftTrophys.Count > 0;
        hasRightTrophys = mCurrentEvent.rightTrophys.Count > 0;

        isChoiceMade = (mCurrentEvent.leftChoice != null && !mCurrentEvent.leftChoice.Equals(string.Empty)
                        && mCurrentEvent.rightChoice != null && !mCurrentEvent.rightChoice.Equals(string.Empty)) ? false : true;
        isChoiceBattleEnd = mCurrentEvent.leftEnemies.Count > 0 || mCurrentEvent.rightEnemies.Count > 0;

        // isAllConditionsMeet returns a value that is 0 or more when a condition fails, and that
        // value is used as the index of the failed condition. A replay counts as met even if the
        // check fails.
        if (mCurrentEvent.leftConditions.Count > 0)
        {
            int failedConditionIndex = DatabaseEvent.isAllConditionsMeet(playerData, mCurrentEvent.leftConditions);
            if (failedConditionIndex >= 0 && !isCleared)
            {
                isLeftConditionMeet = false;
            }
            else
            {
                isLeftConditionMeet = true;
            }
        }

        if (mCurrentEvent.rightConditions.Count > 0)
        {
            int failedConditionIndex = DatabaseEvent.isAllConditionsMeet(playerData, mCurrentEvent.rightConditions);
            if (failedConditionIndex >= 0 && !isCleared)
            {
                isRightConditionMeet = false;
            }
            else
            {
                isRightConditionMeet = true;
            }
        }



        // Both labels are cleared first so that an event without a choice does not show the
        // previous event's texts.
        leftChoiceText.text = string.Empty;
        rightChoiceText.text = string.Empty;
        if (hasChoice)
        {
            leftChoiceText.text = mCurrentEvent.leftChoice;
            rightChoiceText.text = mCurrentEvent.rightChoice;
        }
        // The buttons are reused for every event, so old listeners that hold the previous
        // mCurrentEvent must be removed.
        leftButton.onClick.RemoveAllListeners();
        rightButton.onClick.RemoveAllListeners();
        if (hasChoice)
        {
            // The left press chooses between the success and failure text based on the condition
            // result computed above, and sets the matching status. It then types the first page,
            // records option 1 and hides the panel. HandleDialogStop acts on the status once those
            // pages are read.
            leftButton.onClick.AddListener(() =>
            {
                if (isLeftConditionMeet)
                {
                    dialogList = mCurrentEvent.leftConditionSuccessString.Split('=').ToList();
                    currentStatus = Status.LeftConditionSuccess;
                }
                else
                {
                    dialogList = mCurrentEvent.leftConditionFailString.Split('=').ToList();
                    currentStatus = Status.LeftConditionFail;
                }
                isLeftChoice = true;
                isRightChoice = false;
                currentDialogIndex = 0;
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);
                isChoiceMade = true;
                pickedOptions = 1;
                choicePanel.SetActive(false);
            });

            // The right press mirrors the left one with the right-side texts and statuses, and
            // records option 2.
            rightButton.onClick.AddListener(() =>
            {
                if (isRightConditionMeet)
                {
                    dialogList = mCurrentEvent.rightConditionSuccessString.Split('=').ToList();
                    currentStatus = Status.RightConditionSuccess;
                }
                else
                {
                    dialogList = mCurrentEvent.rightConditionFailString.Split('=').ToList();
                    currentStatus = Status.RightConditionFail;
                }
                isLeftChoice = false;
                isRightChoice = true;
                currentDialogIndex = 0;
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);
                isChoiceMade = true;
                pickedOptions = 2;
                choicePanel.SetActive(false);
            });
        }
        // Wires the confirm button before any text starts so the first press can already skip
        // typing.
        UpdateConfirmButton(queue, playerData);

        confirmButton.gameObject.SetActive(true);
        if (hasCondition)
        {
            int failedConditionIndex = DatabaseEvent.isAllConditionsMeet(playerData, mCurrentEvent.conditions);
            // A failed main condition replaces the event's trophyList with a single type -1 trophy
            // that carries the failure text. The original rewards are then gone from this Event
            // object, and the failure text shows up in the trophy panel.
            if (failedConditionIndex >= 0 && !isCleared)
            {
                // make trophy condition failed
                Trophy failTrophy = new Trophy(-1, 0, 0, DatabaseEvent.GetConditionFailString(mCurrentEvent.conditions[failedConditionIndex]));
                // Logs the attribute type and value of the failing condition.
                Debug.Log(mCurrentEvent.conditions[failedConditionIndex].attrType);
                Debug.Log(mCurrentEvent.conditions[failedConditionIndex].attrValue);
                mCurrentEvent.trophyList = new List<Trophy>();
                mCurrentEvent.trophyList.Add(failTrophy);

                isConditionMeet = false;
                hasTrophys = true;
                dialogList = mCurrentEvent.conditionFailedDisplayString.Split('=').ToList();
                currentDialogIndex = 0;
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);

                // A failed type 1 event goes on the waiting list so it can be offered again.
                if (mCurrentEvent.type == 1)
                {
                    if (!playerData.waitingSpecialEventIds.Contains(mCurrentEvent._eventId))
                    {
                        playerData.waitingSpecialEventIds.Add(mCurrentEvent._eventId);
                    }
                }
            }
            else
            {
                isConditionMeet = true;
                dialogList = mCurrentEvent._eventDisplayString.Split('=').ToList();
                currentDialogIndex = 0;
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);

            }
        }
        else
        {
            // Events without main conditions, including cleared replays, always open with the
            // normal display text.
            dialogList = mCurrentEvent._eventDisplayString.Split('=').ToList();
            currentDialogIndex = 0;
            dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
            StartCoroutine(dialogueCoroutine);
        }
    }


    /// <summary>
    /// Alternative battle flow in which confirm starts the main battle directly. The whole display
    /// string is typed as one page at 0.05 seconds per character, without splitting on '='.
    /// </summary>
    public void TriggerBattle(Queue<Event> queue, PlayerData playerData, Event currentEvent)
    {
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() =>
        {
            TriggerBattleEvent(queue, currentEvent, playerData);

        });
        dialogueCoroutine = dialogueText(eventString, currentEvent._eventDisplayString, 0.05f, currentEvent, playerData);
        StartCoroutine(dialogueCoroutine);
    }

    /// <summary>
    /// Builds the confirm handler that drives paging. While text is typing, a press skips it. After
    /// typing, a press advances the page or calls HandleDialogStop when no pages remain. In
    /// DialogEnd, a press applies and shows rewards.
    /// </summary>
    public void UpdateConfirmButton(Queue<Event> queue, PlayerData playerData)
    {
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() =>
        {
            // The first press during typing only turns on instant output; the page index does not
            // move.
            if (currentStatus != Status.DialogEnd && isCoroutineRunning)
            {
                isCoroutineRunning = false;
            }
            else if (currentStatus != Status.DialogEnd && !isCoroutineRunning)
            {
                // no DialogEnd: two choices
                // first choice & first condition is not finished
                // left right choice and the new battle and the continue
                currentDialogIndex++;
                // Example: with three pages, presses after pages 0 and 1 show pages 1 and 2, and
                // the press after page 2 raises the index to 3, which is at least the count, so
                // HandleDialogStop runs.
                if (currentDialogIndex >= dialogList.Count)
                {
                    HandleDialogStop(queue, playerData);
                }
                else
                {
                    dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.05f, mCurrentEvent, playerData);
                    StartCoroutine(dialogueCoroutine);
                }

            }
            else if (currentStatus == Status.DialogEnd)
            {
                // queue holds only events not yet dequeued, so this tests for later events, not
                // the current one.
                if (queue.Count <= 0)
                {
                    ClosePanel();
                    return;
                }
                else
                {
                    // ActivateTrophy runs before UpdateTrophyText because the display reads the
                    // lists that WugongGetExp fills. Its isTrophyTaken guard keeps rewards that
                    // were already applied from being applied again.
                    if (mCurrentEvent.trophyList != null && mCurrentEvent.trophyList.Count > 0)
                    {
                        ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                        UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                    }
                    else
                    {
                        ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                        ClosePanel();
                        Debug.Log("why i am here?");
                    }
                }
            }
        });
    }


    /// <summary>
    /// Picks the next step once all pages for the current status have been shown. It can start
    /// battles, open the choice panel, apply and show rewards, or move on with EventTrigger.
    /// </summary>
    public void HandleDialogStop(Queue<Event> queue, PlayerData playerData)
    {
        switch (currentStatus)
        {
            // The opening text is finished. Events with conditions go to battle before the choice;
            // events without conditions check the choice before the battle.
            case Status.FirstDialog:
                if (hasCondition)
                {
                    if (isConditionMeet)
                    {
                        // battle first
                        if (hasBattle)
                        {
                            // A cleared replay does not fight again; it goes straight to the
                            // post-battle text as a win.
                            if (isCleared)
                            {
                                TriggerAfterBattleEvent(mCurrentEvent, playerData, true);
                            }
                            else
                            {
                                TriggerBattleEvent(queue, mCurrentEvent, playerData);
                            }
                        }
                        else
                        {
                            // check if choice is available
                            if (hasChoice)
                            {
                                // Both buttons are made visible first. On a replay, the option not
                                // saved in pickedOptions is then hidden; for example, option 2
                                // hides the left button so the replay can only take the right
                                // path.
                                choicePanel.SetActive(true);
                                leftButton.gameObject.SetActive(true);
                                rightButton.gameObject.SetActive(true);
                                if (isCleared)
                                {
                                    if (pickedOptions == 1)
                                    {
                                        rightButton.gameObject.SetActive(false);
                                    }
                                    else if (pickedOptions == 2)
                                    {
                                        leftButton.gameObject.SetActive(false);
                                    }
                                }
                            }
                            else if (mCurrentEvent.trophyList != null && mCurrentEvent.trophyList.Count > 0)
                            {
                                // The status is set to FirstConditionSuccess only after
                                // UpdateTrophyText, but the close listener reads it at click time,
                                // so closing the panel goes to EventTrigger.
                                ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                                UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                                currentStatus = Status.FirstConditionSuccess;
                            }
                            else
                            {

                                // ActivateTrophy also runs for an empty or null-free reward list
                                // so the event is still marked cleared and its unlocks happen
                                // before moving on.
                                ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                                EventTrigger(queue, playerData);
                            }

                        }
                    }
                    else
                    {
                        // The failure trophy injected in DisplayEvent is the only entry in
                        // trophyList, so the panel shows the failure text. Closing it continues
                        // through EventTrigger.
                        currentStatus = Status.FirstConditionFailDialog;
                        UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                    }
                }
                else
                {
                    // check if choice is available
                    if (hasChoice)
                    {
                        // Without main conditions, the choice panel takes priority over a main
                        // battle.
                        choicePanel.SetActive(true);
                        leftButton.gameObject.SetActive(true);
                        rightButton.gameObject.SetActive(true);
                        if (isCleared)
                        {
                            if (pickedOptions == 1)
                            {
                                rightButton.gameObject.SetActive(false);
                            }
                            else if (pickedOptions == 2)
                            {
                                leftButton.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // battle first
                        if (hasBattle)
                        {
                            // Same replay shortcut as the conditioned branch: a cleared event
                            // shows the win text without a battle.
                            if (isCleared)
                            {
                                TriggerAfterBattleEvent(mCurrentEvent, playerData, true);
                            }
                            else
                            {
                                TriggerBattleEvent(queue, mCurrentEvent, playerData);
                            }
                        }
                        else if (mCurrentEvent.trophyList != null && mCurrentEvent.trophyList.Count > 0)
                        {
                            // DialogEnd is set before the panel opens, so closing it goes on to
                            // EventTrigger.
                            currentStatus = Status.DialogEnd;
                            ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                            UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                        }
                        else
                        {
                            ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                            EventTrigger(queue, playerData);
                        }

                    }
                }



                break;
            // Reached only when this status is already set as pages finish. Without a main battle
            // the step does nothing.
            case Status.FirstConditionSuccess:

                if (hasBattle)
                {
                    if (isCleared)
                    {
                        TriggerAfterBattleEvent(mCurrentEvent, playerData, true);
                    }
                    else
                    {
                        TriggerBattleEvent(queue, mCurrentEvent, playerData);
                    }
                }
                break;
            case Status.FirstConditionFailDialog:
                // A failed main condition puts the event on the waiting list before moving on to
                // the queue.
                AddRemoveWaitingSpecialList(playerData, false);
                mCurrentEvent.conditionFailedDisplayString.Split('=').ToList();
                currentDialogIndex = 0;
                // Restarts page 0 of the current dialogList with a new typing coroutine, then
                // calls EventTrigger right away without waiting for it.
                dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
                StartCoroutine(dialogueCoroutine);
                EventTrigger(queue, playerData);
                break;
            case Status.BattleSuccessDialog:
                // Victory rewards are applied here, and the panel is shown only when there is at
                // least one trophy.
                if (mCurrentEvent.trophyList.Count > 0)
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                }
                else
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                }
                StartCoroutine(dialogueCoroutine);
                // Setting DialogEnd afterwards means that, when the panel is closed, the close
                // listener sees DialogEnd and moves on to EventTrigger.
                currentStatus = Status.DialogEnd;
                break;
            case Status.BattleFailDialog:
                // For a lost type 6 fight, the PVP view, when present and active, plays its result
                // animation with false.
                if (mCurrentEvent.type == 6 && pvpSceneSystem != null && pvpSceneSystem.gameObject.activeSelf)
                {
                    pvpSceneSystem.AnimatePVPResult(false);
                }
                // A lost main battle puts the event on the waiting list so it can be retried.
                AddRemoveWaitingSpecialList(playerData, false);
                EventTrigger(queue, playerData);
                break;
            case Status.LeftConditionSuccess:
                // A left choice with its own enemies fights, or jumps straight to the win text on
                // a replay. Without enemies, the left rewards are added to the event's rewards.
                if (hasLeftBattle)
                {
                    if (isCleared)
                    {
                        TriggerAfterBattleEvent(mCurrentEvent, playerData, true);
                    }
                    else
                    {
                        TriggerLeftBattleEvent(queue, mCurrentEvent, playerData);
                    }
                }
                else if (mCurrentEvent.leftTrophys.Count > 0 || mCurrentEvent.trophyList.Count > 0)
                {
                    currentStatus = Status.DialogEnd;
                    // Concat builds a new list. For example, trophyList [A] and leftTrophys [B]
                    // give [A, B], which becomes the event's trophyList for both applying and
                    // display.
                    mCurrentEvent.trophyList = mCurrentEvent.trophyList.Concat(mCurrentEvent.leftTrophys).ToList();
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                }
                else
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                }
                break;
            case Status.LeftConditionFail:
                // Unmet left conditions put the event on the waiting list and move on.
                AddRemoveWaitingSpecialList(playerData, false);
                EventTrigger(queue, playerData);
                break;
            case Status.LeftBattleSuccess:
                // Rewards after a won left battle combine the event's trophyList and leftTrophys.
                // With neither, the flow goes straight on to EventTrigger.
                if (mCurrentEvent.trophyList.Count > 0 || mCurrentEvent.leftTrophys.Count > 0)
                {
                    currentStatus = Status.DialogEnd;
                    mCurrentEvent.trophyList = mCurrentEvent.trophyList.Concat(mCurrentEvent.leftTrophys).ToList();
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                }
                else
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    EventTrigger(queue, playerData);
                }
                break;
            case Status.LeftBattleFail:
                // A lost left battle is treated like a failed condition: waiting list, then the
                // next event.
                AddRemoveWaitingSpecialList(playerData, false);
                EventTrigger(queue, playerData);
                break;
            case Status.RightConditionSuccess:
                // Right-side version of the left branch: it fights with rightEnemies, or adds
                // rightTrophys to the reward list.
                if (hasRightBattle)
                {
                    if (isCleared)
                    {
                        TriggerAfterBattleEvent(mCurrentEvent, playerData, true);
                    }
                    else
                    {
                        TriggerRightBattleEvent(queue, mCurrentEvent, playerData);
                    }
                }
                else if (mCurrentEvent.rightTrophys.Count > 0 || mCurrentEvent.trophyList.Count > 0)
                {
                    currentStatus = Status.DialogEnd;
                    mCurrentEvent.trophyList = mCurrentEvent.trophyList.Concat(mCurrentEvent.rightTrophys).ToList();
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                }
                else
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                }
                break;
            case Status.RightConditionFail:
                // Unmet right conditions put the event on the waiting list and move on.
                AddRemoveWaitingSpecialList(playerData, false);
                EventTrigger(queue, playerData);

                break;
            case Status.RightBattleSuccess:
                // Rewards after a won right battle combine trophyList and rightTrophys, as on the
                // left side.
                if (mCurrentEvent.trophyList.Count > 0 || mCurrentEvent.rightTrophys.Count > 0)
                {
                    currentStatus = Status.DialogEnd;
                    mCurrentEvent.trophyList = mCurrentEvent.trophyList.Concat(mCurrentEvent.rightTrophys).ToList();
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    UpdateTrophyText(queue, mCurrentEvent, mCurrentEvent.trophyList, playerData);
                }
                else
                {
                    ActivateTrophy(mCurrentEvent.trophyList, playerData, mCurrentEvent);
                    EventTrigger(queue, playerData);
                }
                break;
            case Status.RightBattleFail:
                // A lost right battle puts the event on the waiting list and moves on.
                AddRemoveWaitingSpecialList(playerData, false);
                EventTrigger(queue, playerData);
                break;
            case Status.DialogEnd:
                // Nothing remains for this event, so the queue is tried again.
                EventTrigger(queue, playerData);
                break;
        }
    }




    /// <summary>
    /// Sets the post-battle status and text from the win flag, starts typing, and records a loss on
    /// the waiting list. Dialogue always comes from mCurrentEvent; localEvent is used for the
    /// waiting-list check.
    /// </summary>
    public void TriggerAfterBattleEvent(Event localEvent, PlayerData playerData, bool win)
    {
        trophyText.text = string.Empty;

        currentDialogIndex = 0;

        // A null event is replaced by a blank type 3 Event. Type 3 is not 1, so the waiting-list
        // step below then does nothing.
        if (localEvent == null)
        {
            localEvent = new Event();
            localEvent.type = 3;
        }

        if (eventsStackRadioObject != null)
        {
            // This badge counts playerData.unCheckedEvents instead of the queue that EventTrigger
            // counts.
            if (playerData.unCheckedEvents.Count > 0)
            {
                eventsStackRadioObject.SetActive(true);
                eventsStackText.text = string.Empty + playerData.unCheckedEvents.Count;
            }
            else
            {
                eventsStackRadioObject.SetActive(false);
            }
        }
        // A main battle takes precedence. The left or right flags are only used when the event
        // itself has no main battle.
        if (hasBattle)
        {
            if (win)
            {
                currentStatus = Status.BattleSuccessDialog;
                dialogList = mCurrentEvent.postEventStringSuccess.Split('=').ToList();
            }
            else
            {
                currentStatus = Status.BattleFailDialog;
                dialogList = mCurrentEvent.postEventStringFailure.Split('=').ToList();
            }
        }
        else if (isLeftChoice)
        {
            if (win)
            {
                currentStatus = Status.LeftBattleSuccess;
                dialogList = mCurrentEvent.leftSuccessString.Split('=').ToList();
            }
            else
            {
                currentStatus = Status.LeftBattleFail;
                dialogList = mCurrentEvent.leftFailString.Split('=').ToList();
            }
        }
        else if (isRightChoice)
        {
            if (win)
            {
                currentStatus = Status.RightBattleSuccess;
                dialogList = mCurrentEvent.rightSuccessString.Split('=').ToList();
            }
            else
            {
                currentStatus = Status.RightBattleFail;
                dialogList = mCurrentEvent.rightFailString.Split('=').ToList();
            }
        }

        // Typing starts only if one of the branches above has produced pages; otherwise the
        // previous dialogList is used if it is long enough.
        if (dialogList != null && dialogList.Count > currentDialogIndex)
        {
            dialogueCoroutine = dialogueText(eventString, dialogList[currentDialogIndex], 0.1f, mCurrentEvent, playerData);
            StartCoroutine(dialogueCoroutine);
        }
        if (win)
        {
            if (clearedTextObject != null)
            {
                // The marker is shown on the first win only, because the reference is dropped
                // right afterwards.
                clearedTextObject.SetActive(true);
                clearedTextObject = null;
            }
        }
        else
        // if battle failed add to waiting list
        {
            // Only type 1 events go on the waiting list after a loss, and only once, because of
            // the Contains check.
            if (localEvent.type == 1)
            {
                if (!playerData.waitingSpecialEventIds.Contains(localEvent._eventId))
                {
                    playerData.waitingSpecialEventIds.Add(localEvent._eventId);
                }
            }
        }
    }

    /// <summary>
    /// Applies an event's rewards and progress to PlayerData once. It skips replays and repeated
    /// calls, updates story bookkeeping for types 1 and 3, and then handles each trophy that passes
    /// its chance check by type. Finally it refreshes any open story, sect or dungeon views.
    /// </summary>
    public void ActivateTrophy(List<Trophy> trophyList, PlayerData playerData, Event localEvent)
    {
        if (isCleared)
        {
            return;
        }

        if (isTrophyTaken)
        {
            return;
        }

        if (localEvent.type == 1)
        {
            // Once it is being cleared, the event is no longer offered as a possible special
            // event.
            if (playerData.possibleSpecialEventIds.Contains(localEvent._eventId))
            {
                playerData.possibleSpecialEventIds.Remove(localEvent._eventId);
            }
            // Type 1 events with ids 6 to 68 at location 47 record their first fight NPC in
            // clearedKings and report the new count. If that NPC is not yet a known boss, it is
            // added with level count × 5 + 20; for example, the third recorded gives level 35.
            if (localEvent._eventId > 5 && localEvent._eventId < 69 && localEvent.locationId == 47)
            {
                if (!playerData.clearedKings.Contains(localEvent.fightNPCIdList[0]))
                {
                    playerData.clearedKings.Add(localEvent.fightNPCIdList[0]);
                }
                taskManager.UpdateTaskStatus("37," + playerData.clearedKings.Count);
                if (playerData.knownBossList.Find(boss => boss.id == localEvent.fightNPCIdList[0]) == null)
                {
                    NPC newBoss = DatabaseNPC.LoadNPCFromId(localEvent.fightNPCIdList[0], 1);
                    newBoss.level = (playerData.clearedKings.Count) * 5 + 20;
                    newBoss.friendship = 50;
                    newBoss.friendCredit = 50;
                    playerData.knownBossList.Add(newBoss);
                }
            }

            // if the 4th special finished, other 8 join the waiting list
            if (localEvent._eventId == 4)
            {
                // Event 4 reports task "42,1" in addition to the waiting-list additions further
                // down.
                taskManager.UpdateTaskStatus("42,1");
            }

            // Clearing happens before the post-event loop, so a post event whose pre-events
            // include this one can already unlock.
            AddEventToCleared(playerData, localEvent);
            for (int i = 0; i < localEvent.blockEventIds.Count; i++)
            {
                // Each blocked id is added once, thanks to the Contains check.
                if (!playerData.blockedEventIds.Contains(localEvent.blockEventIds[i]))
                {
                    playerData.blockedEventIds.Add(localEvent.blockEventIds[i]);
                }
            }

            // for post event
            for (int i = 0; i < localEvent.postEventIds.Count; i++)
            {
                // A post event becomes possible only when every one of its preEventIds is in
                // clearedSpecialEventList. One uncleared pre-event stops the scan and keeps it
                // locked.
                Event specialEvent = DatabaseEvent.getSpecialEventById(localEvent.postEventIds[i], playerData);

                bool hasUnclearedPreEvent = false;
                for (int j = 0; j < specialEvent.preEventIds.Count; j++)
                {
                    if (!playerData.clearedSpecialEventList.Contains(specialEvent.preEventIds[j]))
                    {
                        hasUnclearedPreEvent = true;
                        break;
                    }
                }
                if (!hasUnclearedPreEvent)
                // add to possible list
                {
                    if (!playerData.possibleSpecialEventIds.Contains(localEvent.postEventIds[i]))
                    {
                        playerData.possibleSpecialEventIds.Add(localEvent.postEventIds[i]);
                    }
                }
            }

            // if this special is about fight, new fight pops
            if (localEvent.openFightEventId > 0)
            {
                // A positive openFightEventId queues that fight once.
                if (!playerData.waitingFightEventIds.Contains(localEvent.openFightEventId))
                {
                    playerData.waitingFightEventIds.Add(localEvent.openFightEventId);
                }
            }

            // Clearing removes the event from the waiting list it may have joined after an earlier
            // failure.
            if (playerData.waitingSpecialEventIds.Contains(localEvent._eventId))
            {
                playerData.waitingSpecialEventIds.Remove(localEvent._eventId);
            }

            if (localEvent._eventId == 4)
            {
                // Each listed id is added to the waiting list only if it is not there yet.
                int[] secondSpecialArray = { 5, 13, 21, 29, 37, 45, 53, 61 };
                for (int ii = 0; ii < secondSpecialArray.Length; ii++)
                {
                    if (!playerData.waitingSpecialEventIds.Contains(secondSpecialArray[ii]))
                    {
                        playerData.waitingSpecialEventIds.Add(secondSpecialArray[ii]);
                    }
                }
            }
        }
        else if (localEvent.type == 3)
        {
            // Type 3 events get the same clearing, post-event unlocking, fight opening and
            // waiting-list removal as type 1. They skip the possible-list removal, the boss
            // record, blocked ids and the event 4 extras.
            AddEventToCleared(playerData, localEvent);
            // for post event
            for (int i = 0; i < localEvent.postEventIds.Count; i++)
            {
                Event specialEvent = DatabaseEvent.getSpecialEventById(localEvent.postEventIds[i], playerData);

                bool hasUnclearedPreEvent = false;
                for (int j = 0; j < specialEvent.preEventIds.Count; j++)
                {
                    if (!playerData.clearedSpecialEventList.Contains(specialEvent.preEventIds[j]))
                    {
                        hasUnclearedPreEvent = true;
                        break;
                    }
                }
                if (!hasUnclearedPreEvent)
                // add to possible list
                {
                    if (!playerData.possibleSpecialEventIds.Contains(localEvent.postEventIds[i]))
                    {
                        playerData.possibleSpecialEventIds.Add(localEvent.postEventIds[i]);
                    }
                }
            }

            // if this special is about fight, new fight pops
            if (localEvent.openFightEventId > 0)
            {
                if (!playerData.waitingFightEventIds.Contains(localEvent.openFightEventId))
                {
                    playerData.waitingFightEventIds.Add(localEvent.openFightEventId);
                }
            }

            if (playerData.waitingSpecialEventIds.Contains(localEvent._eventId))
            {
                playerData.waitingSpecialEventIds.Remove(localEvent._eventId);
            }
        }

        // Snapshot taken before any trophy changes, so checkTitleUpdate can compare the earlier
        // state with the current one after each trophy.
        PlayerCopy playerCopy = new PlayerCopy(playerData);
        for (int i = 0; i < trophyList.Count; i++)
        {
            Trophy trophy = trophyList[i];

            // A trophy applies only when its rolled value is not above its possibility.
            // TrophyDisplayLoop uses the same test, so skipped trophies are never listed.
            if (trophy.randomedPosibility > trophy.possibility)
            {
                continue;
            }

            switch (trophy.type)
            {
                // Money rules: at home, silver changes and cannot go below 0. Away from home,
                // gains go to silver, while losses come from pocketMoney first and the rest from
                // silver. For example, pocket 30 and a loss of 50 leave pocket 0 and take 20 from
                // silver.
                case Trophy.T_S:
                    // deal with money
                    if (playerData.atHome)
                    {
                        // At home, any result of 0 or below is clamped to 0.
                        if (playerData.silver + trophy.deltaValue <= 0)
                        {
                            playerData.silver = 0;
                        }
                        else
                        {
                            playerData.silver += trophy.deltaValue;
                        }
                    }
                    else
                    {
                        // When a loss exceeds pocketMoney, the negative remainder is added to
                        // silver and then clamped at 0.
                        if (trophy.deltaValue < 0)
                        {
                            if (playerData.pocketMoney + trophy.deltaValue <= 0)
                            {
                                playerData.silver += playerData.pocketMoney + trophy.deltaValue;
                                if (playerData.silver <= 0)
                                {
                                    playerData.silver = 0;
                                }
                                playerData.pocketMoney = 0;
                            }
                            else
                            {
                                playerData.pocketMoney += trophy.deltaValue;
                            }

                        }
                        else
                        {
                            playerData.silver += trophy.deltaValue;
                        }
                    }
                    // Shows only silver, which is updated after every money trophy.
                    moneyDisplay.text = string.Empty + playerData.silver;
                    break;
                // finalRep scales deltaValue by getRepFactor and truncates. entryId 0 adds it to
                // reputation and recalculates staminaMax. With a sect, entryId 1 adds the raw
                // delta to menPaiRep and every other entryId adds finalRep / 2. For example,
                // factor 1.5 and delta 10 give 15 reputation and 7 sect reputation.
                case 1:
                    // deal with reputation
                    int finalRep = (int)(UtilsPlayer.getRepFactor(playerData) * trophy.deltaValue);

                    if (trophy.entryId == 0)
                    {
                        playerData.reputation += finalRep;
                        playerData.staminaMax = UtilsPlayer.GetMaxStamina(playerData);
                    }


                    if (playerData.currentMenpai != null)
                    {
                        if (trophy.entryId == 1)
                        {
                            playerData.menPaiRep += trophy.deltaValue;
                        }
                        else
                        {
                            playerData.menPaiRep += finalRep / 2;
                        }
                    }
                    break;
                // Attribute rewards by entryId. For ids 1 to 5, back-home events also add the
                // amount to the matching Work field; ids 11 to 16 change only the base value, and
                // other ids are ignored.
                case Trophy.T_POWER:
                    // deal with attr
                    switch (trophy.entryId)
                    {
                        case 1:
                            // bili
                            playerData.bili += trophy.deltaValue;
                            if (localEvent.type == GameEvent.E_BACK_HOME)
                            {
                                playerData.biliWork += trophy.deltaValue;
                            }
                            break;
                        case 2:
                            // qili
                            playerData.qili += trophy.deltaValue;
                            if (localEvent.type == GameEvent.E_BACK_HOME)
                            {
                                playerData.qiliWork += trophy.deltaValue;
                            }
                            break;
                        case 3:
                            // gengu
                            playerData.gengu += trophy.deltaValue;
                            if (localEvent.type == GameEvent.E_BACK_HOME)
                            {
                                playerData.genguWork += trophy.deltaValue;
                            }
                            break;
                        case 4:
                            // wuxing
                            playerData.wuxing += trophy.deltaValue;
                            if (localEvent.type == GameEvent.E_BACK_HOME)
                            {
                                playerData.wuxingWork += trophy.deltaValue;
                            }
                            break;
                        case 5:
                            // shenfa
                            playerData.shenfa += trophy.deltaValue;
                            if (localEvent.type == GameEvent.E_BACK_HOME)
                            {
                                playerData.shenfaWork += trophy.deltaValue;
                            }
                            break;
                        case 11:
                            // quanzhang
                            playerData.quanzhang += trophy.deltaValue;
                            break;

                        case 12:
                            // zhitui
                            playerData.zhitui += trophy.deltaValue;
                            break;
                        case 13:
                            // daofa
                            playerData.daofa += trophy.deltaValue;
                            break;
                        case 14:
                            // jianfa
                            playerData.jianfa += trophy.deltaValue;
                            break;

                        case 15:
                            // qimen
                            playerData.qimen += trophy.deltaValue;
                            break;
                        case 16:
                            // anqi
                            playerData.anqi += trophy.deltaValue;
                            break;
                    }

                    break;
                // Exp rewards choose and level martial arts through WugongGetExp, which also fills
                // the lists TrophyDisplayLoop reads afterwards.
                case 3:
                    // deal with wugong
                    WugongGetExp(playerData, trophy);
                    break;
                // A new martial art is checked against all three owned lists with the loaded
                // object, so the match relies on Wugong's equality. Tiers 4, 5 and 6 report tasks,
                // and tier 6 also reports by type 7 or 8. The art then goes to wugongList for
                // types below 7, neigongList for 7 and qinggongList for 8.
                case 4:
                    // deal with wugong new
                    List<Wugong> wugongList = new List<Wugong>();
                    wugongList.AddRange(playerData.wugongList);
                    wugongList.AddRange(playerData.neigongList);
                    wugongList.AddRange(playerData.qinggongList);

                    Wugong newWugong = DatabaseWugong.LoadWugongFromId(trophy.entryId);

                    // An art already owned is marked with type -99 below, which changes this
                    // Trophy object so TrophyDisplayLoop skips it.
                    if (!wugongList.Contains(newWugong))
                    // welcome
                    {
                        if (newWugong.tier == 4)
                        {
                            taskManager.UpdateTaskStatus("41,1");
                        }
                        else if (newWugong.tier == 5)
                        {
                            taskManager.UpdateTaskStatus("30,1");
                        }
                        else if (newWugong.tier == 6)
                        {
                            taskManager.UpdateTaskStatus("31,1");
                            if (newWugong.type == 7)
                            {
                                taskManager.UpdateTaskStatus("35,1");
                            }
                            else if (newWugong.type == 8)
                            {
                                taskManager.UpdateTaskStatus("36,1");
                            }
                        }
                        if (newWugong.type < 7)
                        {
                            playerData.wugongList.Add(newWugong);
                        }
                        else if (newWugong.type == 7)
                        {
                            playerData.neigongList.Add(newWugong);
                        }
                        else if (newWugong.type == 8)
                        {
                            playerData.qinggongList.Add(newWugong);
                        }
                    }
                    else
                    // thank you
                    {
                        trophy.type = -99;
                    }
                    break;
                // Item rewards are matched by a new Item that carries only the id, so finding an
                // owned item relies on Item's equality.
                case Trophy.T_ITEM:
                    // deal with item
                    Item rewardItem = new Item();
                    rewardItem.id = trophy.entryId;
                    if (playerData.storageItemList.Contains(rewardItem))
                    {
                        // Ids below 34 or from 107 to 208 stack, so the owned count grows by
                        // deltaValue. Owned ids 211 to 218 only report task "26,1". Any other
                        // owned id is marked -99 and hidden from the list.
                        if (trophy.entryId < 34 || (trophy.entryId >= 107 && trophy.entryId <= 208))
                        {
                            int number = playerData.storageItemList.Find(x => x.id == rewardItem.id).number + trophy.deltaValue;
                            playerData.storageItemList.Find(x => x.id == rewardItem.id).number = number;
                        }
                        else if (trophy.entryId >= 211 && trophy.entryId <= 218)
                        {
                            // task part
                            taskManager.UpdateTaskStatus("26,1");
                        }
                        else
                        {
                            trophy.type = -99;
                        }

                    }
                    else
                    {
                        // A new stackable item is created with deltaValue as its count; any other
                        // new item is loaded as a single one.
                        if (trophy.entryId < 34 || (trophy.entryId >= 107 && trophy.entryId <= 208))
                        {
                            playerData.storageItemList.Add(DatabaseItem.LoadItemFromIdNumber(rewardItem.id, trophy.deltaValue));
                        }
                        else
                        {
                            playerData.storageItemList.Add(DatabaseItem.LoadItemFromId(rewardItem.id));
                        }
                    }
                    break;
                // For a known NPC or boss, friendship changes by deltaValue with a floor of 1. A
                // gain also raises friendCredit by deltaValue, capped at the new friendship; for
                // example, friendship 10, credit 8 and delta 5 give 15 and 13. Unknown NPCs are
                // added at level 1 and report task "11,1".
                case Trophy.T_FRIENDSHIP:
                    // deal with npc
                    // get friendship
                    NPC friendshipNpc = new NPC();
                    friendshipNpc.id = trophy.entryId;
                    List<NPC> knownNpcsForFriendship = new List<NPC>();
                    knownNpcsForFriendship.AddRange(playerData.knownNPCList);
                    knownNpcsForFriendship.AddRange(playerData.knownBossList);
                    if (knownNpcsForFriendship.Contains(friendshipNpc))
                    {
                        NPC currentNPC = knownNpcsForFriendship.Find(x => x.id == friendshipNpc.id);
                        int newFriendship = currentNPC.friendship + trophy.deltaValue;
                        currentNPC.friendship = newFriendship <= 1 ? 1 : newFriendship;

                        if (trophy.deltaValue > 0)
                        {
                            int newCredit = currentNPC.friendCredit + trophy.deltaValue;
                            if (newCredit < newFriendship)
                            {
                                currentNPC.friendCredit = newCredit;
                            }
                            else
                            {
                                currentNPC.friendCredit = newFriendship;
                            }
                        }

                    }
                    else
                    {
                        // add to known

                        if (!playerData.knownNPCList.Contains(friendshipNpc))
                        {
                            // Only knownNPCList is checked here, so an id found in neither list is
                            // added once to the regular NPC list.
                            playerData.knownNPCList.Add(DatabaseNPC.LoadNPCFromId(friendshipNpc.id, 1));
                        }
                        taskManager.UpdateTaskStatus("11,1");
                    }
                    break;
                // The entryId is added to waitingFightEventIds and task "20,1" is reported.
                case 7:
                    // new battle
                    playerData.waitingFightEventIds.Add(trophy.entryId);
                    taskManager.UpdateTaskStatus("20,1");
                    break;
                // Each sect is recorded once. Every new discovery after the third reports task
                // "19,1".
                case 8:
                    // deal with menpai
                    if (!playerData.discoveredMenpai.Contains(trophy.entryId))
                    {
                        playerData.discoveredMenpai.Add(trophy.entryId);
                        if (playerData.discoveredMenpai.Count > 3)
                        {
                            taskManager.UpdateTaskStatus("19,1");
                        }
                    }
                    break;
                // For entryId 1, task "27,1" is reported and task 33 is set to its saved value
                // plus 1, capped at 16. entryId 2 records this event in clearedDuplicates once and
                // reports the new count under task 34.
                case 9:
                    // deal with reaching ending
                    if (trophy.entryId == 1)
                    {
                        taskManager.UpdateTaskStatus("27,1");
                        int endingCount = playerData.savedTasks.Find(task => task.id == 33).currentValue + 1;
                        if (endingCount >= 16)
                        {
                            endingCount = 16;
                        }
                        taskManager.UpdateTaskStatus("33," + endingCount);
                    }
                    // entryId 2 counts each event id once, so clearing the same event again does
                    // not add to the count.
                    if (trophy.entryId == 2)
                    {
                        // update record play 34
                        if (!playerData.clearedDuplicates.Contains(localEvent._eventId))
                        {
                            playerData.clearedDuplicates.Add(localEvent._eventId);
                            taskManager.UpdateTaskStatus("28,1");
                            taskManager.UpdateTaskStatus("34," + playerData.clearedDuplicates.Count);
                        }
                    }
                    break;
                // The title id is handed to PlayerData.AddTitle.
                case 10:
                    // deal with title
                    playerData.AddTitle(trophy.entryId);
                    break;
                // Work exp for entryIds 1 to 4 maps to the bili, gengu, qili and shenfa work exp
                // fields, each capped at 1000; for example, 950 plus 80 becomes 1000. If
                // getWorkTier rises, a promotion event is added to playerData.unCheckedEvents.
                case Trophy.T_EXP:
                    // deal with work xp
                    switch (trophy.entryId)
                    {
                        case 1:
                            int curTierBefore = UtilsPlayer.getWorkTier(playerData.biliWorkExp);
                            playerData.biliWorkExp = playerData.biliWorkExp + trophy.deltaValue > 1000 ? 1000 : playerData.biliWorkExp + trophy.deltaValue;
                            int curTierAfter = UtilsPlayer.getWorkTier(playerData.biliWorkExp);
                            if (curTierBefore < curTierAfter)
                            {
                                playerData.unCheckedEvents.Enqueue(DatabaseEvent.MakeWorkPromotionEvent(playerData, trophy.entryId, curTierAfter));
                            }
                            break;
                        case 2:
                            int curTierBeforeG = UtilsPlayer.getWorkTier(playerData.genguWorkExp);
                            playerData.genguWorkExp = playerData.genguWorkExp + trophy.deltaValue > 1000 ? 1000 : playerData.genguWorkExp + trophy.deltaValue;
                            int curTierAfterG = UtilsPlayer.getWorkTier(playerData.genguWorkExp);
                            if (curTierBeforeG < curTierAfterG)
                            {
                                playerData.unCheckedEvents.Enqueue(DatabaseEvent.MakeWorkPromotionEvent(playerData, trophy.entryId, curTierAfterG));
                            }
                            break;
                        case 3:
                            int curTierBeforeQ = UtilsPlayer.getWorkTier(playerData.qiliWorkExp);
                            playerData.qiliWorkExp = playerData.qiliWorkExp + trophy.deltaValue > 1000 ? 1000 : playerData.qiliWorkExp + trophy.deltaValue;
                            int curTierAfterQ = UtilsPlayer.getWorkTier(playerData.qiliWorkExp);
                            if (curTierBeforeQ < curTierAfterQ)
                            {
                                playerData.unCheckedEvents.Enqueue(DatabaseEvent.MakeWorkPromotionEvent(playerData, trophy.entryId, curTierAfterQ));
                            }
                            break;
                        case 4:
                            int curTierBeforeSen = UtilsPlayer.getWorkTier(playerData.shenfaWorkExp);
                            playerData.shenfaWorkExp = playerData.shenfaWorkExp + trophy.deltaValue > 1000 ? 1000 : playerData.shenfaWorkExp + trophy.deltaValue;
                            int curTierAfterSen = UtilsPlayer.getWorkTier(playerData.shenfaWorkExp);
                            if (curTierBeforeSen < curTierAfterSen)
                            {
                                playerData.unCheckedEvents.Enqueue(DatabaseEvent.MakeWorkPromotionEvent(playerData, trophy.entryId, curTierAfterSen));
                            }
                            break;

                    }
                    break;
                // For a known NPC, friendCredit changes by deltaValue but stays between 0 and the
                // current friendship. For example, friendship 20, credit 18 and delta 5 give 20.
                case Trophy.T_BECOME_FRIEND:
                    // deal with npc friendCredit
                    NPC creditNpc = new NPC();
                    creditNpc.id = trophy.entryId;
                    List<NPC> knownNpcsForCredit = new List<NPC>();
                    knownNpcsForCredit.AddRange(playerData.knownNPCList);
                    knownNpcsForCredit.AddRange(playerData.knownBossList);
                    if (knownNpcsForCredit.Contains(creditNpc))
                    {
                        NPC currentNPC = knownNpcsForCredit.Find(x => x.id == creditNpc.id);
                        int newCredit = currentNPC.friendCredit + trophy.deltaValue;
                        if (newCredit > currentNPC.friendship)
                        {
                            newCredit = currentNPC.friendship;
                        }
                        currentNPC.friendCredit = newCredit <= 0 ? 0 : newCredit;

                    }
                    break;
                // A known NPC's level rises by deltaValue with a cap of 100, and its martial arts
                // are rebuilt for the new level.
                case 13:
                    // deal with npc level, needs to update wugongs
                    NPC levelNpc = new NPC();
                    levelNpc.id = trophy.entryId;
                    List<NPC> knownNpcsForLevel = new List<NPC>();
                    knownNpcsForLevel.AddRange(playerData.knownNPCList);
                    knownNpcsForLevel.AddRange(playerData.knownBossList);
                    if (knownNpcsForLevel.Contains(levelNpc))
                    {
                        NPC currentNPC = knownNpcsForLevel.Find(x => x.id == levelNpc.id);
                        currentNPC.level += trophy.deltaValue;
                        if (currentNPC.level > 100)
                        {
                            currentNPC.level = 100;
                        }
                        DatabaseNPC.updateNPCWugongs(currentNPC, currentNPC.level);
                    }
                    break;
                // The entryId is added to possibleSpecialEventIds if it is not there yet.
                case 14:
                    // update possible special
                    if (!playerData.possibleSpecialEventIds.Contains(trophy.entryId))
                    {
                        playerData.possibleSpecialEventIds.Add(trophy.entryId);
                    }
                    break;
                // An item is removed only if the player has it. Item 201 reports task "22,1". The
                // equipped or reserved special slot is cleared only when that slot holds exactly
                // one of the item, before one unit is removed.
                case 15:
                    // avatar item lost
                    Item lostItem = playerData.storageItemList.Find(item => item.id == trophy.entryId);
                    if (lostItem != null)
                    {
                        if (lostItem.id == 201)
                        {
                            taskManager.UpdateTaskStatus("22,1");
                        }
                        if (playerData.equippedSpecialItem != null && playerData.equippedSpecialItem.id == lostItem.id && playerData.equippedSpecialItem.number == 1)
                        {
                            playerData.equippedSpecialItem = null;
                        }
                        if (playerData.reservedSpecialItem != null && playerData.reservedSpecialItem.id == lostItem.id && playerData.reservedSpecialItem.number == 1)
                        {
                            playerData.reservedSpecialItem = null;
                        }
                        playerData.MinusItem(lostItem, 1);
                    }

                    break;
            }

            // Runs once per applied trophy with the same starting snapshot, so each check compares
            // against the state before any reward in this list.
            UtilsPlayer.checkTitleUpdate(playerCopy, playerData, false, trophy.type, trophy.entryId);


        }
        // Set after the loop, so any later ActivateTrophy call for this event returns early.
        isTrophyTaken = true;

        // update menpai inside canvas;
        if (localEvent.type == 5)
        {
            // Type 5 refreshes sect reputation and NPC views, type 8 triggers the sect's
            // betrayal-fight-win handler, and type 9 refreshes reputation. Each runs only when the
            // view is assigned and active.
            if (menpaiInsidePanelControl != null && menpaiInsidePanelControl.gameObject.activeSelf)
            {
                menpaiInsidePanelControl.UpdateReput();
            }
            if (loaderNPC != null && loaderNPC.gameObject.activeSelf)
            {
                loaderNPC.UpdateAfterBattle();
            }
        }
        else if (localEvent.type == 8)
        {
            if (menpaiInsidePanelControl != null && menpaiInsidePanelControl.gameObject.activeSelf)
            {
                menpaiInsidePanelControl.BetrayFightWin();
            }
        }
        else if (localEvent.type == 9)
        {
            if (menpaiInsidePanelControl != null && menpaiInsidePanelControl.gameObject.activeSelf)
            {
                menpaiInsidePanelControl.UpdateReput();
            }
        }

        // update buttons
        if (localEvent.type == 1)
        {
            // Story button lists are refreshed after type 1 events and dungeon buttons after type
            // 3, again only when the lists are assigned and active.
            if (loaderMainStoryButtons != null && loaderMainStoryButtons.gameObject.activeSelf)
            {
                loaderMainStoryButtons.UpdateListAfterEvent();
                loaderMainStoryButtons.UpdateBottomInfo(localEvent);
            }
            if (loaderBookStoryButtons != null && loaderBookStoryButtons.gameObject.activeSelf)
            {
                loaderBookStoryButtons.UpdateListAfterEvent();
                loaderBookStoryButtons.UpdateBottomInfo(localEvent);
            }
        }
        else if (localEvent.type == 3)
        {
            if (loaderDungeonButtons != null && loaderDungeonButtons.gameObject.activeSelf)
            {
                loaderDungeonButtons.UpdateListAfterEvent();
            }
        }
    }

    /// <summary>
    /// Fills the reward text for a cleared event without showing the panel or wiring its button.
    /// Because isCleared is checked at the end of TrophyDisplayLoop, the text ends up empty
    /// whenever that flag is still set.
    /// </summary>
    public void DisplayClearedTrophyText(Event localEvent, List<Trophy> trophyList, PlayerData playerData)
    {
        trophyText.text = string.Empty;
        if (trophyList == null)
        {
            trophyText.text += "无";
            return;
        }

        TrophyDisplayLoop(trophyList, playerData, localEvent);
    }

    /// <summary>
    /// Writes a whole text at once under a fixed coloured header, using the same span markers and
    /// '{' line breaks as dialogueText but with no speaker prefix, portraits or delays. It then
    /// clears the shared exp lists and shows the confirm button.
    /// </summary>
    public void DisplayClearedEventText(string richtext, Event localEvent, PlayerData playerData)
    {
        eventString.text = "<color=#ff00ff>已完成</color>\n";
        string richpart = string.Empty;

        bool inTag = false;

        for (int i = 0; i < richtext.Length; i++)
        {

            if (inTag)
            {

                // As in dialogueText, any marker closes the open span, and the collected span is
                // appended in one step.
                if (richtext[i] == '@'
                || richtext[i] == '$'
                || richtext[i] == '^'
                || richtext[i] == '&'
                || richtext[i] == '|'
                || richtext[i] == '*'
                || richtext[i] == '#')
                {
                    richpart += "</color>";
                    inTag = false;
                    eventString.text += richpart;
                    richpart = string.Empty;
                }
                else
                {
                    richpart += richtext[i];
                }

            }
            else if (richtext[i] == '@')
            {
                richpart += ColorPicker.getLocationColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '$')
            {
                richpart += ColorPicker.getMoreColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '^')
            {
                richpart += ColorPicker.getWugongColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '#')
            {
                richpart += ColorPicker.getItemColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '&')
            {
                richpart += ColorPicker.getNPCColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '|')
            {
                richpart += ColorPicker.getEventColorPrefix();
                inTag = true;
            }
            else if (richtext[i] == '*')
            {
                richpart += ColorPicker.getEnemyColorPrefix();
                inTag = true;
            }

            else if (richtext[i] == '{')
            {
                eventString.text += "\n";
            }
            else
            {
                eventString.text += richtext[i];

            }

        }
        // Clearing these keeps a later reward display from repeating exp details left over from an
        // earlier event.
        levelUpWugongs = null;
        practiseWugongs = null;
        consumedFood = null;
        confirmButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the reward description for trophyList and appends it to trophyText. It skips trophies
    /// that failed their chance roll or were marked -99 by ActivateTrophy, blanks everything for
    /// cleared replays, and then resets the exp lists it consumed.
    /// </summary>
    public void TrophyDisplayLoop(List<Trophy> trophyList, PlayerData playerData, Event localEvent)
    {
        foreach (Trophy trophy in trophyList)
        {
            if (trophy.randomedPosibility > trophy.possibility)
            {
                continue;
            }
            if (trophy.type == -99)
            {
                continue;
            }
            switch (trophy.type)
            {
                // Type -1 is the failure trophy made in DisplayEvent; its displayString holds the
                // text for the failed condition.
                case -1:
                    // condition attr fail
                    trophyText.text += "事件失败\n" + trophy.displayString + "。(请满足条件再来吧!)\n";
                    break;
                case Trophy.T_S:
                    // A zero money delta adds no line.
                    if (trophy.deltaValue > 0)
                    {
                        trophyText.text += "获得铜钱:" + trophy.deltaValue + " 文\n";
                    }
                    else if (trophy.deltaValue < 0)
                    {
                        trophyText.text += "失去铜钱:" + (-trophy.deltaValue) + " 文\n";
                    }
                    break;
                case 1:
                    // Uses the same formula as ActivateTrophy, so entryId 0 shows finalRep,
                    // entryId 1 shows the raw delta, and other entryIds show finalRep / 2.
                    int finalRep = (int)(UtilsPlayer.getRepFactor(playerData) * trophy.deltaValue);
                    if (trophy.deltaValue > 0)
                    {
                        if (trophy.entryId == 0)
                        {
                            trophyText.text += "江湖声望上升:" + finalRep + "\n";
                        }
                        else if (trophy.entryId == 1)
                        {
                            trophyText.text += "门派声望上升:" + trophy.deltaValue + "\n";
                        }
                        else
                        {
                            trophyText.text += "门派声望上升:" + finalRep / 2 + "\n";
                        }

                    }
                    else if (trophy.deltaValue < 0)
                    {
                        if (trophy.entryId == 0)
                        {
                            trophyText.text += "江湖声望下降:" + finalRep + "\n";
                        }
                        else
                        {
                            trophyText.text += "门派声望下降:" + (trophy.entryId == 1 ? trophy.deltaValue : finalRep / 2) + "\n";
                        }
                    }
                    break;
                // entryIds 1 to 5 are shown in the event colour and 11 to 16 in the martial-art
                // colour; any other entryId adds no line.
                case Trophy.T_POWER:
                    switch (trophy.entryId)
                    {
                        case 1:
                            trophyText.text += ColorPicker.getRichTextWithColor("勇", ColorPicker.colorEvent) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 2:
                            trophyText.text += ColorPicker.getRichTextWithColor("义", ColorPicker.colorEvent) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 3:
                            trophyText.text += ColorPicker.getRichTextWithColor("仁", ColorPicker.colorEvent) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 4:
                            trophyText.text += ColorPicker.getRichTextWithColor("智", ColorPicker.colorEvent) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 5:
                            trophyText.text += ColorPicker.getRichTextWithColor("敏", ColorPicker.colorEvent) + "提升:" + trophy.deltaValue + "\n";
                            break;

                        case 11:
                            trophyText.text += ColorPicker.getRichTextWithColor("拳掌", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;

                        case 12:
                            trophyText.text += ColorPicker.getRichTextWithColor("指腿", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 13:
                            trophyText.text += ColorPicker.getRichTextWithColor("刀法", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 14:
                            trophyText.text += ColorPicker.getRichTextWithColor("剑法", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;

                        case 15:
                            trophyText.text += ColorPicker.getRichTextWithColor("枪棍", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;
                        case 16:
                            trophyText.text += ColorPicker.getRichTextWithColor("暗器", ColorPicker.colorWugong) + "提升:" + trophy.deltaValue + "\n";
                            break;
                    }
                    break;
                // deltaValue picks the exp tier, so it must be at least 1. When food was used, the
                // extra line shows base × expFactor × the number of distinct arts practised; for
                // example, 100 × 0.5 × 3 = 150.
                case 3:
                    trophyText.text += "获得" + UtilsPlayer.getExpTierName(trophy.deltaValue - 1) + "武功经验 \n";
                    // consumedFood is set only inside WugongGetExp, after both lists are created,
                    // so the counts read here are never null.
                    if (consumedFood != null)
                    {
                        // Shown exp uses the tier base value; the level-up and practice lines
                        // below come from the lists filled while the reward was applied.
                        int baseExp = WugongUtils.expRewardTier[trophy.deltaValue - 1];
                        int expAdd = (int)(baseExp * consumedFood.expFactor * (practiseWugongs.Count + levelUpWugongs.Count));
                        Debug.Log("exp :" + baseExp + " : " + consumedFood.expFactor + ": " + (practiseWugongs.Count + levelUpWugongs.Count));
                        trophyText.text += "消耗 " + ColorPicker.getRichTextWithColor(consumedFood.name + " x 1", ColorPicker.tierTextColor[consumedFood.tier]) + "，\n额外获得武功经验 " + ColorPicker.getRichTextWithColor(expAdd.ToString(), ColorPicker.colorQiYellow) + "\n";
                    }
                    if (levelUpWugongs != null && levelUpWugongs.Count > 0)
                    {
                        foreach (Wugong wugong in levelUpWugongs)
                        {
                            if (wugong.limited)
                            {
                                trophyText.text += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + "提升到" + ColorPicker.getRichTextWithColor(WugongUtils.getLevelName(wugong.level), ColorPicker.colorWugong) + ColorPicker.getRichTextWithColor("(需突破)", "#ff0000") + "\n";
                            }
                            else
                            {
                                trophyText.text += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + "提升到" + ColorPicker.getRichTextWithColor(WugongUtils.getLevelName(wugong.level), ColorPicker.colorWugong) + "\n";
                            }

                        }
                    }
                    if (practiseWugongs != null && practiseWugongs.Count > 0)
                    {
                        foreach (Wugong wugong in practiseWugongs)
                        {
                            if (wugong.limited)
                            {
                                trophyText.text += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + "更加熟练了" + ColorPicker.getRichTextWithColor("(需突破)", "#ff0000") + "\n";
                            }
                            else
                            {
                                trophyText.text += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + "更加熟练了\n";
                            }
                        }
                    }
                    break;
                // The art is loaded again by id for its name and tier colour.
                case 4:
                    Wugong learnedWugong = DatabaseWugong.LoadWugongFromId(trophy.entryId);
                    trophyText.text += "习得武功:" + ColorPicker.getRichTextWithColor(learnedWugong.name, ColorPicker.tierTextColor[learnedWugong.tier]) + "\n";
                    break;
                // Always shows deltaValue as the count, even for items that were added as a single
                // unit.
                case Trophy.T_ITEM:
                    Item rewardItem = DatabaseItem.LoadItemFromId(trophy.entryId);
                    trophyText.text += "获得:" + ColorPicker.getRichTextWithColor(rewardItem.name, ColorPicker.tierTextColor[rewardItem.tier]) + " x " + trophy.deltaValue + "\n";
                    break;
                // ActivateTrophy runs first, so an NPC met through this reward is already known
                // here. Whether it is found depends on NPC equality with the loaded object.
                // Friendship of 1 or less shows the first-meeting line, so an NPC whose friendship
                // was pushed down to the floor of 1 also shows it.
                case Trophy.T_FRIENDSHIP:
                    NPC friendshipNpc = DatabaseNPC.LoadNPCFromId(trophy.entryId, 1);
                    List<NPC> knownNpcsForFriendship = new List<NPC>();
                    knownNpcsForFriendship.AddRange(playerData.knownNPCList);
                    knownNpcsForFriendship.AddRange(playerData.knownBossList);
                    if (!knownNpcsForFriendship.Contains(friendshipNpc))
                    {
                        trophyText.text += "初识:" + ColorPicker.getNPCColorPrefix() + friendshipNpc.name + ColorPicker.getColorEnd() + "\n";
                    }
                    else
                    {
                        NPC knownNPC = knownNpcsForFriendship.Find(x => x.id == trophy.entryId);
                        if (knownNPC.friendship <= 1)
                        {
                            trophyText.text += "初识:" + ColorPicker.getNPCColorPrefix() + friendshipNpc.name + ColorPicker.getColorEnd() + "\n";
                        }
                        else if (trophy.deltaValue > 0)
                        {
                            trophyText.text += "关系变亲密了:" + ColorPicker.getNPCColorPrefix() + friendshipNpc.name + ColorPicker.getColorEnd() + "\n";
                        }
                        else if (trophy.deltaValue < 0)
                        {
                            trophyText.text += "关系变疏远了:" + ColorPicker.getNPCColorPrefix() + friendshipNpc.name + ColorPicker.getColorEnd() + "\n";
                        }

                    }
                    break;
                // The text comes from displayString, not from a lookup of the fight id.
                case 7:
                    // new battle
                    trophyText.text += "发现新秘境:" + ColorPicker.getNPCColorPrefix() + trophy.displayString + ColorPicker.getColorEnd() + "\n";
                    break;
                case 8:
                    // new menpai
                    Menpai foundMenpai = DatabaseMenpai.getMenpaiById(trophy.entryId);
                    trophyText.text += "发现门派:" + ColorPicker.getNPCColorPrefix() + foundMenpai.name + ColorPicker.getColorEnd() + "\n";
                    break;
                // entryId 1 and 2 get their own labelled and coloured lines; any other entryId
                // prints displayString as it is.
                case 9:
                    if (trophy.entryId == 1)
                    {
                        trophyText.text += "达成结局: " + ColorPicker.getRichTextWithColor(trophy.displayString, ColorPicker.colorQiYellow) + "\n";
                    }
                    else if (trophy.entryId == 2)
                    {
                        trophyText.text += "通关秘境: " + ColorPicker.getRichTextWithColor(trophy.displayString, ColorPicker.colorEvent) + "\n";
                    }
                    else
                    {
                        trophyText.text += trophy.displayString + "\n";
                    }
                    break;
                case 10:
                    // title
                    trophyText.text += "获得称号:" + ColorPicker.getMoreColorPrefix() + trophy.displayString + ColorPicker.getColorEnd() + "\n";
                    break;
                // Labels follow entryIds 1 to 4; any other entryId adds no line.
                case Trophy.T_EXP:
                    if (trophy.entryId == 1)
                    {
                        trophyText.text += "厨师熟练度上升:" + trophy.deltaValue + "\n";
                    }
                    else if (trophy.entryId == 2)
                    {
                        trophyText.text += "艺人熟练度上升:" + trophy.deltaValue + "\n";
                    }
                    else if (trophy.entryId == 3)
                    {
                        trophyText.text += "渔夫熟练度上升:" + trophy.deltaValue + "\n";
                    }
                    else if (trophy.entryId == 4)
                    {
                        trophyText.text += "邮差熟练度上升:" + trophy.deltaValue + "\n";
                    }
                    break;
                // A line is added only for a known NPC and a non-zero delta, using the known NPC's
                // name.
                case Trophy.T_BECOME_FRIEND:
                    NPC creditNpc = DatabaseNPC.LoadNPCFromId(trophy.entryId, 1);
                    List<NPC> knownNpcsForCredit = new List<NPC>();
                    knownNpcsForCredit.AddRange(playerData.knownNPCList);
                    knownNpcsForCredit.AddRange(playerData.knownBossList);
                    if (knownNpcsForCredit.Contains(creditNpc))
                    {
                        NPC knownNPC = knownNpcsForCredit.Find(x => x.id == trophy.entryId);
                        if (trophy.deltaValue > 0)
                        {
                            trophyText.text += "好感上升:" + ColorPicker.getNPCColorPrefix() + knownNPC.name + ColorPicker.getColorEnd() + "\n";
                        }
                        else if (trophy.deltaValue < 0)
                        {
                            trophyText.text += "好感下降:" + ColorPicker.getNPCColorPrefix() + knownNPC.name + ColorPicker.getColorEnd() + "\n";
                        }

                    }
                    break;
                // Because ActivateTrophy has already capped the level at 100, an NPC that reaches
                // 100 through this reward shows no line.
                case 13:
                    NPC levelNpc = new NPC();
                    levelNpc.id = trophy.entryId;
                    List<NPC> knownNpcsForLevel = new List<NPC>();
                    knownNpcsForLevel.AddRange(playerData.knownNPCList);
                    knownNpcsForLevel.AddRange(playerData.knownBossList);
                    if (knownNpcsForLevel.Contains(levelNpc))
                    {
                        NPC currentNPC = knownNpcsForLevel.Find(x => x.id == levelNpc.id);
                        if (currentNPC.level < 100)
                        {
                            trophyText.text += ColorPicker.getNPCColorPrefix() + currentNPC.name + ColorPicker.getColorEnd() + " 武艺提升\n";
                        }

                    }
                    break;
                // The lost item's name comes from displayString.
                case 15:
                    trophyText.text += "失去 " + ColorPicker.getRichTextWithColor(trophy.displayString, ColorPicker.colorDamageRed) + " x 1\n";
                    break;
            }
        }
        // not display the trophy in cleared event
        if (isCleared)
        {
            // Runs after the loop, so on a replay nothing shows even though the lines were built;
            // the lists are still reset below.
            trophyText.text = string.Empty;
        }
        levelUpWugongs = null;
        practiseWugongs = null;
        consumedFood = null;
    }
    /// <summary>
    /// Spreads exp from one type 3 trophy over randomly picked martial arts. It prefers equipped
    /// arts below level 100 and tops up from the full list when too few are available. It may use
    /// up one exp food item, and it records arts that levelled up or only practised for display.
    /// </summary>
    public void WugongGetExp(PlayerData playerData, Trophy trophy)
    {
        List<Wugong> wugongCanBeChosen = new List<Wugong>();
        for (int i = 0; i < playerData.equippedWugongList.Count; i++)
        {
            // Equipped slots that are null, have id 0 or have reached level 100 are not
            // candidates.
            if (playerData.equippedWugongList[i] != null && playerData.equippedWugongList[i].id != 0 && playerData.equippedWugongList[i].level < 100)
            {
                wugongCanBeChosen.Add(playerData.equippedWugongList[i]);
            }
        }
        // decide how many wugong is practiced
        int numberPracticed = Random.Range(1, trophy.entryId + 1);
        // Random.Range with int bounds excludes the maximum, so entryId 3 gives 1 to 3 practice
        // draws. The lists are recreated on every call, dropping earlier results.
        levelUpWugongs = new List<Wugong>();
        practiseWugongs = new List<Wugong>();

        // Only when there are fewer candidates than draws: indices into wugongList are shuffled,
        // and arts below level 100 are added until the shortfall is met or the list runs out.
        if (wugongCanBeChosen.Count < numberPracticed)
        {
            // need more wugong
            List<int> wugongIndices = new List<int>();
            for (var i = 0; i < playerData.wugongList.Count; i++)
            {
                wugongIndices.Add(i);
            }

            List<int> shuffledNumbers = WugongUtils.ShuffleList(wugongIndices);
            int remainNeed = numberPracticed - wugongCanBeChosen.Count;
            for (var i = 0; i < shuffledNumbers.Count; i++)
            {
                if (remainNeed == 0)
                {
                    break;
                }
                if (playerData.wugongList[shuffledNumbers[i]].level < 100)
                {
                    wugongCanBeChosen.Add(playerData.wugongList[shuffledNumbers[i]]);
                    remainNeed--;
                }

            }
        }
        // Each draw uses the same amount: the player's exp factor times the tier value at
        // deltaValue - 1, truncated to int.
        int practiseExp = (int)(UtilsPlayer.getExpFactor(playerData) * WugongUtils.expRewardTier[trophy.deltaValue - 1]);
        // An equipped distance item with a positive expFactor is used up by one and remembered for
        // the display. When its count reaches 0, it is removed from the equipped slot, and from
        // the reserved slot if that holds the same id.
        if (playerData.equippedDistanceItem != null && playerData.equippedDistanceItem.expFactor > 0)
        {
            consumedFood = playerData.equippedDistanceItem;
            playerData.MinusItem(playerData.equippedDistanceItem, 1);
            if (playerData.equippedDistanceItem.number <= 0)
            {
                if (playerData.reservedDistanceItem != null && playerData.reservedDistanceItem.id == playerData.equippedDistanceItem.id)
                {
                    playerData.reservedDistanceItem = null;
                }
                playerData.equippedDistanceItem = null;
            }
        }

        // Each draw picks any candidate at random, so the same art can be trained several times.
        // It is still listed once, in the level-up list if levelUpWugong returned true, otherwise
        // in the practice list.
        for (int j = 0; j < numberPracticed; j++)
        {
            if (wugongCanBeChosen.Count > 0)
            {
                int shuffleInd = Random.Range(0, wugongCanBeChosen.Count);
                bool levelUp = WugongUtils.levelUpWugong(wugongCanBeChosen[shuffleInd], practiseExp, playerData);
                if (levelUp)
                {
                    if (!levelUpWugongs.Contains(wugongCanBeChosen[shuffleInd]))
                    {
                        levelUpWugongs.Add(wugongCanBeChosen[shuffleInd]);
                    }

                }
                else
                {
                    if (!practiseWugongs.Contains(wugongCanBeChosen[shuffleInd]))
                    {
                        practiseWugongs.Add(wugongCanBeChosen[shuffleInd]);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Adds or removes the current event's id on the waiting list, using mCurrentEvent and ignoring
    /// the event type. Each shown caller passes false, which adds the id.
    /// </summary>
    public void AddRemoveWaitingSpecialList(PlayerData playerData, bool isRemove)
    {
        if (isRemove)
        {
            if (playerData.waitingSpecialEventIds.Contains(mCurrentEvent._eventId))
            {
                playerData.waitingSpecialEventIds.Remove(mCurrentEvent._eventId);
            }
        }
        else
        {
            if (!playerData.waitingSpecialEventIds.Contains(mCurrentEvent._eventId))
            {
                playerData.waitingSpecialEventIds.Add(mCurrentEvent._eventId);
            }
        }

    }

    /// <summary>
    /// Marks a type 1 or type 3 event as cleared once, saving pickedOptions at the same index so
    /// DisplayEvent can find it later. Events with a name-card string update nameCardEventId: ids
    /// below 100 take slot 0, and higher ids push slot 2 into slot 1 before filling slot 2.
    /// </summary>
    public void AddEventToCleared(PlayerData playerData, Event localEvent)
    {
        if (localEvent.type == 1 || localEvent.type == 3)
        {
            if (!playerData.clearedSpecialEventList.Contains(localEvent._eventId))
            {
                playerData.clearedSpecialEventList.Add(localEvent._eventId);
                playerData.clearedSpecialEventOptions.Add(pickedOptions);

                if (localEvent.nameCardString != null && localEvent.nameCardString != string.Empty)
                {
                    if (localEvent._eventId < 100)
                    {
                        playerData.nameCardEventId[0] = localEvent._eventId;
                    }
                    else
                    {
                        // Keeps the two most recent high-id events. For example, slots [x, 110,
                        // 230] and a new event 310 become [x, 230, 310].
                        playerData.nameCardEventId[1] = playerData.nameCardEventId[2];
                        playerData.nameCardEventId[2] = localEvent._eventId;
                    }
                }
            }
        }
    }
}
