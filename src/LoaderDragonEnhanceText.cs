/*
 * Rebuilds a text list with one line per entry in the player's clearedKings list, and sets both
 * header texts to that list's count. Each line comes from GetDragonEnhanceString, which maps a
 * cleared id to an index shared by the DataBase arrays of names, texts and values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoaderDragonEnhanceText : MonoBehaviour
{
    public GameObject dragonEnhancePrefab;
    public Transform contentListTransform;
    public Text dragonBallCountText;
    public Text dragonEnhanceLevelText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateContentList()
    {
        foreach (Transform t in contentListTransform)
        {
            Destroy(t.gameObject);
        }
        List<int> dragonList = UniversalClass.playerData.clearedKings;
        dragonBallCountText.text = "获取龙魂数量: " + dragonList.Count;
        dragonEnhanceLevelText.text = "当前王陵难度: " + dragonList.Count;
        for (int i = 0; i < dragonList.Count; i++)
        {
            GameObject lineObject = GameObject.Instantiate(dragonEnhancePrefab);
            Text text = lineObject.GetComponent<Text>();
            text.text = GetDragonEnhanceString(dragonList[i]);
            lineObject.transform.SetParent(contentListTransform, false);
            lineObject.transform.localScale = Vector3.one;
        }
    }

    private string GetDragonEnhanceString(int clearedKingId)
    {
        // The index is the hundreds digit after dropping multiples of 2000, minus one: 2300 gives
        // 300 / 100 - 1 = 2, and 1405 gives 14 - 1 = 13.
        int groupId = (clearedKingId % 2000) / 100 - 1;
        // Values above 1 are truncated to whole numbers with no sign. Others are scaled by 100 and
        // get a percent sign, so 0.15 shows as 15% and 1.0 as 100%.
        int value = DataBase.dragonEnhanceValues[groupId] > 1f ? (int)DataBase.dragonEnhanceValues[groupId] : (int)(DataBase.dragonEnhanceValues[groupId] * 100f);
        string percentStr = DataBase.dragonEnhanceValues[groupId] > 1f ? string.Empty : "%";
        string resultStr = "<color=#ff0000>龙魂-" + DataBase.dragonNames[groupId] + ":</color>\n所有王陵敌人实力上升10%, " + DataBase.dragonEnhanceTexts[groupId] + " " + value + percentStr;
        return resultStr;
    }
}
