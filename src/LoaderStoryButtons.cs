/*
 * Builds the list of story entry buttons under this object for one of three story categories, and
 * drives the shared detail panel's review and retry buttons. Start hooks each tab so that a click
 * recolours the tab labels and calls updateListData with that tab's index. updateListData turns
 * the index into an inclusive event-id range, destroys the old children and makes one prefab
 * button per matching event from the player's cleared, waiting or fight-event lists. Clicking an
 * entry fills the detail panel and arms either review or retry, each of which queues that one
 * event into gameEventManager. currentFilterType keeps the last tab so UpdateListAfterEvent can
 * rebuild the same view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoaderStoryButtons : MonoBehaviour
{
    /// <summary>
    /// Chooses how updateListData maps a tab index to an id range and which player lists it reads.
    /// </summary>
    public int loaderType = 1; // 1: 主线 ; 2: 支线(道法编年史) ; 3: 妖魔乱舞
    public GameEventManager gameEventManager;
    public StorySceneSystem storySceneSystem;
    public StaminaDisplayControl staminaDisplayControl;
    public Button[] tabButtons;
    public GameObject storyButtonPrefab;
    public StoryPanelDetailControl detailPanelControl;
    
    /// <summary>
    /// First event id of each main-story chapter, parallel to mainStoryChapterNames; chapter i ends
    /// one below entry i+1, and the last chapter ends at 100.
    /// </summary>
    int[] mainStoryChapterStartIndex = new int[] {0, 5, 13, 21, 29, 37, 45, 53, 61, 69, 80};
    string[] mainStoryChapterNames = new string[] {"序章", "唐之陵", "隋之陵", "晋之陵", "汉之陵", "秦之陵", "周之陵", "商之陵", "夏之陵", "龙之章", "终之章"};
    
    private TaskManager taskManager;
    /// <summary>
    /// Set on every updateListData call so that UpdateListAfterEvent can redraw the same tab.
    /// </summary>
    public int currentFilterType;

    /// <summary>
    /// Runs on each enable and resets only the tab highlight to tab 0; the list itself is not
    /// rebuilt here.
    /// </summary>
    void OnEnable()
    {
        InitTopButtons();
    }

    void Start()
    {
        // Needs an object tagged task_manager in the scene; taskManager is read only inside the
        // review and retry click handlers.
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
        for (int i = 0; i < tabButtons.Length; i++)
        {
            Button currentButton = tabButtons[i];
            // A for-loop variable is shared across iterations in C#, so a copy is needed for each
            // closure to pass its own tab index.
            int index = i;
            if (loaderType == 1)
            {
                // A chapter's label is replaced by its name only once its first event id is
                // possible, cleared or waiting for the player; otherwise the label keeps the text
                // it already has.
                if (UniversalClass.playerData.possibleSpecialEventIds.Contains(mainStoryChapterStartIndex[i]) || UniversalClass.playerData.clearedSpecialEventList.Contains(mainStoryChapterStartIndex[i]) || UniversalClass.playerData.waitingSpecialEventIds.Contains(mainStoryChapterStartIndex[i]))
                {
                    currentButton.GetComponentInChildren<Text>().text = mainStoryChapterNames[i];
                }
            }
            
            // Clears listeners already on the button, including any set in the inspector, so that
            // only the handler below runs on click.
            currentButton.onClick.RemoveAllListeners();
            currentButton.onClick.AddListener(() => 
            {
                // Resets every tab label to white before the clicked tab takes the highlight
                // colour, so only one tab looks selected.
                for (int j = 0; j < tabButtons.Length; j++)
                {
                    Button otherButton = tabButtons[j];
                    otherButton.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
                }
                Color color;
                color = new Color();
                string htmlString = ColorPicker.colorButtonHighlightText;
                ColorUtility.TryParseHtmlString(htmlString, out color);
                currentButton.GetComponentInChildren<Text>().color = color;
                updateListData(index);
            });
        
        }
    }

    void Update()
    {
        
    }
    
    public void updateListData(int filterType)
    {
        // Called on every refresh, before any event lookup below.
        DatabaseEvent.initFightEventMap(UniversalClass.playerData);
        detailPanelControl.staminaLeftText.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
        currentFilterType = filterType;
        // Destroy is deferred to the end of the frame, so the old buttons stay in the hierarchy
        // alongside the new ones until then.
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        
        if (UniversalClass.playerData == null)
        {
            return;
        }
        
        int startIndex = 0;
        int endIndex = 9999;
        if (loaderType == 1)
        {
            // Main story example: tab 2 gives start 13 and end 21 - 1 = 20; tab 10 gives 80 to
            // 100. Bounds are inclusive in the checks below.
            startIndex = mainStoryChapterStartIndex[filterType];
            if (filterType >= 10)
            {
                endIndex = 100;
            }
            else
            {
                endIndex = mainStoryChapterStartIndex[filterType + 1] - 1;
            }
        }
        else if (loaderType == 2)
        {
            // Side story example: tab 0 gives 100 to 300 and tab 1 gives 300 to 500; with
            // inclusive bounds an id of 300 falls in both.
            startIndex = (filterType * 2 + 1) * 100;
            endIndex = (filterType * 2 + 3) * 100;
        }
        else if (loaderType == 3)
        {
            // Fight example: tab 2 gives 3200 to 3300.
            startIndex = 3000 + filterType * 100;
            endIndex = 3000 + (filterType + 1) * 100;
        }
        
        // Types 1 and 2 list cleared events first and then waiting ones, so cleared entries come
        // earlier among the siblings; type 3 uses only the fight list further down.
        if (loaderType < 3)
        {
            for (int i = 0; i < UniversalClass.playerData.clearedSpecialEventList.Count; i++)
            {
                int eventId = UniversalClass.playerData.clearedSpecialEventList[i];
                if (eventId < startIndex || eventId > endIndex)
                {
                    continue;
                }
                
                Event currentEvent = DatabaseEvent.getSpecialEventById(eventId, UniversalClass.playerData);
                GameObject newButton = Instantiate(storyButtonPrefab);
                ButtonSpecialEvent newButtonScript = newButton.GetComponent<ButtonSpecialEvent>();
                
                newButtonScript.storyName.text = currentEvent.shortName;
                newButtonScript.storyName.lineSpacing = getLineSpacing(currentEvent.shortName.Length);
                // Marks the entry as cleared; the waiting loop hides this same object.
                newButtonScript.clearedObj.SetActive(true);
                
                newButton.transform.SetParent(gameObject.transform);
                // Resets scale after reparenting under the list so that the prefab shows at its
                // native size.
                newButton.transform.localScale = Vector3.one;
                
                // The callback checks cleared status again at click time rather than trusting
                // which loop built the button, so it still picks the right branch if status
                // changed after the list was built.
                newButtonScript.Init(eventId, UniversalClass.playerData, () =>
                {
                    detailPanelControl.UpdateInfo(currentEvent, currentEvent.locationId);
                    if (UniversalClass.playerData.clearedSpecialEventList.Contains(currentEvent._eventId))
                    {
                        detailPanelControl.retryButton.onClick.RemoveAllListeners();
                        detailPanelControl.retryButton.gameObject.SetActive(false);
                        detailPanelControl.reviewButton.gameObject.SetActive(true);
                        detailPanelControl.reviewButton.onClick.RemoveAllListeners();
                        detailPanelControl.reviewButton.onClick.AddListener(() =>
                        {
                            taskManager.UpdateTaskStatus("14,1");
                            // Update name list
                            if (currentEvent.nameCardString != null && currentEvent.nameCardString != String.Empty)
                            {
                                // Ids under 100 set slot 0 directly. Other ids shift slot 2 into
                                // slot 1 and take slot 2. Example: [a, 105, 210] reviewing 305
                                // gives [a, 210, 305]. Reviewing 305 again leaves it unchanged,
                                // because slot 2 already holds it.
                                if (currentEvent._eventId < 100)
                                {
                                    UniversalClass.playerData.nameCardEventId[0] = currentEvent._eventId;
                                }
                                else
                                {
                                    if (UniversalClass.playerData.nameCardEventId[2] != currentEvent._eventId)
                                    {
                                        UniversalClass.playerData.nameCardEventId[1] = UniversalClass.playerData.nameCardEventId[2];
                                        UniversalClass.playerData.nameCardEventId[2] = currentEvent._eventId;
                                    }
                                }
                            }
                            
                            // 直接触发这个事件
                            Queue<Event> singleEvent = new Queue<Event>();
                            singleEvent.Enqueue(currentEvent);
                            gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
                        });
                    }
                    else
                    {
                        detailPanelControl.reviewButton.onClick.RemoveAllListeners();
                        detailPanelControl.reviewButton.gameObject.SetActive(false);
                        detailPanelControl.retryButton.gameObject.SetActive(true);
                        detailPanelControl.retryButton.onClick.RemoveAllListeners();
                        detailPanelControl.retryButton.onClick.AddListener(() =>
                        {
                            //体力检查 
                            if (UniversalClass.playerData.stamina < currentEvent.staminaCost)
                            {
                                storySceneSystem.DisplayFloatingText("体力不足", 0.1f);
                                return;
                            }
                            // 进来就会把体力扣掉
                            taskManager.UpdateTaskStatus("15,1");
                            // Stamina is taken before the event runs, and both the panel text and
                            // the stamina display are refreshed at once.
                            UniversalClass.playerData.stamina -= currentEvent.staminaCost;
                            detailPanelControl.staminaLeftText.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
                            staminaDisplayControl.UpdateStaminaInstantly();
                            
                            // 直接触发这个事件
                            Queue<Event> singleEvent = new Queue<Event>();
                            singleEvent.Enqueue(currentEvent);
                            gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
                        });
                    }
                });
            }
            
            // Waiting events are built the same way as cleared ones, but with the cleared mark
            // hidden; their review path does not touch nameCardEventId.
            for (int i = 0; i < UniversalClass.playerData.waitingSpecialEventIds.Count; i++)
            {
                int eventId = UniversalClass.playerData.waitingSpecialEventIds[i];
                if (eventId < startIndex || eventId > endIndex)
                {
                    continue;
                }
                
                Event currentEvent = DatabaseEvent.getSpecialEventById(eventId, UniversalClass.playerData);
                GameObject newButton = Instantiate(storyButtonPrefab);
                ButtonSpecialEvent newButtonScript = newButton.GetComponent<ButtonSpecialEvent>();
                
                newButtonScript.storyName.text = currentEvent.shortName;
                newButtonScript.storyName.lineSpacing = getLineSpacing(currentEvent.shortName.Length);
                newButtonScript.clearedObj.SetActive(false);
                
                newButton.transform.SetParent(gameObject.transform);
                newButton.transform.localScale = Vector3.one;
                newButtonScript.Init(eventId, UniversalClass.playerData, () =>
                {
                    detailPanelControl.UpdateInfo(currentEvent, currentEvent.locationId);
                    if (UniversalClass.playerData.clearedSpecialEventList.Contains(currentEvent._eventId))
                    {
                        detailPanelControl.retryButton.onClick.RemoveAllListeners();
                        detailPanelControl.retryButton.gameObject.SetActive(false);
                        detailPanelControl.reviewButton.gameObject.SetActive(true);
                        detailPanelControl.reviewButton.onClick.RemoveAllListeners();
                        detailPanelControl.reviewButton.onClick.AddListener(() =>
                        {
                            taskManager.UpdateTaskStatus("14,1");
                            // 直接触发这个事件
                            Queue<Event> singleEvent = new Queue<Event>();
                            singleEvent.Enqueue(currentEvent);
                            gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
                        });
                    }
                    else
                    {
                        detailPanelControl.reviewButton.onClick.RemoveAllListeners();
                        detailPanelControl.reviewButton.gameObject.SetActive(false);
                        detailPanelControl.retryButton.gameObject.SetActive(true);
                        detailPanelControl.retryButton.onClick.RemoveAllListeners();
                        detailPanelControl.retryButton.onClick.AddListener(() =>
                        {
                            if (UniversalClass.playerData.stamina < currentEvent.staminaCost)
                            {
                                storySceneSystem.DisplayFloatingText("体力不足", 0.1f);
                                return;
                            }
                            // 进来就会把体力扣掉
                            taskManager.UpdateTaskStatus("15,1");
                            UniversalClass.playerData.stamina -= currentEvent.staminaCost;
                            detailPanelControl.staminaLeftText.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
                            staminaDisplayControl.UpdateStaminaInstantly();
                            // 直接触发这个事件
                            Queue<Event> singleEvent = new Queue<Event>();
                            singleEvent.Enqueue(currentEvent);
                            gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
                        });
                    }
                });
            }
        }
        
        // Fight entries come from the global fight id list, filtered by the player's
        // waitingFightEventIds.
        if (loaderType == 3)
        {
            for (int i = 0; i < DatabaseEvent.fightEventIds.Count; i++)
            {
                int eventId = DatabaseEvent.fightEventIds[i];
                // An id ending in 01 is the first fight of a location. If it is not waiting, that
                // location's tab label is masked with question marks and the id is skipped.
                // Example: 3201 gives (3201 % 1000) / 100 = 2, so tab 2 is masked.
                if (eventId % 100 == 1)
                {
                    if (!UniversalClass.playerData.waitingFightEventIds.Contains(eventId))
                    {
                        int locationIndex = (eventId % 1000) / 100;
                        // Guards against locations whose index has no tab button.
                        if (locationIndex < tabButtons.Length)
                        {
                            var txt = tabButtons[locationIndex].GetComponentInChildren<Text>();
                            txt.text = "?\n?\n?\n";
                        }
                        continue;
                    }
                }
                else if (!UniversalClass.playerData.waitingFightEventIds.Contains(eventId))
                {
                    continue;
                }
                
                if (eventId < startIndex || eventId > endIndex)
                {
                    continue;
                }
                
                Event currentEvent = DatabaseEvent.getFightEventById(eventId, UniversalClass.playerData);
                GameObject newButton = Instantiate(storyButtonPrefab);
                ButtonSpecialEvent newButtonScript = newButton.GetComponent<ButtonSpecialEvent>();
                
                newButtonScript.storyName.text = currentEvent.shortName;
                newButtonScript.storyName.lineSpacing = getLineSpacing(currentEvent.shortName.Length);
                newButtonScript.clearedObj.SetActive(false);
                
                newButton.transform.SetParent(gameObject.transform);
                newButton.transform.localScale = Vector3.one;
                newButtonScript.Init(eventId, UniversalClass.playerData, () =>
                {
                    // Fight entries have no cleared state here, so only the retry path is wired.
                    detailPanelControl.UpdateInfo(currentEvent, currentEvent.locationId);
                    // 单独登录一个事件按钮
                    detailPanelControl.retryButton.gameObject.SetActive(true);
                    detailPanelControl.retryButton.onClick.RemoveAllListeners();
                    detailPanelControl.retryButton.onClick.AddListener(() =>
                    {
                        //体力检查 
                        if (UniversalClass.playerData.stamina < currentEvent.staminaCost)
                        {
                            storySceneSystem.DisplayFloatingText("体力不足", 0.1f);
                            return;
                        }
                        // 进来就会把体力扣掉
                        taskManager.UpdateTaskStatus("15,1");
                        UniversalClass.playerData.stamina -= currentEvent.staminaCost;
                        detailPanelControl.staminaLeftText.text =UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
                        staminaDisplayControl.UpdateStaminaInstantly();
                        // 直接触发这个事件
                        Queue<Event> singleEvent = new Queue<Event>();
                        singleEvent.Enqueue(currentEvent);
                        gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
                    });
                });
            }
        }
    }
    
    /// <summary>
    /// Spreads a name's lines further apart the shorter it is. Lengths 2 to 9 map from 4 down to
    /// 0.8; for example, a three-character name gets 3. Any other length, including 0, 1 or over 9,
    /// keeps the default of 1.
    /// </summary>
    public float getLineSpacing(int textLength)
    {
        float lineSpacing = 1f;
        switch (textLength)
        {
            case 1:
                // 什么都不用做
                break;
            case 2:
                lineSpacing = 4f;
                break;
            case 3: 
                lineSpacing = 3f;
                break;
            case 4:
                lineSpacing = 2f;
                break;
            case 5: 
                lineSpacing = 1.5f;
                break;
            case 6:
                lineSpacing = 1.3f;
                break;
            case 7: 
                lineSpacing = 1.2f;
                break;
            case 8:
                lineSpacing = 1f;
                break;
            case 9: 
                lineSpacing = 0.8f;
                break;
        }
        return lineSpacing;
    }

    /// <summary>
    /// Rebuilds the list for the tab last passed to updateListData.
    /// </summary>
    public void UpdateListAfterEvent()
    {
        updateListData(currentFilterType);
    }

    /// <summary>
    /// Arms the same review or retry choice for a given event from outside the list. The retry
    /// handler here posts its task status and triggers the event without checking or spending
    /// stamina.
    /// </summary>
    public void UpdateBottomInfo(Event currentEvent)
    {
        if (UniversalClass.playerData.clearedSpecialEventList.Contains(currentEvent._eventId))
        {
            // 已完成，回看
            detailPanelControl.retryButton.onClick.RemoveAllListeners();
            detailPanelControl.retryButton.gameObject.SetActive(false);
            detailPanelControl.reviewButton.gameObject.SetActive(true);
            detailPanelControl.reviewButton.onClick.RemoveAllListeners();
            detailPanelControl.reviewButton.onClick.AddListener(() =>
            {
                taskManager.UpdateTaskStatus("14,1");
                // 直接触发这个事件
                Queue<Event> singleEvent = new Queue<Event>();
                singleEvent.Enqueue(currentEvent);
                gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
            });
        }
        else
        {
            // 进行中重试
            detailPanelControl.reviewButton.onClick.RemoveAllListeners();
            detailPanelControl.reviewButton.gameObject.SetActive(false);
            detailPanelControl.retryButton.gameObject.SetActive(true);
            detailPanelControl.retryButton.onClick.RemoveAllListeners();
            detailPanelControl.retryButton.onClick.AddListener(() =>
            {
                taskManager.UpdateTaskStatus("15,1");
                // 直接触发这个事件
                Queue<Event> singleEvent = new Queue<Event>();
                singleEvent.Enqueue(currentEvent);
                gameEventManager.EventTrigger(singleEvent, UniversalClass.playerData);
            });
        }
    }

    /// <summary>
    /// Highlights tab 0 and whitens the rest; it does not load any list data.
    /// </summary>
    public void InitTopButtons()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            var currentButton = tabButtons[i];
            if (i == 0)
            {
                Color color;
                color = new Color();
                string htmlString = ColorPicker.colorButtonHighlightText;
                ColorUtility.TryParseHtmlString(htmlString, out color);
                currentButton.GetComponentInChildren<Text>().color = color;
            }
            else
            {
                currentButton.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
            }
        }
    }
}
