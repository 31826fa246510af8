/*
 * Rebuilds the ending gallery as exactly 16 entries; entry i is unlocked when endingEventIds[i] is
 * in the player's clearedSpecialEventList. Unlocked entries show their name from
 * DataBase.endingNames and their image, while locked ones show a numbered placeholder title.
 * Clicking any entry fills and opens the shared detail panel, with the image tinted black for
 * locked endings and white for unlocked ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoaderEndings : MonoBehaviour
{
    public GameObject listContent;
    public GameObject endingObjPrefab;
    public GameObject detailPanel;
    private TaskManager taskManager;

    public Text detailTitle;
    public Text detailContent;
    public Image detailImage;

    /// <summary>
    /// Index i here lines up with DataBase.endingNames[i] and with image number i + 1; the loop
    /// below reads exactly these 16 slots.
    /// </summary>
    private int[] endingEventIds = { 115, 208, 314, 410, 510, 609, 710, 810, 910, 1010, 1110, 1210, 1310, 1410, 1508, 1606 };
    // Start is called before the first frame update
    void Start()
    {
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
    }

    public void UpdateEndings()
    {
        foreach (Transform t in listContent.transform)
        {
            Destroy(t.gameObject);
        }
        // Copying into a hash set makes each of the 16 membership checks constant time and ignores
        // duplicate ids.
        HashSet<int> clearedSet = new HashSet<int>();
        foreach (int ev in UniversalClass.playerData.clearedSpecialEventList)
        {
            clearedSet.Add(ev);
        }
        for (int i = 0; i < 16; i++)
        {
            GameObject endingObj = GameObject.Instantiate(endingObjPrefab);
            endingObj.name = "endingObj" + i;
            // The lambda must capture this per-iteration copy; capturing the for variable i itself
            // would give every button the value i has after the loop ends, 16.
            int edIndex = i;
            EndingObjControl control = endingObj.GetComponent<EndingObjControl>();
            bool cleared = clearedSet.Contains(endingEventIds[i]);
            if (cleared)
            {
                control.centerText.text = string.Empty;
                control.titleText.text = DataBase.endingNames[i];
                LoaderImage.LoadTipsImage(control.edImage, i + 1);
            }
            else
            {
                control.titleText.text = "未知结局" + (i + 1);
            }
            control.edButton.onClick.RemoveAllListeners();
            control.edButton.onClick.AddListener(() => {
                Debug.Log("click999999");
                if (cleared)
                {
                    detailTitle.text = DataBase.endingNames[edIndex];
                    // Text ids are edIndex / 2 + 1 with integer division, so entries 0 and 1 both
                    // load text 1, and entries 4 and 5 both load text 3.
                    detailContent.text = DatabaseLocation.LoadEngingStringFromId(edIndex / 2 + 1);
                    LoaderImage.LoadTipsImage(detailImage, edIndex + 1);
                    detailImage.color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    detailTitle.text = "未知结局";
                    detailContent.text = string.Empty;
                    detailImage.color = new Color32(0, 0, 0, 255);
                }
                detailPanel.SetActive(true);
            });
            endingObj.transform.SetParent(listContent.transform, false);
            endingObj.transform.localScale = Vector3.one;
        }
    }
}
