/*
 * Builds the task screen and moves tasks through the progress codes kept in the player's saved
 * tasks. A task stays at 0 until its group opens, then goes to 1, or to 3 if already met. It goes
 * to 2 once viewed or reported, to 3 when its target is met and to 4 after the reward is claimed.
 * UpdateTaskList rebuilds the group buttons and the entry list for one of five groups.
 * UpdateTaskStatus raises progress from reported values, UnlockNewTasks opens a group once the one
 * before it is finished, and UpdateIndicator counts tasks at 3 for the badge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class TaskManager : MonoBehaviour
{
    public GameObject taskGroupParent;
    public GameObject taskParent;
    public GameObject taskGroupPrefab;
    public GameObject taskPrefab;

    public Text groupTitleText;
    public TaskDetailControl detailControl;
    public TaskRewardControl taskRewardControl;
    public GameObject taskRewardPanel;
    public GameEventManager gameEventManager;
    public GameObject floatingTextPrefab;

    public GameObject newUnlockedTasksDot;
    public Text readyToRewardText;

    /// <summary>
    /// Last group shown, which UpdateLocalHightlightList rebuilds.
    /// </summary>
    int localHighlightGroup = 1;

    // Start is called before the first frame update
    void Start()
    {
        UpdateIndicator();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateTaskList(int highlightGroup) {
        localHighlightGroup = highlightGroup;

        foreach (Transform child in taskGroupParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in taskParent.transform) {
            Destroy(child.gameObject);
        }

        // The check comes after clearing, so an invalid group leaves both lists empty.
        if (highlightGroup < 1 || highlightGroup > 5) return;

        int[] totalTask = new int[5];
        int[] completedTask = new int[5];
        // Buttons are made for group 1 up to the highest group holding a task with progress other
        // than 0. For example, two buttons are made while group 3 is still all at 0.
        int maxGroup = 1;
        List<Task>[] groupTasks = new List<Task>[5];
        Dictionary<int, TaskForSave> taskForSavesMap = new Dictionary<int, TaskForSave>();
        for (int i=0; i<5; i++) {
            groupTasks[i] = new List<Task>();
        }
        List<Task> displayList = new List<Task>();

        for (int i = 0; i < UniversalClass.playerData.savedTasks.Count; i++) {
            Task task = DatabaseTask.LoadTaskFromId(UniversalClass.playerData.savedTasks[i].id);
            task.progress = UniversalClass.playerData.savedTasks[i].progress;
            if (task.progress != 0) maxGroup = maxGroup < task.group ? task.group : maxGroup;
            // Task groups must be 1 to 5, as they index these five-slot arrays directly.
            groupTasks[task.group - 1].Add(task);
            taskForSavesMap[task.id] = UniversalClass.playerData.savedTasks[i];
            totalTask[task.group - 1]++;
            if (task.progress > 2) completedTask[task.group - 1]++;
        }
        if (highlightGroup == 1) {
            for (int i = 0; i < groupTasks[0].Count; i++) {
                ViewTask(taskForSavesMap[groupTasks[0][i].id]);
            }
        }
        for (int i=0; i<5; i++) {
            // Each finished group tries to open the next one. A group without tasks counts as
            // finished because 0 equals 0. UnlockNewTasks rechecks this from saved data and
            // ignores groups above 5.
            if (totalTask[i] == completedTask[i]) UnlockNewTasks(i+2);
        }
        for (int i=0; i<maxGroup; i++) {
            GameObject newButton = Instantiate(taskGroupPrefab);
            TaskGroup taskGroup = DatabaseTask.LoadTaskGroupFromId(i + 1);
            Text[] allTexts = newButton.GetComponentsInChildren<Text>();
            Button groupButton = newButton.GetComponent<Button>();
            // Copies the loop variable so each handler keeps its own group index.
            int index = i;
            groupButton.onClick.RemoveAllListeners();
            // The click rebuilds the list, which destroys this button. It then marks the clicked
            // group's tasks as viewed through this build's map, whose values are the saved entries
            // themselves.
            groupButton.onClick.AddListener(() => {
                UpdateTaskList(index + 1);
                // Group 1 (index 0) marks its tasks as seen in UpdateTaskList itself.
                if (index != 0) {
                    for (int j = 0; j < groupTasks[index].Count; j++) {
                        ViewTask(taskForSavesMap[groupTasks[index][j].id]);
                    }
                }
            });
            if (highlightGroup == (i+1)) groupTitleText.text = taskGroup.name;
            allTexts[0].text = taskGroup.name + "\n" + completedTask[i] + "/" + totalTask[i];
            newButton.transform.SetParent(taskGroupParent.transform, false);
        }

        List<Task> wantedList = groupTasks[highlightGroup - 1];
        // Claimable tasks (progress 3) come first, then the rest by progress and id, so progresses
        // 4, 1, 3, 2 become 3, 1, 2, 4.
        wantedList = wantedList.OrderBy(a => a.progress != 3).ThenBy(x => x.progress).ThenBy(y => y.id).ToList();
        for (int i = 0; i < wantedList.Count; i++) {
            Task task = wantedList[i];
            GameObject newButton = Instantiate(taskPrefab);
            TaskEntryConrol controller = newButton.GetComponent<TaskEntryConrol>();
            controller.detailButton.onClick.RemoveAllListeners();
            controller.detailButton.onClick.AddListener(() => {
                UpdateDetailPanel(task, taskForSavesMap[task.id]);
            });
            // A non-empty list opens with its top entry selected and shown in the detail panel.
            if (i == 0) {
                controller.detailButton.Select();
                UpdateDetailPanel(task, taskForSavesMap[task.id]);
            }
            string entryText = task.name + "\n";
            // Below 3 the entry shows the recorded value against the target; 3 and 4 both show
            // target/target and differ only in the label.
            if (task.progress < 3) {
                entryText += taskForSavesMap[task.id].currentValue + "/" + task.targetValue + "\n";
                entryText += ColorPicker.getRichTextWithColor("进行中", ColorPicker.colorDamageRed);
            }
            else if (task.progress == 3) {
                entryText += ColorPicker.getRichTextWithColor(task.targetValue + "/" + task.targetValue, ColorPicker.colorGreenHp) + "\n";
                entryText += ColorPicker.getRichTextWithColor("领取奖励", ColorPicker.colorQiYellow);
            }
            else {
                entryText += ColorPicker.getRichTextWithColor(task.targetValue + "/" + task.targetValue, ColorPicker.colorGreenHp) + "\n";
                entryText += ColorPicker.getRichTextWithColor("已完成", ColorPicker.colorGreenHp);
            }
            controller.description.text = entryText;
            newButton.transform.SetParent(taskParent.transform, false);
        }
        if (highlightGroup == 1) UpdateIndicator();
    }

    /// <summary>
    /// Only progress 3 enables redeem. Its handler opens the reward panel and starts the roll for
    /// this task's saved entry, and the roll marks that entry as claimed.
    /// </summary>
    public void UpdateDetailPanel(Task task, TaskForSave taskForSave) {
        detailControl.detailText.text = task.description;
        LootBox lootBox = DatabaseTask.LoadLootBoxFromId(task.rewards);
        // Tier names are read at tier - 1 and colours at tier, so tier 1 uses name slot 0 and
        // colour slot 1.
        detailControl.rewardText.text = ColorPicker.getRichTextWithColor(lootBox.name + "(" + DatabaseItem.lootBoxTierName[lootBox.tier - 1] + ")", ColorPicker.tierTextColor[lootBox.tier]);
        detailControl.buttonText.text = "领取奖励";
        if (task.progress == 4) {
            detailControl.buttonText.text = "已领取";
        }

        if (task.progress != 3) {
            detailControl.redeemButton.interactable = false;
            detailControl.buttonText.color = new Color32(150, 150, 150, 255);
        }
        else {
            detailControl.redeemButton.onClick.RemoveAllListeners();
            detailControl.redeemButton.onClick.AddListener(() => {
                taskRewardPanel.SetActive(true);
                taskRewardControl.StartLoot(lootBox, taskForSave);
            });
            detailControl.redeemButton.interactable = true;
            detailControl.buttonText.color = new Color32(255, 216, 114, 255);
        }
    }

    /// <summary>
    /// Only an unseen task (progress 1) changes, and it moves to 2.
    /// </summary>
    public void ViewTask(TaskForSave taskForSave) {
        if (taskForSave.progress == 1) {
            taskForSave.progress = 2;
        }
    }

    public void ClaimTaslReward(int taskId) {
    }

    /// <summary>
    /// Expects "id,value", so "12,7" raises task 12's recorded value to 7 if it was lower. Input
    /// without a comma, or with a part that is not a number, throws. An id not in the saved tasks
    /// is ignored.
    /// </summary>
    public void UpdateTaskStatus(string taskValue) {
        string[] taskValueSplit = taskValue.Split(',');
        string taskIdString = taskValueSplit[0];
        string taskValueString = taskValueSplit[1];

        int taskId = int.Parse(taskIdString);
        int realValue = int.Parse(taskValueString);

        TaskForSave taskForSave = UniversalClass.playerData.savedTasks.Find(saved => saved.id == taskId);
        if (taskForSave != null) {
            Task task = DatabaseTask.LoadTaskFromId(taskId);
            // The recorded value only rises. A task still at 0 keeps the value, so it can become
            // claimable as soon as its group opens. Tasks at 3 and 4 ignore reports.
            switch (taskForSave.progress) {
                case 0:
                    if (taskForSave.currentValue < realValue) taskForSave.currentValue = realValue;
                    break;
                // A report on a new task also counts as viewing it: it goes to 3 if the target is
                // met and to 2 otherwise.
                case 1:
                    if (taskForSave.currentValue < realValue) taskForSave.currentValue = realValue;
                    if (taskForSave.currentValue >= task.targetValue) {
                        taskForSave.progress = 3;
                        // Finishing this task may finish its group, so the next group is tried and
                        // the badge recounted.
                        UnlockNewTasks(task.group + 1);
                        UpdateIndicator();
                    }
                    else {
                        taskForSave.progress = 2;
                    }
                    break;
                case 2:
                    if (taskForSave.currentValue < realValue) taskForSave.currentValue = realValue;
                    if (taskForSave.currentValue >= task.targetValue) {
                        taskForSave.progress = 3;
                        UnlockNewTasks(task.group + 1);
                        UpdateIndicator();
                    }
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Opens group newGroup only if every saved task of newGroup - 1 is at 3 or more and every task
    /// of newGroup is still 0. Any non-zero task in newGroup means the group is already open, and
    /// nothing changes.
    /// </summary>
    public void UnlockNewTasks(int newGroup) {
        if (newGroup > 5) return;
        bool badCondition = false;
        bool unlock = true;
        List<TaskForSave> locked = new List<TaskForSave>();

        for (int i=0; i< UniversalClass.playerData.savedTasks.Count; i++) {
            TaskForSave taskForSave = UniversalClass.playerData.savedTasks[i];
            Task task = DatabaseTask.LoadTaskFromId(taskForSave.id);
            if (task.group == (newGroup - 1)) {
                if (taskForSave.progress < 3) {
                    unlock = false;
                    break;
                }
            }
            else if (task.group == newGroup) {
                if (taskForSave.progress != 0) {
                    badCondition = true;
                    break;
                }
                locked.Add(taskForSave);
            }
        }
        if (unlock && !badCondition) {
            // For example, recorded 5 against target 3 gives 3, and recorded 1 against target 10
            // gives 1.
            foreach (TaskForSave localTask in locked) {
                // A task whose recorded value already meets the target becomes claimable at once.
                localTask.progress = localTask.currentValue >= DatabaseTask.LoadTaskFromId(localTask.id).targetValue ? 3 : 1;
            }
        }
    }

    /// <summary>
    /// Delays of 0.5 seconds or less are skipped, so the reward roll's 0.1 shows the text at once.
    /// </summary>
    public void DisplayFloatingText(string message, float delaySeconds) {
        StartCoroutine(AddPurcahseFloatingText(message, delaySeconds));
    }

    public IEnumerator AddPurcahseFloatingText(string message, float delaySeconds) {
        if (delaySeconds > 0.5f) yield return new WaitForSeconds(delaySeconds);
        GameObject floatingTextObject = Instantiate(floatingTextPrefab);
        Text floatingText = floatingTextObject.GetComponentInChildren<Text>();
        Image floatingImage = floatingTextObject.GetComponent<Image>();
        floatingText.text = message;
        floatingTextObject.transform.SetParent(gameEventManager.transform);
        floatingTextObject.transform.localPosition = new Vector3(0, 200, -10);
        floatingTextObject.transform.localScale = Vector3.one;
        // The text starts 200 units up and climbs one unit per step. Over 200 steps, 0.005 per
        // step fades full opacity to about zero as the climb ends. The text fades only while the
        // background alpha is above zero. Each wait lasts at least one frame, so the run takes
        // about 200 frames or more.
        for (int i = 0; i < 200; i ++) {
            floatingTextObject.transform.localPosition = new Vector3(0, i + 200, -10);
            if (floatingText.color.a > 0) {
                if (floatingImage.color.a > 0) {
                    floatingText.color = new Color(floatingText.color.r, floatingText.color.g, floatingText.color.b, floatingText.color.a - 0.005f);
                    floatingImage.color = new Color(floatingImage.color.r, floatingImage.color.g, floatingImage.color.b, floatingImage.color.a - 0.005f);
                }
            }
            yield return new WaitForSeconds(0.004f);
        }
        floatingTextObject.transform.SetParent(null);
        Destroy(floatingTextObject);
    }

    public void UpdateIndicator() {
        // Returns at once where no badge object is assigned.
        if (newUnlockedTasksDot == null) return;
        bool haveNew = false;
        int readyCount = 0;
        for (int i=0; i < UniversalClass.playerData.savedTasks.Count; i++) {
            if (UniversalClass.playerData.savedTasks[i].progress == 1) {
                haveNew = true;
            }
            else if (UniversalClass.playerData.savedTasks[i].progress == 3) {
                readyCount++;
            }
        }
        // The badge shows the count of tasks at progress 3 and hides when there are none.
        if (readyCount > 0) {
            newUnlockedTasksDot.SetActive(true);
            readyToRewardText.text = readyCount.ToString();
        }
        else {
            newUnlockedTasksDot.SetActive(false);
            readyToRewardText.text = string.Empty;
        }
    }

    /// <summary>
    /// The reward panel's cancel button calls this so the claimed task shows its new state.
    /// </summary>
    public void UpdateLocalHightlightList() {
        UpdateTaskList(localHighlightGroup);
    }
}
