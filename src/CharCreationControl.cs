/*
 * Drives a two-step character creation screen. The first view picks a name, gender and head
 * portrait; the second shows randomly rolled status values, martial-skill values and a random
 * special title. InitCharCreationPanel must run first, because it rolls the values, builds the
 * portraits and wires every button. Next checks the name locally, then asks LoginNetwork to check
 * it, and opens the status view only on code 200. Done builds a PlayerData from the stored rolls,
 * records its extremes, applies the title bonus and sends it through CreateChar. On success it
 * stores the data in UniversalClass.playerData and loads MainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharCreationControl : MonoBehaviour
{
    public SceneFader sceneFader;
    public Image charCreationBkg;
    public GameObject charCreationView;
    public GameObject statusView;
    /// <summary>
    /// 1-based index into headMasks and headPortriats; it returns to 1 whenever InitHeadImages
    /// rebuilds the portraits.
    /// </summary>
    private int selectedHeadindex = 1;
    /// <summary>
    /// Done sends this value, which is replaced only after the server accepts a name.
    /// </summary>
    private string inputName = "响当当";
    private bool isFemale = true;

    public Button charCreationViewNextButton;
    public Button femalButton;
    public Button maleButton;

    public InputField nameInputField;
    public Image charCreationViewFemaleHighlight;
    public Image charCreationViewMaleHighlight;
    public Text wrongInputText;

    public Button statusViewPreviousButton;
    public Button statusViewDoneButton;
    public Button statusViewRandomButton;
    public Image statusViewFemaleImage;
    public Image statusViewMaleImage;
    public Text statusViewNameText;

    public PreloadManager preloadManager;
    public PreloadSceneSetup preloadSceneSetup;

    public RadarChartControl statusRadar;
    public RadarChartControl wugongRadar;
    public Text[] statusValueTexts;
    public Text[] wugongValueTexts;
    /// <summary>
    /// Written by RandomStatusValues in the order bili, qili, gengu, wuxing, shenfa, which is how
    /// Done reads it.
    /// </summary>
    private int[] statusValues;
    private int[] wugongValues;

    public Image[] headMasks;
    public Image[] headPortriats;

    public LoginNetwork loginNetwork;
    public Text loadingText;
    public GameObject loadingPanel;
    public AudioSource audioSource;

    /// <summary>
    /// The int overload of Random.Range excludes the upper bound, so ids 134 through 145 are drawn,
    /// matching the cases in GivePlayerTitleStatus.
    /// </summary>
    private int[] titleRange = {134, 146}; // 人命关天 - 身法如风

    private Title specialTitle;
    public Text specialTitleName;
    public Text specialTitleDetail;
    public Text specialTitleFun;
    public GameObject popupObj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void InitCharCreationPanel()
    {
        statusView.SetActive(false);
        charCreationView.SetActive(true);
        popupObj.SetActive(false);
        charCreationViewFemaleHighlight.gameObject.SetActive(isFemale);
        charCreationViewMaleHighlight.gameObject.SetActive(!isFemale);
        RandomStatusValues();
        RandomWugongValues();
        InitHeadImages();
        // Any edit hides the last validation message.
        nameInputField.onValueChanged.AddListener(delegate (string changedValue)
        {
            wrongInputText.gameObject.SetActive(false);
        });
        charCreationViewNextButton.onClick.RemoveAllListeners();
        charCreationViewNextButton.onClick.AddListener(delegate
        {
            // Whitespace-only names count as empty, but the length limit counts the untrimmed
            // text, so leading spaces count toward the 8.
            if(nameInputField.text == null || nameInputField.text.Trim() == string.Empty)
            {
                // input name empty
                wrongInputText.text = "名字不能为空";
                wrongInputText.gameObject.SetActive(true);
            }
            else if(nameInputField.text.Length > 8)
            {
                // input name too long
                wrongInputText.text = "名字不能超过8个字";
                wrongInputText.gameObject.SetActive(true);
            }
            else
            {
                // input name constraint satisfied
                // request to check name
                StartNameCheckService();
            }
        });
        femalButton.onClick.RemoveAllListeners();
        femalButton.onClick.AddListener(delegate
        {
            // select female
            isFemale = true;
            charCreationViewFemaleHighlight.gameObject.SetActive(isFemale);
            charCreationViewMaleHighlight.gameObject.SetActive(!isFemale);
            // Rebuilding resets the selection to the first portrait and loads the portraits for
            // the new gender.
            InitHeadImages();
        });
        maleButton.onClick.RemoveAllListeners();
        maleButton.onClick.AddListener(delegate
        {
            // select male
            isFemale = false;
            charCreationViewFemaleHighlight.gameObject.SetActive(isFemale);
            charCreationViewMaleHighlight.gameObject.SetActive(!isFemale);
            InitHeadImages();
        });
        statusViewPreviousButton.onClick.RemoveAllListeners();
        statusViewPreviousButton.onClick.AddListener(delegate
        {
            // back to char creation view
            statusView.SetActive(false);
            charCreationView.SetActive(true);
        });
        statusViewDoneButton.onClick.RemoveAllListeners();
        statusViewDoneButton.onClick.AddListener(delegate
        {
            // Relies on statusValues, wugongValues and specialTitle having been set by the rolls
            // in InitCharCreationPanel.
            PlayerData playerData = new PlayerData();
            playerData.init();
            playerData.name = inputName;
            playerData.genderF = isFemale;
            playerData.imageIndex = selectedHeadindex;
            playerData.bili = statusValues[0];
            playerData.qili = statusValues[1];
            playerData.gengu = statusValues[2];
            playerData.wuxing = statusValues[3];
            playerData.shenfa = statusValues[4];
            playerData.quanzhang = wugongValues[0];
            playerData.zhitui = wugongValues[1];
            playerData.daofa = wugongValues[2];
            playerData.jianfa = wugongValues[3];
            playerData.qimen = wugongValues[4];
            playerData.anqi = wugongValues[5];
            playerData.AddTitle(specialTitle.id);

            // Runs before the title bonus, so the recorded extremes reflect the raw rolls without
            // the +4 or +8.
            FillBornExtremStatus(playerData);
            GivePlayerTitleStatus(playerData, specialTitle.id);

            // switch to main scene, generate user info
            StartCreateCharService(playerData);

        });
        statusViewRandomButton.onClick.RemoveAllListeners();
        statusViewRandomButton.onClick.AddListener(delegate
        {
            AudioClip audioClip = LoaderSound.LoadDiceSound();
            audioSource.PlayOneShot(audioClip);
            // Re-rolling status values also re-rolls the title, because RandomStatusValues calls
            // RandomTitle.
            RandomStatusValues();
            RandomWugongValues();
        });


    }

    /// <summary>
    /// Splits a random budget over five values. The budget is (gamePlus-1)*50 plus 70 to 89, and
    /// each value is capped at (gamePlus-1)*20+30. Each slot rolls from 0 up to the smaller of the
    /// cap and the remaining budget, then subtracts its roll. Example at gamePlus 1 (cap 30, budget
    /// 80): rolls of 25 and 30 leave 25, then 10 leaves 15, a roll of 15 leaves 0, and the last
    /// slot is 0. The sum never exceeds the budget, and part of the budget can remain unspent.
    /// </summary>
    public void RandomStatusValues(int gamePlus=1)
    {
        // 根据gamePlus次数来增强
        RandomTitle();
        int maxValueAllowed = (gamePlus - 1) * 20 + 30;
        int[] _statusValues = new int[5];
        int total = (gamePlus - 1) * 50 + UnityEngine.Random.Range(70, 90);
        for (int i = 0; i < 5; i++)
        {
            if(total <= 0) {
                _statusValues[i] = 0;
            }
            else if (total < maxValueAllowed)
            {
                _statusValues[i] = UnityEngine.Random.Range(0, total + 1);
            }
            else
            {
                _statusValues[i] = UnityEngine.Random.Range(0, maxValueAllowed + 1);
            }
            statusValueTexts[i].text = _statusValues[i].ToString();
            total -= _statusValues[i];
        }
        statusValues = _statusValues;
        float[] radarLevelInputs = new float[_statusValues.Length];
        for(int i = 0; i < _statusValues.Length; i++)
        {
            // The radar is scaled by the cap, so a 15 under a cap of 30 plots at 0.5 and every
            // value stays within 0 to 1.
            radarLevelInputs[i] = (float)_statusValues[i] / maxValueAllowed;
        }
        statusRadar.UpdateRadar(radarLevelInputs);
    }

    /// <summary>
    /// Same budget scheme as RandomStatusValues, but over six skills with a base budget of 80 to
    /// 99.
    /// </summary>
    public void RandomWugongValues(int gamePlus = 1)
    {
        int maxValueAllowed = (gamePlus - 1) * 20 + 30;
        int[] _wugongValues = new int[6];
        int total = (gamePlus - 1) * 50 + UnityEngine.Random.Range(80, 100);
        for (int i = 0; i < 6; i++)
        {
            if(total <= 0)
            {
                _wugongValues[i] = 0;
            }else if (total < maxValueAllowed)
            {
                _wugongValues[i] = UnityEngine.Random.Range(0, total + 1);
            }
            else
            {
                _wugongValues[i] = UnityEngine.Random.Range(0, maxValueAllowed + 1);
            }
            wugongValueTexts[i].text = _wugongValues[i].ToString();
            total -= _wugongValues[i];
        }
        wugongValues = _wugongValues;
        float[] radarLevelInputs = new float[_wugongValues.Length];
        for (int i = 0; i < _wugongValues.Length; i++)
        {
            radarLevelInputs[i] = (float)_wugongValues[i] / maxValueAllowed;
        }
        wugongRadar.UpdateRadar(radarLevelInputs);
    }

    public void RandomTitle()
    {
        int title = UnityEngine.Random.Range(titleRange[0], titleRange[1]);
        specialTitle = DatabaseTitle.LoadTitleJson(title);
        specialTitleName.text = specialTitle.name;
        string displayName = specialTitle.effectDisplay;
        // Puts a line break before each full-width opening parenthesis, so the bracketed part
        // starts a new line.
        displayName = displayName.Replace("（", "\n（");
        specialTitleDetail.text = displayName;
        specialTitleFun.text = "“" + specialTitle.gainText + "”";
    }

    /// <summary>
    /// Gives the first slot the gender highlight colour and every other slot the background colour.
    /// It loads image index 5+i for female and 1+i for male, so female slot i=1 loads image 6. It
    /// also rebinds each slot's button to move the highlight.
    /// </summary>
    public void InitHeadImages()
    {
        selectedHeadindex = 1;
        for(int i =0; i < headMasks.Length; i++)
        {
            string colorHexStr = ColorPicker.colorHeadSelectBkg;
            int loadImageIndex = 0;
            // A for-loop variable is shared across iterations, so the click handler captures this
            // per-iteration copy; capturing i would give every handler the final loop value.
            var slotIndex = i;
            if (i == selectedHeadindex - 1)
            {
                // highlight with color
                Color heighlightColor = new Color();
                if (isFemale)
                {
                    colorHexStr = ColorPicker.colorHeadSelectPickF;
                }
                else
                {
                    colorHexStr = ColorPicker.colorHeadSelectPickM;
                }
                ColorUtility.TryParseHtmlString(colorHexStr, out heighlightColor);
                headMasks[i].color = heighlightColor;
            }
            else
            {
                // not highlight with color: white
                Color whiteColor = new Color();
                string whiteColorString = ColorPicker.colorHeadSelectBkg;
                ColorUtility.TryParseHtmlString(whiteColorString, out whiteColor);
                headMasks[i].color = whiteColor;
            }
            if (isFemale)
            {
                loadImageIndex = 5;
            }
            else
            {
                loadImageIndex = 1;
            }
            LoaderImage.LoadUserHeadImage(headPortriats[i], loadImageIndex + i);
            // reset click callback
            Button resetButton = headMasks[i].transform.parent.GetComponent<Button>();
            resetButton.onClick.RemoveAllListeners();
            resetButton.onClick.AddListener(delegate
            {
                // remove green
                if(selectedHeadindex != slotIndex + 1)
                {
                    // remove old mask
                    Color whiteColor = new Color();
                    string color = ColorPicker.colorHeadSelectBkg;
                    ColorUtility.TryParseHtmlString(color, out whiteColor);
                    headMasks[selectedHeadindex - 1].color = whiteColor;

                    // select new mask
                    Color heighlightColor = new Color();
                    if (isFemale)
                    {
                        colorHexStr = ColorPicker.colorHeadSelectPickF;
                    }
                    else
                    {
                        colorHexStr = ColorPicker.colorHeadSelectPickM;
                    }

                    ColorUtility.TryParseHtmlString(colorHexStr, out heighlightColor);
                    headMasks[slotIndex].color = heighlightColor;
                }
                selectedHeadindex = slotIndex + 1;
            });

        }
    }

    public void StartNameCheckService()
    {
        // The field stays locked while the check runs, so the text read on success is the name
        // that was checked; every result path unlocks it.
        nameInputField.interactable = false;
        loadingText.text = "名称检测...";
        loadingPanel.SetActive(true);
        StartCoroutine(loginNetwork.CheckName(nameInputField.text, delegate (int statusCode)
        {
            // check success
            if(statusCode == 200)
            {
                // The success actions run only after the message has shown for one second.
                StartCoroutine(DelayCloseLoadingPanel("<color=#89FD90>名称可用!</color>", 1f, delegate
                {
                    inputName = nameInputField.text;
                    statusViewNameText.text = inputName;
                    charCreationView.SetActive(false);
                    statusView.SetActive(true);
                    statusViewFemaleImage.gameObject.SetActive(isFemale);
                    statusViewMaleImage.gameObject.SetActive(!isFemale);
                    nameInputField.interactable = true;
                }));
            }else if(statusCode == 1001)
            {
                StartCoroutine(DelayCloseLoadingPanel("<color=#ff0000>该名称已被使用!</color>", 1f, delegate
                {
                }));
                // On rejection the error text and the unlocking happen at once, while the loading
                // panel closes one second later.
                wrongInputText.text = "该名称已被使用";
                wrongInputText.gameObject.SetActive(true);
                nameInputField.interactable = true;
            }
            else
            {
                StartCoroutine(DelayCloseLoadingPanel("<color=#ff0000>该名称不可用!</color>", 1f, delegate
                {
                }));
                wrongInputText.text = "该名称不可用";
                wrongInputText.gameObject.SetActive(true);
                nameInputField.interactable = true;
            }
        }));
    }

    public IEnumerator DelayCloseLoadingPanel(string changedText, float delay, Action callback)
    {
        if (changedText != null || !changedText.Equals(string.Empty))
        {
            loadingText.text = changedText;
        }
        // Shows the result message for the given delay, then hides the panel, restores the default
        // loading text and runs the callback.
        yield return new WaitForSeconds(delay);
        loadingPanel.SetActive(false);
        loadingText.text = "载入中...";
        callback();
    }

    public void StartCreateCharService(PlayerData playerData)
    {
        loadingText.text = "角色创建中...";
        loadingPanel.SetActive(true);
        StartCoroutine(loginNetwork.CreateChar(playerData, delegate (int statusCode)
        {
            // check network success
            Debug.Log("ERROR CODE: " + statusCode);
            if (statusCode == 200)
            {
                StartCoroutine(DelayCloseLoadingPanel("<color=#89FD90>创建完成!</color>", 1f, delegate
                {
                    // Stored globally before the scene change, so the next scene can read the new
                    // character.
                    UniversalClass.playerData = playerData;
                    statusView.SetActive(false);
                    charCreationBkg.color = new Color32(0, 0, 0, 0);

                    preloadSceneSetup.Init();
                    preloadManager.AnimationMoveOut();
                    sceneFader.LoadScene("MainScene");
                }));
            }
            else
            {
                // On failure the status view stays open with Done still wired, so creation can be
                // retried.
                StartCoroutine(DelayCloseLoadingPanel("<color=#ff0000>连接失败!</color>", 1f, delegate
                {
                }));
            }
        }));
    }

    public void FillBornExtremStatus(PlayerData playerData)
    {
        // set play born extrem status
        Dictionary<int, int> statusMap = new Dictionary<int, int>();
        statusMap.Add(1, playerData.bili);
        statusMap.Add(2, playerData.qili);
        statusMap.Add(3, playerData.gengu);
        statusMap.Add(4, playerData.wuxing);
        statusMap.Add(5, playerData.shenfa);
        // Each map key is a 1-based position (status 1 bili to 5 shenfa; skill 1 quanzhang to 6
        // anqi). Aggregate keeps the left entry only on a strict win, so among equal values the
        // entry enumerated later is chosen. Example: status values 20, 30, 5, 15, 10 give bottom
        // key 3 with 5 and top key 2 with 30.
        var bottomStatus = statusMap.Aggregate((l, r) => l.Value < r.Value ? l : r).Key;
        playerData.bornExtremStatus[0] = bottomStatus;
        playerData.bornExtremStatus[1] = statusMap[bottomStatus];
        var topStatus = statusMap.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
        playerData.bornExtremStatus[2] = topStatus;
        playerData.bornExtremStatus[3] = statusMap[topStatus];

        Dictionary<int, int> wugongMap = new Dictionary<int, int>();
        wugongMap.Add(1, playerData.quanzhang);
        wugongMap.Add(2, playerData.zhitui);
        wugongMap.Add(3, playerData.daofa);
        wugongMap.Add(4, playerData.jianfa);
        wugongMap.Add(5, playerData.qimen);
        wugongMap.Add(6, playerData.anqi);
        var topWugong = wugongMap.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
        playerData.bornExtremStatus[4] = topWugong;
        playerData.bornExtremStatus[5] = wugongMap[topWugong];
    }

    /// <summary>
    /// Titles 134 to 139 add 4 to one status and 4 to one skill; titles 140 to 145 add 8 to one
    /// skill; any other id changes nothing. The bonus can exceed the rolling cap, so a jianfa of 30
    /// with title 144 becomes 38.
    /// </summary>
    public void GivePlayerTitleStatus(PlayerData playerData, int titleId)
    {
        switch (titleId)
        {
            case 134: // 人命关天
                playerData.gengu += 4;
                playerData.anqi += 4;
                break;
            case 135: // 当世英雄
                playerData.qili += 4;
                playerData.daofa += 4;
                break;
            case 136: // 神医无忧
                playerData.wuxing += 4;
                playerData.zhitui += 4;
                break;
            case 137: // 铜皮特坚
                playerData.bili += 4;
                playerData.quanzhang += 4;
                break;
            case 138: // 鬼魅东风
                playerData.shenfa += 4;
                playerData.jianfa += 4;
                break;
            case 139: // 隔山知水
                playerData.qili += 4;
                playerData.qimen += 4;
                break;
            case 140: // 武中帝君
                playerData.quanzhang += 8;
                break;
            case 141: // 刀中皇子
                playerData.daofa += 8;
                break;
            case 142: // 腿中流氓
                playerData.zhitui += 8;
                break;
            case 143: // 异世羲皇
                playerData.qimen += 8;
                break;
            case 144: // 天山剑使
                playerData.jianfa += 8;
                break;
            case 145: // 暗器天成
                playerData.anqi += 8;
                break;
            default:
                break;
        }
    }


}
