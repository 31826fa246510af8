/*
 * Draws a ten-stage progress route for one Wugong, one stage per ten levels, and shows a popup
 * describing any stage the player taps. SetWugong stores the Wugong and must be called before
 * Init, which reads its level, tier and limited flag. Init redraws every point and connecting
 * line, marks breakthrough stages with larger points and a glow once passed, and rebinds each
 * stage button to a popup filled from WugongUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WugongRouteControl : MonoBehaviour
{
    public Image[] pointImages;
    public Image[] lineImages;
    public Button[] buttons;

    public Text wugongNameText;
    public Text wugongLevelText;
    public GameObject shinningPointPrefab;
    public Button popupPanelButton;
    public GameObject popupScreenObj;
    public Text popupText;
    Wugong currentWugong;
    // Start is called before the first frame update
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void SetWugong(Wugong wugong) {
        currentWugong = wugong;
    }

    public void Init() {
        // Completed stages: level 37 gives 3, so stages 1 to 3 are passed and stage 4 is in
        // progress; level 100 passes all ten.
        int wugongChone = currentWugong.level / 10;
        // Breakthrough stage numbers for this tier, counted from 1; tier is 1-based here, so it
        // must be at least 1.
        List<int> breakTroughIndexArray = new List<int>(WugongUtils.wugongBreakthroughLimit[currentWugong.tier - 1]);
        // pointImages, lineImages and buttons each need at least ten entries.
        for (int i = 0; i < 10; i++) {
            // Removes glow objects from a previous Init; Unity carries out Destroy at the end of
            // the frame.
            foreach (Transform child in pointImages[i].transform) {
                Destroy(child.gameObject);
            }
            // Copy of i for the click closure: a for loop shares one variable, so capturing i
            // directly would give every button the final value of i.
            int stageIndex = i;
            Button clickButton = buttons[i];

            clickButton.onClick.RemoveAllListeners();
            clickButton.onClick.AddListener(() => {
                popupPanelButton.gameObject.SetActive(true);
                // The close handler is rebound on every tap so handlers never stack.
                popupPanelButton.onClick.RemoveAllListeners();
                popupPanelButton.onClick.AddListener(() => {
                    popupText.text = string.Empty;
                    popupPanelButton.gameObject.SetActive(false);
                });
                // The popup sits 120 units below the tapped button with x clamped to -80..80, e.g.
                // a button at x 150 puts it at 80.
                float x = clickButton.transform.localPosition.x;
                float y = clickButton.transform.localPosition.y - 120f;
                if (x < -80) {
                    x = -80;
                }
                if (x > 80) {
                    x = 80;
                }
                popupScreenObj.transform.localPosition = new Vector3(x, y, 0);
                bool isBreakthrough = breakTroughIndexArray.Contains(stageIndex + 1);
                string breakThoughText = isBreakthrough ? "突破"  :"练成";
                string limitedText = isBreakthrough ? 
                    ColorPicker.getRichTextWithColor("瓶颈\n", ColorPicker.colorEvent) : string.Empty;
                string levelupText = wugongChone> stageIndex ? 
                    ColorPicker.getRichTextWithColor("已" + breakThoughText, ColorPicker.colorQiYellow)
                    : ColorPicker.getRichTextWithColor("未" + breakThoughText, ColorPicker.colorGrey);
                // Breakthrough stages get a colored prefix; then come the stage number with its
                // passed or pending state, and the stat and equip bonus strings for that stage.
                popupText.text = limitedText + "第 " + (stageIndex + 1) + " 重 ( " + levelupText + " )\n";
                popupText.text += "运功增益: " + ColorPicker.getRichTextWithColor
                    (WugongUtils.getWugongStatusBonusStringInLevel(currentWugong, stageIndex + 1, true), 
                    ColorPicker.colorLightBlue) + " \n";
                popupText.text += "武功特技: " + ColorPicker.getRichTextWithColor
                    (WugongUtils.getWugongEquipBonusStringInLevel(currentWugong, stageIndex + 1),
                    ColorPicker.colorDamageRed) + " \n";
            });
            // Breakthrough stages use point sprite 3 at 80x80 and, once passed, a glow prefab
            // scaled 20x; other stages use sprite 2 when passed, 1 otherwise, at 50x50.
            if (breakTroughIndexArray.Contains(i + 1)) {
                //制作发光的点
                LoaderImage.LoadWugongRoutePoint(pointImages[i], 3);
                pointImages[i].rectTransform.sizeDelta = new Vector2(80, 80);
                if (wugongChone > i) {
                    GameObject glowObject = Instantiate(shinningPointPrefab);
                    glowObject.transform.SetParent(pointImages[i].transform);
                    glowObject.transform.localPosition = Vector3.zero;
                    glowObject.transform.localScale = new Vector3(20, 20, 1);
                }
            } else {
                if (wugongChone > i) {
                    LoaderImage.LoadWugongRoutePoint(pointImages[i], 2);
                } else {
                    LoaderImage.LoadWugongRoutePoint(pointImages[i], 1);
                }
                pointImages[i].rectTransform.sizeDelta = new Vector2(50, 50);
            }
            // Line i fills fully for passed stages, by (level % 10) / 10 for the current one, e.g.
            // 0.7 at level 37, or fully when limited; later lines stay empty. Passed points get a
            // colored tint, others plain white.
            if (wugongChone > i) {
                lineImages[i].fillAmount = 1;
                pointImages[i].color = new Color32(255, 216, 114, 255);
            } else if (wugongChone == i) {
                if (currentWugong.limited) {
                    lineImages[i].fillAmount = 1;
                } else {
                    lineImages[i].fillAmount = (currentWugong.level % 10) / 10f;
                }
                pointImages[i].color = new Color32(255, 255, 255, 255);
            } else {
                lineImages[i].fillAmount = 0;
                pointImages[i].color = new Color32(255, 255, 255, 255);
            }
        }
    }
}
