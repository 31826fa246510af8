using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleController : MonoBehaviour {
    //reference to dialogPanelControl for function "BattleEnd"
    public GameEventManager dialogPanelControl;

    //outlets
    public GameObject battleCanvas;
    public UIController uiController;
    public Button testButton;

    public BattleFightManManager playerManager;
    public BattleFightManManager enemyManager;

    //buff item
    public GameObject playerBuffHolder;
    public GameObject enemyBuffHolder;
    public GameObject buffPrefab;
    public GameObject debuffPrefab;
    public Dictionary<int, BuffItemControl> playerBuffs = new Dictionary<int, BuffItemControl>();
    public Dictionary<int, BuffItemControl> enemeyBuffs = new Dictionary<int, BuffItemControl>();

    //animators
    public Animator playerMoveInAnimator;
    public Animator enemyMoveInAnimator;
    public Animator battleResultAnimator;

    //result text
    public Text battleResultText;

    public Button closeBattleButton;
    public Button autoFightButton;
    public Text autoFightButtonText;

    public PathStopsHolder topPaths;
    public PathStopsHolder centerPaths;
    public PathStopsHolder bottomPaths;
    public PathStopsHolder outterPaths;

    public GameObject topFlyingParent;
    public GameObject centerFlyingParent;
    public GameObject bottomFlyingParent;
    public GameObject outterFlyingParent;

    public GameObject[] buttonHolders;
    public GameObject extraButtonHolder;
    public GameObject wugongButtonPrefab;

    public GameObject fxHolderGameObject;

    public Button quitBattleButton;
    public Button cheateWinButton;

    public AudioSource audioSource;

    public GameObject battleTutorialPanel;
    public Button tutorialEndButton;

    private BGMController bGMController;

    //visuals
    private bool fightEnd = true;

    //data
    private List<WugongFireButton> fireButtonList;
    private WugongFireButton friendWugongButton;

    //player
    private FightMan playerFightMan;
    private FightMan enemyFightMan;

    private NPC[] battleEnemies;
    private int currentEnemyIndex;
    private PlayerData mPlayerData;
    private Event currentEvent;
    private PlayerCaculatedStatus playerStatus;

    private bool autoFight;
    private bool isBattlePause;
    private bool isBattleWin;

    //enemy
    int[] enemyStatusPercentages = new int[5] { 100, 90, 80, 70, 60 };

    int[] playerStatusPercentages = new int[5] { 100, 105, 110, 115, 120 };

    // Start is called before the first frame update
    void Start() {
        GameObject bgmBox = GameObject.FindWithTag("music_ddol");
        bGMController = bgmBox.GetComponent<BGMController>();

        mPlayerData = UniversalClass.playerData;
    }

    public void StartTutorialFight() {
        //init enemy
        NPC testEnemy = DatabaseNPC.LoadNPCFromId(28, 50);
        testEnemy.hp = 1000;
        testEnemy.hpMax = 1000;
        testEnemy.mp = 3000;
        testEnemy.mpMax = 3000;
        NPC[] testEnemies = new NPC[] { testEnemy };

        //init Event
        currentEvent = new Event();
        currentEvent.type = 0;

        //init player
        PlayerData player = new PlayerData();
        player.init();
        player.imageIndex = UniversalClass.playerData.imageIndex;
        player.name = UniversalClass.playerData.name;

        player.hp = 8000;
        player.mp = 8000;
        player.mpGen = 50;

        player.bili = 150;
        player.qili = 150;
        player.gengu = 150;
        player.shenfa = 150;
        player.quanzhang = 150;
        player.zhitui = 150;
        player.daofa = 150;
        player.jianfa = 150;
        player.qimen = 150;
        player.anqi = 150;
        player.shenfa = 150;

        Wugong khqhl = DatabaseWugong.LoadWugongFromIdLevel(10, 65);
        Wugong qzkbd = DatabaseWugong.LoadWugongFromIdLevel(36, 70);
        Wugong ldds = DatabaseWugong.LoadWugongFromIdLevel(50, 75);
        Wugong scjj = DatabaseWugong.LoadWugongFromIdLevel(60, 80);

        player.equippedWugongList.Add(khqhl);
        player.equippedWugongList.Add(qzkbd);
        player.equippedWugongList.Add(ldds);
        player.equippedWugongList.Add(scjj);

        player.wugongPadEquipped[0] = 10;
        player.wugongPadEquipped[1] = 36;
        player.wugongPadEquipped[3] = 50;
        player.wugongPadEquipped[6] = 60;

        autoFight = false;
        SetAutoFightText(autoFight);

        StartNewTutorialFight(player, testEnemies, null);
    }

    public void StartNewFight(PlayerData player, NPC enemy, Event localEvent) {
        battleEnemies = new NPC[] { enemy };
        currentEnemyIndex = 0;

        playerFightMan = new FightMan(player);
        enemyFightMan = new FightMan(enemy);
        currentEvent = localEvent;
        mPlayerData = player;

        playerManager.Init(playerFightMan);
        enemyManager.Init(enemyFightMan);

        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);

        isBattlePause = false;
        isBattleWin = false;

        autoFight = false;
        autoFightButton.gameObject.SetActive(true);
        SetAutoFightText(autoFight);

        InitBattle(player, false, playerFightMan);
    }

    public void StartNewFight(PlayerData player, NPC[] enemies, Event localEvent) {
        battleEnemies = enemies;
        currentEnemyIndex = 0;

        playerFightMan = new FightMan(player);
        enemyFightMan = new FightMan(battleEnemies[0]);

        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);

        currentEvent = localEvent;
        mPlayerData = player;

        //Add King Effect and Equipment Effect ---PlayerData
        if (localEvent != null && localEvent._eventId > 4 && localEvent._eventId < 69) {
            //init option buttons----Special case about kings' effects on player
            for (int i = 0; i < player.clearedKings.Count; i++) {
                switch (player.clearedKings[i]) {
                case 2107:
                    enemyFightMan.criticalRate += 0.1f;
                    break;

                case 2207:
                    enemyFightMan.dodgeRates[0] += 0.1f;
                    enemyFightMan.dodgeRates[1] += 0.1f;
                    enemyFightMan.dodgeRates[2] += 0.1f;
                    break;

                case 2307:
                    enemyFightMan.defRates[0] += 0.1f;
                    enemyFightMan.defRates[1] += 0.1f;
                    enemyFightMan.defRates[2] += 0.1f;
                    break;

                case 2407:
                    enemyFightMan.dmgBoost += 0.2f;
                    break;

                case 2507:
                    // mp is scaled as a float, while maxMp is truncated to an int.
                    enemyFightMan.mp = enemyFightMan.mp * 1.3f;
                    enemyFightMan.maxMp = (int)(enemyFightMan.maxMp * 1.3f);
                    break;

                case 2607:
                    enemyFightMan.mpGen += 40;
                    break;

                case 2707:
                    enemyFightMan.hp = (int)(enemyFightMan.hp * 1.3f);
                    enemyFightMan.maxHp = (int)(enemyFightMan.maxHp * 1.3f);
                    break;

                case 2807:
                    // Both cooldown lists are rebuilt from wugongList with a 0.15 reduction,
                    // replacing any earlier values.
                    enemyFightMan.wugongCDs = new List<float>();
                    enemyFightMan.currentCDs = new List<float>();
                    foreach (Wugong wugong in enemyFightMan.wugongList) {
                        enemyFightMan.wugongCDs.Add(WugongUtils.GetCurrentCD(wugong, enemyFightMan.shenfa, 0.15f));
                        enemyFightMan.currentCDs.Add(WugongUtils.GetCurrentCD(wugong, enemyFightMan.shenfa, 0.15f));
                    }
                    break;
                }
            }

            //special case about Equipment effects on player
            if (player.equippedSpecialItem != null && player.equippedSpecialItem.id < 219 && player.equippedSpecialItem.id > 210) {
                switch (player.equippedSpecialItem.id) {
                case 211:
                    playerFightMan.criticalRate += 0.05f;
                    break;

                case 212:
                    playerFightMan.dodgeRates[0] += 0.05f;
                    playerFightMan.dodgeRates[1] += 0.05f;
                    playerFightMan.dodgeRates[2] += 0.05f;
                    break;

                case 213:
                    playerFightMan.defRates[0] += 0.05f;
                    playerFightMan.defRates[1] += 0.05f;
                    playerFightMan.defRates[2] += 0.05f;
                    break;

                case 214:
                    playerFightMan.dmgBoost += 0.1f;

                    break;

                case 215:
                    playerFightMan.mp = playerFightMan.mp * 1.15f;
                    playerFightMan.maxMp = (int)(playerFightMan.maxMp * 1.15f);
                    break;

                case 216:
                    playerFightMan.mpGen += 20;
                    break;

                case 217:
                    playerFightMan.hp = (int)(playerFightMan.hp * 1.15f);
                    playerFightMan.maxHp = (int)(playerFightMan.maxHp * 1.15f);
                    break;

                case 218:
                    for (int i = 0; i < playerFightMan.wugongList.Count; i++) {
                        // Relies on wugongCDs and currentCDs being indexed in the same order as
                        // wugongList.
                        playerFightMan.wugongCDs[i] = playerFightMan.wugongCDs[i] * 0.92f;
                        playerFightMan.currentCDs[i] = playerFightMan.currentCDs[i] * 0.92f;
                    }
                    break;
                }
            }
        }

        playerManager.Init(playerFightMan);
        enemyManager.Init(enemyFightMan);

        autoFightButton.gameObject.SetActive(true);
        closeBattleButton.gameObject.SetActive(false);

        autoFight = false;
        SetAutoFightText(autoFight);
        isBattlePause = false;

        InitBattle(player, false, playerFightMan);
    }

    public void StartNewTutorialFight(PlayerData player, NPC[] enemies, Event localEvent) {
        battleTutorialPanel.SetActive(true);
        battleEnemies = enemies;
        currentEnemyIndex = 0;

        playerFightMan = new FightMan(player);
        enemyFightMan = new FightMan(battleEnemies[0]);

        tutorialEndButton.onClick.RemoveAllListeners();
        tutorialEndButton.onClick.AddListener(() => {
            InitButtonPad(player, false, playerFightMan);
            // The pad is built again here without the tutorial flag, so the buttons start at half
            // cooldown once the fight begins.
            StartCoroutine("EnemySkillLoop");
            battleTutorialPanel.SetActive(false);
        });

        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);

        currentEvent = localEvent;
        mPlayerData = player;

        playerManager.Init(playerFightMan);
        enemyManager.Init(enemyFightMan);

        autoFightButton.gameObject.SetActive(true);
        closeBattleButton.gameObject.SetActive(false);

        isBattlePause = false;

        InitBattle(player, true, playerFightMan);
    }

    public void StartPVPFight(PlayerData player, Event localEvent) {
        NPC[] pvpEnemies =  new NPC[1];
        pvpEnemies[0] = UtilsPlayer.GetPVPEnemyFromJson(localEvent.conditionFailedDisplayString, localEvent.fightNPCIdList[0]);
        pvpEnemies[0].friendable = true;
        battleEnemies = pvpEnemies;
        currentEnemyIndex = 0;

        playerFightMan = new FightMan(player);
        enemyFightMan = new FightMan(JsonUtility.FromJson<GameCharacterJson>(localEvent.conditionFailedDisplayString),
            localEvent.fightNPCIdList[0]);

        //adjust status according to National Defence Power
        if (localEvent.playerStatus != 0) {
            // The status value indexes the percentage tables, so it must be 0..4. 0 leaves the
            // stats unchanged.
            playerFightMan.StatusAdjust(playerStatusPercentages[localEvent.playerStatus]);
        }

        if (localEvent.enemyStatus != 0) {
            // Enemy tables lower stats, down to 60%. Player tables raise them, up to 120%.
            enemyFightMan.StatusAdjust(enemyStatusPercentages[localEvent.enemyStatus]);
        }

        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);

        currentEvent = localEvent;
        mPlayerData = player;

        playerManager.Init(playerFightMan);
        enemyManager.Init(enemyFightMan);

        closeBattleButton.gameObject.SetActive(false);
        autoFight = false;
        SetAutoFightText(autoFight);
        autoFightButton.gameObject.SetActive(false);
        isBattlePause = false;

        InitBattle(player, false, playerFightMan);
    }

    public IEnumerator NextEnemy() {
        // Both sides pause while the defeated enemy moves out and the next one moves in.
        isBattlePause = true;
        enemyManager.SetPause(true);
        playerManager.SetPause(true);
        enemyMoveInAnimator.SetBool("MoveIn", false);
        enemyMoveInAnimator.SetBool("MoveOut", true);
        yield return new WaitForSeconds(2f);

        // currentEnemyIndex was already advanced by FightManDefeated before this coroutine
        // started.
        enemyFightMan = new FightMan(battleEnemies[currentEnemyIndex]);
        enemyManager.Init(enemyFightMan);
        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);
        
        isBattlePause = false;
        enemyMoveInAnimator.SetBool("NewEnemy", true);
        enemyMoveInAnimator.SetBool("MoveIn", true);
        enemyMoveInAnimator.SetBool("MoveOut", false);
        StartCoroutine("EnemySkillLoop");

        if (autoFight) {
            StartCoroutine("PlayerSkillLoop");
        }
        // The player stays paused 2 s after the new enemy's loop starts, 4 s in all.
        yield return new WaitForSeconds(2f);
        playerManager.SetPause(false);
    }

    //this is closeBattleButton on click touch up inside function by UIController
    public void BattleEndButtonFunction() {
        // HideUI when battle ends
        uiController.closeButtonImage.color = new Color(137, 253, 249, 0);
        uiController.closeButtonImage.GetComponentInChildren<Text>().color = new Color(0, 0, 0, 0);

        playerManager.gameObject.transform.localPosition = new Vector3(-475.0f, -764.0f, 0.0f);
        enemyManager.gameObject.transform.localPosition = new Vector3(465.0f, 767.0f, 0.0f);

        uiController.resultText.color = new Color32(255, 32, 48, 0);
        uiController.resultTextBackground.fillAmount = 0;

        playerMoveInAnimator.gameObject.SetActive(false);
        enemyMoveInAnimator.gameObject.SetActive(false);

        fightEnd = true;

        playerFightMan = null;
        enemyFightMan = null;
        //Reset UI  ------------------------

        dialogPanelControl.TriggerAfterBattleEvent(currentEvent, mPlayerData, isBattleWin);

        bGMController.PlayMainMusic();

        battleCanvas.SetActive(false);
    }

    public void BattleEnd(bool win) {
        isBattlePause = true;
        // isBattleWin is read later by BattleEndButtonFunction when the result is handed back.
        isBattleWin = win;

        ClearBuffs(playerBuffs);
        ClearBuffs(enemeyBuffs);

        playerManager.SetPause(true);
        enemyManager.SetPause(true);

        if (!win) {
            battleResultText.text = "败";
        } else {
            battleResultText.text = "胜";
        }

        uiController.resultCanvasImage.gameObject.SetActive(true);

        //show quit pvp button
        closeBattleButton.gameObject.SetActive(true);

        battleResultAnimator.SetBool("End", true);

        // Only type 6 events report a player-versus-player result.
        if (currentEvent != null && currentEvent.type == 6) { //pvp outcome
            dialogPanelControl.pvpSceneSystem.UpdatePVPResult(win);
        }
    }

    public void InitBattle(PlayerData playerData, bool isTutorial, FightMan playerFighter) {
        bGMController.PlayBattleMusic(1f);

        //remove everything in container, has to remove immediately
        foreach (Transform child in topFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in centerFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in bottomFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in outterFlyingParent.transform) {
            Destroy(child.gameObject);
        }

        InitButtonPad(playerData, isTutorial, playerFighter);

        // set button actions
        quitBattleButton.onClick.RemoveAllListeners();
        quitBattleButton.onClick.AddListener(() => {
            // Setting hp to 0 makes FightManDefeated take the loss branch.
            playerFightMan.hp = 0;
            FightManDefeated();
        });

        cheateWinButton.onClick.RemoveAllListeners();
        cheateWinButton.onClick.AddListener(() => {
            enemyFightMan.hp = 0;
            // Moving to the last enemy makes FightManDefeated end the battle as a win instead of
            // bringing in the next enemy.
            currentEnemyIndex = battleEnemies.Length - 1;
            FightManDefeated();
        });

        autoFightButton.onClick.RemoveAllListeners();
        autoFightButton.onClick.AddListener(() => {
            if (autoFight) {
                autoFight = false;
                SetAutoFightText(autoFight);
                StopCoroutine("PlayerSkillLoop");
            } else {
                autoFight = true;
                SetAutoFightText(autoFight);
                StartCoroutine("PlayerSkillLoop");
            }
        });

        battleCanvas.SetActive(true);

        //hide result
        uiController.resultCanvasImage.gameObject.SetActive(false);

        playerMoveInAnimator.gameObject.SetActive(true);
        enemyMoveInAnimator.gameObject.SetActive(true);
        playerMoveInAnimator.SetBool("MoveIn", true);
        enemyMoveInAnimator.SetBool("MoveIn", true);

        // The tutorial starts the enemy loop only when its panel is closed.
        if (!isTutorial) {
            StartCoroutine("EnemySkillLoop");
        }
    }

    public void FightManDefeated() {
        // StopCoroutine by name only stops coroutines started by name. FireSequenceSkill is
        // started from an IEnumerator, so it stops itself once the battle pauses.
        StopCoroutine("EnemySkillLoop");
        StopCoroutine("PlayerSkillLoop");
        StopCoroutine("FireSequenceSkill");

        foreach (Transform child in topFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in centerFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in bottomFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in outterFlyingParent.transform) {
            Destroy(child.gameObject);
        }
        //new battle check
        if (playerFightMan.hp <= 0) {
            BattleEnd(false);
        } else if (currentEnemyIndex < battleEnemies.Length - 1) {
            //next enemy
            currentEnemyIndex++;
            StartCoroutine("NextEnemy");
        } else {
            //just pause battle, wait to quit
            BattleEnd(true);
        }
    }

    private void SetAutoFightText(bool isAutoFight) {
        if (isAutoFight) {
            Color color;
            ColorUtility.TryParseHtmlString(ColorPicker.colorGreenHp, out color);
            autoFightButtonText.text = "开";
            autoFightButtonText.color = color;
        } else {
            Color color;
            ColorUtility.TryParseHtmlString(ColorPicker.colorDamageRed, out color);
            autoFightButtonText.text = "关";
            autoFightButtonText.color = color;
        }
    }

    private void InitButtonPad(PlayerData playerData, bool isTutorial, FightMan playerFighter) {
        //clear old objects
        for (int i = 0; i < buttonHolders.Length; i++) {
            foreach (Transform child in buttonHolders[i].transform) {
                Destroy(child.gameObject);
            }
        }
        foreach (Transform child in extraButtonHolder.transform) {
            Destroy(child.gameObject);
        }

        Dictionary<int, int> availableButtonIndex = new Dictionary<int, int>();
        for (int i = 0; i < playerData.wugongPadEquipped.Length; i++) {
            if (playerData.wugongPadEquipped[i] != 0) {
                // Maps wugong id to pad slot, and 0 marks an empty slot. If an id appears in two
                // slots, the later slot wins.
                availableButtonIndex[playerData.wugongPadEquipped[i]] = i;
            }
        }

        fireButtonList = new List<WugongFireButton>();
        //init buttons
        for (int i = 0; i < playerData.equippedWugongList.Count; i++) {
            //SET THE LEVEL TO THE ACTUAL LEVEL
            Wugong currentWugong = new Wugong(playerData.equippedWugongList[i]);
            // Takes the level from the fight copy, so the button matches the level used in battle.
            Wugong equipedWugong = playerFightMan.wugongList.Find(obj => obj.id == currentWugong.id);
            if (equipedWugong != null) {
                currentWugong.level = equipedWugong.level;
            }

            // Equipped wugongs with no pad slot get no button.
            if (availableButtonIndex.ContainsKey(currentWugong.id)) {
                GameObject fireButtonObject = Instantiate(wugongButtonPrefab);
                fireButtonObject.transform.SetParent(buttonHolders[availableButtonIndex[currentWugong.id]].transform);
                fireButtonObject.transform.localPosition = new Vector3(0, 0, -5.0f);
                fireButtonObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                WugongFireButton fireButton = fireButtonObject.GetComponent<WugongFireButton>();
                fireButton.Init(currentWugong, playerFightMan);
                Button wugongButton = fireButtonObject.GetComponent<Button>();

                if (!isTutorial) {
                    // Outside the tutorial each button starts at half its cooldown, so nothing can
                    // fire at the opening.
                    fireButton.StartCoolDown(WugongUtils.GetCurrentCD(currentWugong, playerFightMan.shenfa, playerFightMan.cdReduce)/2);
                }

                fireButtonList.Add(fireButton);

                wugongButton.onClick.AddListener(() => {
                    // used for cool down
                    if (fireButton.isCoolDown) {
                        return;
                    }

                    if (!isBattlePause) {
                        // Without enough qi the click is ignored and no cooldown starts.
                        if (fireButton.mpCost > playerFightMan.mp) {
                            return;
                        }
                        fireButton.StartCoolDown(WugongUtils.GetCurrentCD(currentWugong, playerFightMan.shenfa, playerFightMan.cdReduce));
                        FireSkill(currentWugong, 0, currentWugong.flyingSpeed);
                    }
                });
            }
        }

        //init buttons with CD for support NPC
        if (playerData.supportNpc != null) {
            Wugong friendWugong = playerData.supportWugong; 

            GameObject fireButtonObject = Instantiate(wugongButtonPrefab);
            fireButtonObject.transform.SetParent(extraButtonHolder.transform);
            fireButtonObject.transform.localPosition = new Vector3(0, 0, -5.0f);
            fireButtonObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            WugongFireButton friendFireButton = fireButtonObject.GetComponent<WugongFireButton>();
            friendFireButton.InitSupport(friendWugong, playerFightMan, playerData.supportNpc);
            friendWugongButton = friendFireButton;
            Button wugongButton = fireButtonObject.GetComponent<Button>();

            friendFireButton.StartCoolDown(WugongUtils.GetCurrentCD(friendWugong, playerFightMan.shenfa, playerFightMan.cdReduce) / 2);

            fireButtonList.Add(friendFireButton);

            wugongButton.onClick.AddListener(() => {
                if (!isBattlePause) {
                    if (friendFireButton.isCoolDown || friendFireButton.mpCost > playerFightMan.mp) {
                        return;
                    }

                    friendFireButton.StartCoolDown(WugongUtils.GetCurrentCD(friendWugong, playerFightMan.shenfa, playerFightMan.cdReduce));
                    FireSkill(friendWugong, 0, friendWugong.flyingSpeed);
                }
            });

            //TO AVOID ALREADY SUPPORT PERSON
            playerData.supportNpc = null;
            playerData.supportWugong = null;
        }
    }

    public GameObject InitFlyingObjectPrefab(Wugong wugong, int prefabId, bool hasEffect, int side, int effectId) {
        GameObject wugongFlyingObject = Instantiate(WugongUtils.getFlyingWugongObject(prefabId));

        if (hasEffect) {
            AudioClip appearSound = LoaderSound.LoadSpecialSoundById(0);
            audioSource.PlayOneShot(appearSound);
            // Range(1, 3) on ints gives 1 or 2.
            int randomHeadEffect = UnityEngine.Random.Range(1, 3);

            //add wugong release effect
            GameObject wugongHeadEffect = Instantiate(WugongUtils.getHeadEffectObject(randomHeadEffect));

            if (side == 0) {
                wugongHeadEffect.transform.SetParent(playerManager.gameObject.transform);

                wugongHeadEffect.transform.localPosition = Vector3.zero;
                wugongHeadEffect.transform.localScale = new Vector3(2, 2, 1);

                //then destruction of the gameObject after animation ends
                float animationTime = wugongHeadEffect.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length;
                Destroy(wugongHeadEffect, animationTime);

            } else {
                wugongHeadEffect.transform.SetParent(enemyManager.gameObject.transform);

                wugongHeadEffect.transform.localPosition = Vector3.zero;
                wugongHeadEffect.transform.localScale = new Vector3(2, 2, 1);

                //then destruction of the gameObject after animation ends
                float animationTime = wugongHeadEffect.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length;
                Destroy(wugongHeadEffect, animationTime);
            }

            //add flying specific Effect
            GameObject flyingEffect = Instantiate(WugongUtils.getFlyingEffectObject(effectId));
            flyingEffect.transform.SetParent(wugongFlyingObject.transform);

            flyingEffect.transform.localPosition = Vector3.zero;
            float fxScale = 1;
            flyingEffect.transform.localScale = new Vector3(fxScale, fxScale, 1);
        }

        return wugongFlyingObject;
    }

    public void FireFloatingText(string message, int side, string redText) {
        // The effect name is appended in highlight colour. An empty string shows only the wugong
        // name.
        if (redText != string.Empty) {
            message += ColorPicker.getRichTextWithColor(redText, ColorPicker.colorButtonHighlightText);
        }

        StartCoroutine(uiController.AddFloatingText(message, side));
        
    }

    public void FireSkill(Wugong wugong, int side, int speed) {
        WugongEffect wugongEffect = BattleHelper.GetWugongValidEffect(wugong);

        //silenced side cannot fire skill effects
        bool isSilenced = (side == 0) ? playerFightMan.isSilenced : enemyFightMan.isSilenced;

        if (wugongEffect != null && BattleHelper.IsEffectTriggered(wugongEffect) && !isSilenced) {
            switch (wugongEffect.id) {
            case 5:
                FireSkillWithEffect5(wugong, side, wugongEffect);
                break;

            case 6:
                FireSkillWithEffect6(wugong, side, wugongEffect);
                break;

            case 14:
                FireSkillWithEffect14(wugong, side, wugongEffect);
                break;

            case 18:
                FireSkillWithEffect18(wugong, side, wugongEffect);
                break;

            case 21:
                FireSkillWithEffect21(wugong, side, wugongEffect);
                break;

            case 22:
                FireSkillWithEffect22(wugong, side, wugongEffect);
                break;

            case 23:
                FireSkillWithEffect23(wugong, side, wugongEffect);
                break;

            case 24:
                FireSkillWithEffect24(wugong, side, wugongEffect);
                break;

            case 28:
                FireSkillWithEffect28(wugong, side, wugongEffect);
                break;

            case 29:
                FireSkillWithEffect29(wugong, side, wugongEffect);
                break;

            case 34:
                FireSkillWithEffect34(wugong, side, wugongEffect);
                break;

            case 35:
                FireSkillWithEffect35(wugong, side, wugongEffect);
                break;

            case 37:
                FireSkillWithEffect37(wugong, side, wugongEffect);
                break;

            case 40:
                FireSkillWithEffect40(wugong, side, wugongEffect);
                break;

            case 41:
                FireSkillWithEffect41(wugong, side, wugongEffect);
                break;

            case 45:
                FireSkillWithEffect45(wugong, side, wugongEffect);
                break;

            default:
                FireSkillWithDefaultEffect(wugong, side, wugongEffect, 1, 1);
                break;
            }
        } else {
            FireSkillWithoutEffect(wugong, side, false, 1, 1);
        }
    }

    public IEnumerator EnemySkillLoop() {
        float deltaTime = 0.5f;

        //preparation time for enemy so cd not start from 0
        for (int i = 0; i < enemyFightMan.wugongCDs.Count; i++) {
            // Random.Range(20, 100) on ints returns 20..99, so each enemy cooldown starts between
            // 20% and 99% of its full value. Example: a 10 s skill is first ready after 2.0 to 9.9
            // s, plus the 3 s opening wait.
            enemyFightMan.currentCDs[i] = UnityEngine.Random.Range(20, 100) * enemyFightMan.wugongCDs[i] / 100.0f;
        }
        yield return new WaitForSeconds(3.0f);

        while (true) {
            yield return new WaitForSeconds(deltaTime);
            // All enemy cooldowns tick down by the same 0.5 s step as the wait above. Changing
            // deltaTime keeps the two in step.
            for (int i = 0; i < enemyFightMan.currentCDs.Count; i++) {
                enemyFightMan.currentCDs[i] -= deltaTime;
            }

            for (int i = 0; i < enemyFightMan.currentCDs.Count; i++) {
                //fire in the skill order
                if (enemyFightMan.currentCDs[i] <= 0) {
                    float newCD = 1;
                    bool useShortCd = false;

                    //short CD probability according to enemyFightMan's mp level
                    if (enemyFightMan.mp < enemyFightMan.maxMp / 5) {
                        useShortCd = UnityEngine.Random.Range(0, 100) < 50;
                        if (useShortCd) {
                            newCD = enemyFightMan.wugongCDs[i] / 2;
                        }
                    } else if (enemyFightMan.mp < enemyFightMan.maxMp / 2) {
                        useShortCd = UnityEngine.Random.Range(0, 100) < 33;
                        if (useShortCd) {
                            newCD = enemyFightMan.wugongCDs[i] / 2;
                        }
                    }

                    //not enough mp: wait a full cd
                    if (enemyFightMan.mp < enemyFightMan.wugongList[i].GetCurrentMp()) {
                        enemyFightMan.currentCDs[i] = enemyFightMan.wugongCDs[i];
                    }
                    //low mp: wait a short cd
                    else if (useShortCd) {
                        enemyFightMan.currentCDs[i] = newCD;
                    } else {
                        // Range(80, 121) gives 80..120, so the next cooldown is 0.8 to 1.2 times
                        // the base. Example: a 10 s skill waits 8 to 12 s.
                        float randomPercentage = UnityEngine.Random.Range(80, 121) / 100.0f;
                        enemyFightMan.currentCDs[i] = enemyFightMan.wugongCDs[i] * randomPercentage;

                        int wugongSpeed = enemyFightMan.wugongList[i].flyingSpeed;

                        FireSkill(enemyFightMan.wugongList[i], 1, wugongSpeed);
                    }
                }
            }
        }
    }

    public IEnumerator PlayerSkillLoop() {
        float deltaTime = 0.5f;
        yield return new WaitForSeconds(0.1f);

        while (true) {
            yield return new WaitForSeconds(deltaTime);
            //friend button function, when has connected NPC
            if (playerFightMan.supportWugong != null && friendWugongButton != null && friendWugongButton.currentCdLeftFloat <= 0) {
                // Auto-fight presses the buttons through onClick, so the same cooldown, pause and
                // qi checks apply as for manual clicks.
                friendWugongButton.button.onClick.Invoke();
            }

            for (int i = 0; i < fireButtonList.Count; i++) {
                if (fireButtonList[i].currentCdLeftFloat <= 0) {
                    fireButtonList[i].button.onClick.Invoke();
                }
            }
        }
    }

    public FightMan GetFightMan(int side) {
        // Side 0 is the player and any other value is the enemy.
        return side == 0 ? playerFightMan : enemyFightMan;
    }

    public void CreateCombatFx(Vector3 position, int side) {
        GameObject combatFXPrefab = LoaderImage.GetCombatFXPrefab(side);
        GameObject fx = Instantiate(combatFXPrefab);
        fx.transform.SetParent(fxHolderGameObject.transform);
        fx.transform.localPosition = position;
        fx.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        float animationTime = fx.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length;
        Destroy(fx, animationTime);
    }

    public PathStopsHolder SetFlyingObjPath(GameObject flyingWugongObject, int path) {
        PathStopsHolder holder = null;
        // Lanes 0..3 are top, center, bottom and outer. Unknown values go to center.
        switch (path) {
        case 0:
            holder = topPaths;
            flyingWugongObject.transform.SetParent(topFlyingParent.transform);
            break;

        case 1:
            holder = centerPaths;
            flyingWugongObject.transform.SetParent(centerFlyingParent.transform);
            break;

        case 2:
            holder = bottomPaths;
            flyingWugongObject.transform.SetParent(bottomFlyingParent.transform);
            break;
        case 3:
            holder = outterPaths;
            flyingWugongObject.transform.SetParent(outterFlyingParent.transform);
            break;

        default:
            holder = centerPaths;
            flyingWugongObject.transform.SetParent(centerFlyingParent.transform);
            break;
        }
        // transform
        flyingWugongObject.transform.localScale = Vector3.one;
        return holder;
    }

    // skills
    public void FireSkillWithoutEffect(Wugong wugong, int side, bool showEffect, float damageFactor, float qiFactor) {
        GameObject flyingWugongObject = InitFlyingObjectPrefab(wugong, wugong.prefabId, showEffect, side, 1);
        PathStopsHolder holder = SetFlyingObjPath(flyingWugongObject, wugong.path);
        flyingWugongObject.GetComponent<FlyingWugong>()
            .Init(wugong, wugong.path, side, wugong.flyingSpeed, wugong.rSpeed, holder, this, null);

        flyingWugongObject.GetComponent<FlyingWugong>().SetDamageQiFactor(damageFactor, qiFactor);
        flyingWugongObject.GetComponent<FlyingWugong>().StartMove(1);

        string redText = string.Empty;
        FireFloatingText(wugong.name, side, redText);
    }

    public void FireSkillWithDefaultEffect(Wugong wugong, int side, WugongEffect wugongEffect, float damageFactor, float qiFactor) {
        GameObject flyingWugongObject = InitFlyingObjectPrefab(wugong, wugong.prefabId, true, side, wugongEffect.flyingEffectId);
        PathStopsHolder holder = SetFlyingObjPath(flyingWugongObject, wugong.path);
        flyingWugongObject.GetComponent<FlyingWugong>()
            .Init(wugong, wugong.path, side, wugong.flyingSpeed, wugong.rSpeed, holder, this,
                wugongEffect.isLate ? wugongEffect : null);
        flyingWugongObject.GetComponent<FlyingWugong>().SetDamageQiFactor(damageFactor, qiFactor);
        flyingWugongObject.GetComponent<FlyingWugong>().StartMove(1);

        string redText = wugong.effectName;
        FireFloatingText(wugong.name, side, redText);
    }

    // id 5 - 黄泉魂引
    public void FireSkillWithEffect5(Wugong wugong, int side, WugongEffect wugongEffect) {
        // Picks one of the two lanes among 0..2 other than the wugong's own. Any path other than 0
        // or 1, the outer lane included, is treated as lane 2.
        int[] paths = new int[2] {1, 2};
        if (wugong.path == 0) {
            paths[0] = 1;
            paths[1] = 2;
        } else if (wugong.path == 1) {
            paths[0] = 0;
            paths[1] = 2;
        } else {
            paths[0] = 0;
            paths[1] = 1;
        }

        int randomValue = UnityEngine.Random.Range(0, 2);
        int otherPath = paths[randomValue];
        int[] seqArray = new int[] {wugong.path, otherPath};

        StartCoroutine(FireSequenceSkill(0.4f, 0, wugong, side, wugongEffect, 1, 0.5f, seqArray));
    }

    // id 6 - 不将祸患留给别人
    public void FireSkillWithEffect6(Wugong wugong, int side, WugongEffect wugongEffect) {
        // The shot count comes from the effect's values at its level, read as index level - 1. The
        // level must therefore be at least 1 and within values.
        int[] seqArray = new int[wugongEffect.values[wugongEffect.level - 1]];
        for (int i = 0; i < seqArray.Length; i++) {
            seqArray[i] = wugong.path;
        }
        StartCoroutine(FireSequenceSkill(0.4f, 1, wugong, side, wugongEffect, 0.5f, 0.7f, seqArray));
    }

    // id 14 - 龙熙行
    public void FireSkillWithEffect14(Wugong wugong, int side, WugongEffect wugongEffect) {
        int[] seqArray = new int[7];
        for (int i = 0; i < seqArray.Length; i++) {
            seqArray[i] = UnityEngine.Random.Range(0, 3);
        }
        StartCoroutine(FireSequenceSkill(0.4f, 1, wugong, side, wugongEffect, 0.7f, 0.7f, seqArray));
    }

    // id 16 - 麒麟踏云逐浪 not in use
    public void FireSkillWithLateEffect16(Wugong wugong, int side) {
        GameObject flyingWugongObject = InitFlyingObjectPrefab(wugong, wugong.prefabId, false, side, 1);
        PathStopsHolder holder = SetFlyingObjPath(flyingWugongObject, wugong.path);
        flyingWugongObject.GetComponent<FlyingWugong>()
            .Init(wugong, wugong.path, side, wugong.flyingSpeed, wugong.rSpeed, holder, this, null);
        flyingWugongObject.GetComponent<FlyingWugong>().StartMove(0);

        string redText = string.Empty;
        FireFloatingText(wugong.name, side, redText);
    }

    // id 18 - 凤临大烹三味
    public void FireSkillWithEffect18(Wugong wugong, int side, WugongEffect wugongEffect) {
        int[] seqArray = new int[6];
        for (int i = 0; i < seqArray.Length; i++) {
            // Gives the lane order 0,1,2,0,1,2.
            seqArray[i] = i % 3;
        }
        StartCoroutine(FireSequenceSkill(0.4f, 3, wugong, side, wugongEffect, 0.5f, 0.5f, seqArray));
    }

    // id 21 亢龙遨游四海
    public void FireSkillWithEffect21(Wugong wugong, int side, WugongEffect wugongEffect) {
        int[] seqArray = new int[2];
        seqArray[0] = wugong.path;
        seqArray[1] = 3;
        StartCoroutine(FireSequenceSkill(0.4f, 0, wugong, side, wugongEffect, 1f, 1f, seqArray));
    }

    // id 22 寒星逐月好手段
    public void FireSkillWithEffect22(Wugong wugong, int side, WugongEffect wugongEffect) {
        List<int> availablePaths = new List<int>();
        GameObject[] laneParents = new GameObject[4]
            {topFlyingParent, centerFlyingParent, bottomFlyingParent, outterFlyingParent};
        for (int i = 0; i < laneParents.Length; i++) {
            foreach (FlyingWugong fw in laneParents[i].GetComponentsInChildren<FlyingWugong>()) {
                if (fw.side != side) {
                    // The break adds each lane at most once, when it holds at least one opposing
                    // projectile. Lanes are added in order top, center, bottom, outer.
                    availablePaths.Add(i);
                    break;
                }
            }
        }
        // With no opposing projectile on any lane, this falls back to one plain shot with the
        // effect visuals.
        if (availablePaths.Count == 0) {
            FireSkillWithoutEffect(wugong, side, true, 1, 1);
        } else {
            int[] seqArray = availablePaths.ToArray();
            StartCoroutine(FireSequenceSkill(0.4f, 0, wugong, side, wugongEffect, 1f, 1f, seqArray));
        }
    }

    // id 23 月海寒川寻知己
    public void FireSkillWithEffect23(Wugong wugong, int side, WugongEffect wugongEffect) {
        List<int> availablePaths = new List<int>();
        availablePaths.Add(0);
        availablePaths.Add(1);
        availablePaths.Add(2);
        availablePaths.Add(3);
        int[] seqArray = new int[2];
        // The removal guarantees two different lanes out of the four.
        int index = UnityEngine.Random.Range(0, availablePaths.Count);
        seqArray[0] = availablePaths[index];
        availablePaths.RemoveAt(index);
        index = UnityEngine.Random.Range(0, availablePaths.Count);
        seqArray[1] = availablePaths[index];
        StartCoroutine(FireSequenceSkill(0.4f, 0, wugong, side, wugongEffect, 1f, 1f, seqArray));
    }

    // id 24 北风呼啸同仇敌忾
    public void FireSkillWithEffect24(Wugong wugong, int side, WugongEffect wugongEffect) {
        List<int> availablePaths = new List<int>();
        GameObject[] laneParents = new GameObject[3] {topFlyingParent, centerFlyingParent, bottomFlyingParent};
        for (int i = 0; i < laneParents.Length; i++) {
            // Only the other inner lanes are checked. The own lane and the outer lane never
            // receive the extra shots.
            if (wugong.path == i) {
                continue;
            }
            bool pathWugongEnemy = false;
            foreach (FlyingWugong fw in laneParents[i].GetComponentsInChildren<FlyingWugong>()) {
                if (fw.side != side) {
                    pathWugongEnemy = true;
                    break;
                }
            }
            if (pathWugongEnemy) {
                availablePaths.Add(i);
            }
        }

        if (availablePaths.Count != 0) {
            int[] seqArray = availablePaths.ToArray();
            StartCoroutine(FireSequenceSkill(0.4f, 0, wugong, side, wugongEffect, 1, 0.75f, seqArray));
        }
        // The plain shot on the wugong's own lane is fired whether or not the extra volley
        // started.
        FireSkillWithoutEffect(wugong, side, true, 1, 1);
    }

    // id 28 我欲沾之则死期到
    public void FireSkillWithEffect28(Wugong wugong, int side, WugongEffect wugongEffect) {
        bool isCritical = UnityEngine.Random.Range(0, 100) < (int) (wugong.criticalRate * 100);
        int randomRange = UnityEngine.Random.Range(80, 121); // range[80, 120]
        float randomFactor = randomRange * 0.01f;

        // A target marked sure-critical or broken takes a crit whatever the roll, as in
        // FlyingWugong.DealDamage.
        if (side == 0) {
            isCritical = isCritical || enemyFightMan.isSureCritical || enemyFightMan.isBreak;
        } else {
            isCritical = isCritical || playerFightMan.isSureCritical || playerFightMan.isBreak;
        }

        // Damage is applied at once with no projectile. It uses the caster's stats, scaled by a
        // random 0.8 to 1.2.
        int finalDamage = (int) (WugongUtils.GetWugongCurrentDamage(wugong, (side == 0) ? playerFightMan : enemyFightMan) *
                                 randomFactor);
        if (isCritical) {
            finalDamage = (int) (finalDamage * wugong.criticalDamage);
        }

        if (side == 0) {
            enemyFightMan.hp -= finalDamage;
            enemyManager.DamageAnimation(finalDamage + string.Empty, true, isCritical, false, wugong.path);
        } else {
            playerFightMan.hp -= finalDamage;
            playerManager.DamageAnimation(finalDamage + string.Empty, false, isCritical, false, wugong.path);
        }

        audioSource.PlayOneShot(LoaderSound.LoadDamageSoundById(wugong.type));
    }

    // id 29 怒气无处酬知己
    public void FireSkillWithEffect29(Wugong wugong, int side, WugongEffect wugongEffect) {
        float damageFactor = 1f;
        if (side == 0) {
            // The factor grows with the caster's own missing HP, from 1 at full HP to 2 at zero.
            // Example: 250 of 1000 HP gives 1.75.
            damageFactor = 1 + (1 - (float) playerFightMan.hp / playerFightMan.maxHp);
        } else {
            damageFactor = 1 + (1 - (float) enemyFightMan.hp / enemyFightMan.maxHp);
        }
        FireSkillWithDefaultEffect(wugong, side, wugongEffect, damageFactor, 1f);
    }

    // id 34 绿水不嫌青山姐
    public void FireSkillWithEffect34(Wugong wugong, int side, WugongEffect wugongEffect) {
        float damageFactor = 1f;
        if (side == 0) {
            // Same formula as effect 29, but driven by the target's missing HP. Example: the
            // target at 400 of 1000 HP gives 1.6.
            damageFactor = 1 + (1 - (float) enemyFightMan.hp / enemyFightMan.maxHp);
        } else {
            damageFactor = 1 + (1 - (float) playerFightMan.hp / playerFightMan.maxHp);
        }
        FireSkillWithDefaultEffect(wugong, side, wugongEffect, damageFactor, 1f);
    }

    // id 35 星垂泳江流东南
    public void FireSkillWithEffect35(Wugong wugong, int side, WugongEffect wugongEffect) {
        int[] seqArray = new int[5];
        for (int i = 0; i < seqArray.Length; i++) {
            seqArray[i] = UnityEngine.Random.Range(0, 3);
        }

        StartCoroutine(FireSequenceSkill(0.4f, 1, wugong, side, wugongEffect, 0.4f, 0.4f, seqArray));
    }

    // id 37 两世为人终见面
    public void FireSkillWithEffect37(Wugong wugong, int side, WugongEffect wugongEffect) {
        float damageFactor = 1;
        if (side == 0) {
            int diff = playerFightMan.bili - enemyFightMan.bili > 0 ? playerFightMan.bili - enemyFightMan.bili : 0;
            // every 1 bili gains 2% damage bonus. Limit to 150%
            float bonusFactor = (diff > 75) ? 1.5f : diff * 0.02f;
            damageFactor = 1 + bonusFactor;
        } else {
            int diff = enemyFightMan.bili - playerFightMan.bili > 0 ? enemyFightMan.bili - playerFightMan.bili : 0;
            // every 1 bili gains 2% damage bonus. 
            float bonusFactor = (diff > 75) ? 1.5f : diff * 0.02f;
            damageFactor = 1 + bonusFactor;
        }

        FireSkillWithDefaultEffect(wugong, side, wugongEffect, damageFactor, 1f);
    }

    // id 40 两忘方可再相逢
    public void FireSkillWithEffect40(Wugong wugong, int side, WugongEffect wugongEffect) {
        int randomPath = UnityEngine.Random.Range(0, 4);
        GameObject flyingWugongObject = InitFlyingObjectPrefab(wugong, wugong.prefabId, true, side, wugongEffect.flyingEffectId);
        PathStopsHolder holder = SetFlyingObjPath(flyingWugongObject, randomPath);
        flyingWugongObject.GetComponent<FlyingWugong>()
            .Init(wugong, randomPath, side, wugong.flyingSpeed, wugong.rSpeed, holder, this,
                wugongEffect.isLate ? wugongEffect : null);
        flyingWugongObject.GetComponent<FlyingWugong>().SetDamageQiFactor(1.5f, 1.5f);
        flyingWugongObject.GetComponent<FlyingWugong>().StartMove(1);

        string redText = wugong.effectName;
        FireFloatingText(wugong.name, side, redText);
    }

    // id 41 六花拂罢人间世
    public void FireSkillWithEffect41(Wugong wugong, int side, WugongEffect wugongEffect) {
        List<FlyingWugong> fwList = new List<FlyingWugong>();
        GameObject[] laneParents = new GameObject[4]
            {topFlyingParent, centerFlyingParent, bottomFlyingParent, outterFlyingParent};
        for (int i = 0; i < laneParents.Length; i++) {
            foreach (FlyingWugong fw in laneParents[i].GetComponentsInChildren<FlyingWugong>()) {
                if (fw.side != side) {
                    fwList.Add(fw);
                }
            }
        }

        // Range(0, 0) returns 0 on an empty list. The index is only used under the Count check
        // below.
        int randomIndex = UnityEngine.Random.Range(0, fwList.Count);

        FireSkillWithDefaultEffect(wugong, side, wugongEffect, 1, 1);

        if (fwList.Count > 0) {
            CreateCombatFx(fwList[randomIndex].gameObject.transform.localPosition, 0);
            Destroy(fwList[randomIndex].gameObject);
        }
    }

    // id 45 长刀向天笑
    public void FireSkillWithEffect45(Wugong wugong, int side, WugongEffect wugongEffect) {
        // cool down - 50%
        for (int i = 0; i < fireButtonList.Count; i++) {
            if (side == 0 && wugong.id == fireButtonList[i].currentWugong.id) {
                // When the player fires, every pad button with the same wugong id gets half its
                // cooldown taken off right after firing.
                fireButtonList[i].AddCoolDown(-fireButtonList[i].cd / 2);
            }
        }
        FireSkillWithDefaultEffect(wugong, side, wugongEffect, 1, 1);
    }

    /// <summary>
    /// Fires one projectile per entry in paths, in order. The skill name is shown once, not once
    /// per projectile.
    /// </summary>
    public IEnumerator FireSequenceSkill(float delay, int intervel, Wugong wugong, int side, WugongEffect wugongEffect,
        float damageFactor, float qiFactor,
        int[] paths) {
        string redText = wugong.effectName;
        FireFloatingText(wugong.name, side, redText);

        int intervelIndex = 1;
        for (int i = 0; i < paths.Length; i++) {
            // A defeat pauses the battle, so the rest of the volley is dropped.
            if (isBattlePause) {
                yield break;
            }
            int rotationSpeed = wugong.rSpeed;
            // For off-centre lanes, a wugong with type above 2 and no rotation of its own spins at
            // speed 3. Lane 1 keeps the wugong's own rSpeed.
            if (paths[i] != 1 && wugong.rSpeed == 0 && wugong.type > 2) {
                rotationSpeed = 3;
            }
            GameObject flyingWugongObject = InitFlyingObjectPrefab(wugong, wugong.prefabId, true, side,
                wugongEffect.flyingEffectId);
            PathStopsHolder holder = SetFlyingObjPath(flyingWugongObject, paths[i]);
            flyingWugongObject.GetComponent<FlyingWugong>()
                .Init(wugong, paths[i], side, wugong.flyingSpeed, rotationSpeed, holder, this,
                    wugongEffect.isLate ? wugongEffect : null);
            flyingWugongObject.GetComponent<FlyingWugong>().SetDamageQiFactor(damageFactor, qiFactor);
            // Only the first projectile gets StartMove(1). The rest of the volley start with 0.
            flyingWugongObject.GetComponent<FlyingWugong>().StartMove((i == 0) ? 1 : 0);

            // intervel sets the pacing. 0 fires everything in the same frame, 1 waits delay after
            // every shot, and n waits after every n-th shot. Example: effect 18 fires 6 shots with
            // intervel 3, so it pauses after the 3rd and the 6th.
            if (intervel == 0) {
                //nothing
            } else if (intervel == 1) {
                yield return new WaitForSeconds(delay);
            } else if (intervelIndex == intervel) {
                intervelIndex = 1;
                yield return new WaitForSeconds(delay);
            } else {
                intervelIndex++;
            }
        }
        yield return new WaitForSeconds(0.1f);
    }

    public void AddCoolDown(int buttonIndex, float addedCd) {
        
        // Ignored before the pad is built or when it has no buttons.
        if (fireButtonList != null && fireButtonList.Count > 0) {
            fireButtonList[buttonIndex].AddCoolDown(addedCd);
        }
    }

    public void ClearBuffs(Dictionary<int, BuffItemControl> buffs) {
        if (buffs != null) {
            foreach (KeyValuePair<int, BuffItemControl> pair in buffs) {
                Destroy(pair.Value.gameObject);
            }
            // Clears in place, so the instances held in the fields stay the same objects.
            buffs.Clear();
        } else {
            buffs = new Dictionary<int, BuffItemControl>();
        }
    }

    public void AddBuff(bool isPlayer, Wugong wugong, WugongEffect effect) {
        if (isPlayer) {
            // A buff already present only refreshes its timer. The flag is not set again and no
            // second icon is made.
            if (playerBuffs.ContainsKey(effect.id)) {
                playerBuffs[effect.id].RefreshTimeLeft();
                return;
            } else {
                switch (effect.id) {
                case 1:
                    // 天启
                    playerFightMan.isSureCritical = true;
                    break;

                case 25:
                    playerFightMan.isBlind = true;
                    break;

                case 31:
                    playerFightMan.isDoubleMpCost = true;
                    break;

                case 33:
                    playerFightMan.isSilenced = true;
                    break;

                case 38:
                    playerFightMan.isBreak = true;
                    break;

                case 42:
                    playerFightMan.isNeishang = true;
                    break;

                case 43:
                    playerFightMan.isSureCritical = true;
                    break;

                default:
                    break;
                }
            }
        } else {
            if (enemeyBuffs.ContainsKey(effect.id)) {
                enemeyBuffs[effect.id].RefreshTimeLeft();
                return;
            } else {
                switch (effect.id) {
                case 1:
                    //天启
                    enemyFightMan.isSureCritical = true;
                    break;

                case 25:
                    enemyFightMan.isBlind = true;
                    break;

                case 31:
                    enemyFightMan.isDoubleMpCost = true;
                    break;

                case 33:
                    enemyFightMan.isSilenced = true;
                    break;

                case 38:
                    enemyFightMan.isBreak = true;
                    break;

                case 42:
                    enemyFightMan.isNeishang = true;
                    break;

                case 43:
                    enemyFightMan.isSureCritical = true;
                    break;

                default:
                    break;
                }
            }
        }

        GameObject buffObject;
        if (effect.isDebuff) {
            buffObject = Instantiate(debuffPrefab);
        } else {
            buffObject = Instantiate(buffPrefab);
        }

        BuffItemControl buffItemControl = buffObject.GetComponent<BuffItemControl>();
        if (isPlayer) {
            buffObject.transform.SetParent(playerBuffHolder.transform);
            // Buffs are keyed by effect id, so each side shows at most one icon per effect.
            playerBuffs[effect.id] = buffItemControl;
        } else {
            buffObject.transform.SetParent(enemyBuffHolder.transform);
            enemeyBuffs[effect.id] = buffItemControl;
        }
        buffObject.transform.localScale = new Vector3(1, 1, 1);

        buffItemControl.Init(effect, (int number) => {
            int effectId = effect.id;
            switch (effectId) {
            case 47:
                // 第五式 昆仑剑诀 - 击落对方技能的时候，每个技能会额外带来一次伤害。
                if (isPlayer) {
                    // A quarter of the level-scaled base damage per hit reported by number.
                    // Example: damage 100, level 10 and growth 0.1 give 50, so 2 hits take 100 HP.
                    int dmg = number * (int) (wugong.damage * (1 + wugong.level * WugongUtils.wugongDamageLevelGrowth) * 0.25f);
                    playerFightMan.hp -= dmg;
                    playerManager.DamageAnimation(dmg + string.Empty, false, false, false, 1);
                } else {
                    int dmg = number * (int) (wugong.damage * (1 + wugong.level * WugongUtils.wugongDamageLevelGrowth) * 0.25f);
                    enemyFightMan.hp -= dmg;
                    enemyManager.DamageAnimation(dmg + string.Empty, true, false, false, 1);
                }
                break;

            default:
                break;
            }
        }, (int effectId) => {
            switch (effectId) {
            case 1:
                // 天启
                if (isPlayer) {
                    playerFightMan.isSureCritical = false;
                } else {
                    enemyFightMan.isSureCritical = false;
                }
                break;

            case 25:
                if (isPlayer) {
                    playerFightMan.isBlind = false;
                } else {
                    enemyFightMan.isBlind = false;
                }
                break;

            case 31:
                if (isPlayer) {
                    playerFightMan.isDoubleMpCost = false;
                } else {
                    enemyFightMan.isDoubleMpCost = false;
                }
                break;

            case 33:
                if (isPlayer) {
                    playerFightMan.isSilenced = false;
                } else {
                    enemyFightMan.isSilenced = false;
                }
                break;

            case 38:
                if (isPlayer) {
                    playerFightMan.isBreak = false;
                } else {
                    enemyFightMan.isBreak = false;
                }
                break;

            case 42:
                if (isPlayer) {
                    playerFightMan.isNeishang = false;
                } else {
                    enemyFightMan.isNeishang = false;
                }
                break;

            case 43:
                if (isPlayer) {
                    playerFightMan.isSureCritical = false;
                } else {
                    enemyFightMan.isSureCritical = false;
                }
                break;

            default:
                break;
            }
            // Removing the entry on expiry lets the next AddBuff with this id create a fresh icon
            // and set the flag again.
            if (isPlayer) {
                playerBuffs.Remove(effectId);
            } else {
                enemeyBuffs.Remove(effectId);
            }
        });
    }

    public void ExtraSkillFight(int wugongId, int opponentWugongId, int effectId, int side, int currentPath, int qi,
        int opponentInstanceId) {
        List<FlyingWugong> sameWugongs = new List<FlyingWugong>();
        List<FlyingWugong> firstPath = new List<FlyingWugong>();
        List<FlyingWugong> secondPath = new List<FlyingWugong>();
        List<FlyingWugong> outterPath = new List<FlyingWugong>();
        GameObject[] paths = new GameObject[3] {topFlyingParent, centerFlyingParent, bottomFlyingParent};
        for (int i = 0; i < paths.Length; i++) {
            foreach (FlyingWugong fw in paths[i].GetComponentsInChildren<FlyingWugong>()) {
                // Effects 44 and 20 skip only the projectile they hit. Effects 46 and 39 also keep
                // only projectiles on the current lane. Only the three inner lanes are searched.
                if (fw.side != side) {
                    if ((effectId == 44 || effectId == 20) &&
                        fw.gameObject.GetInstanceID() == opponentInstanceId) {
                        continue;
                    }
                    if ((effectId == 46 || effectId == 39) &&
                        (currentPath != i || fw.gameObject.GetInstanceID() == opponentInstanceId)) {
                        continue;
                    }
                    // those are good to fly.
                    sameWugongs.Add(fw);
                }
            }
        }

        if (effectId == 44) {
            if (sameWugongs.Count > 0) {
                // Effect 44 redirects the qi to one randomly chosen opposing projectile.
                int randomChoose = UnityEngine.Random.Range(0, sameWugongs.Count);
                FlyingWugong fw = sameWugongs[randomChoose];
                //use outside qi to fire extra wugong
                fw.ExtraSkillFight(qi, side);
            }
        } else if (effectId == 46) {
            if (sameWugongs.Count > 0) {
                // only fire 1
                FlyingWugong fw = sameWugongs[0];
                fw.ExtraSkillFight(qi, side);
            } else {
                // With no opposing projectile to hit, effects 46 and 39 deal the qi straight to
                // the opposing side as damage.
                int realDamage = qi;
                if (side == 0) {
                    enemyFightMan.hp -= realDamage;
                    enemyManager.DamageAnimation(realDamage + "", true, false, false, currentPath);
                } else {
                    playerFightMan.hp -= realDamage;
                    playerManager.DamageAnimation(realDamage + "", false, false, false, currentPath);
                }
                audioSource.PlayOneShot(LoaderSound.LoadDamageSoundById(6));
            }
        } else if (effectId == 39) {
            if (sameWugongs.Count > 0) {
                for (int i = 0; i < sameWugongs.Count; i++) {
                    FlyingWugong fw = sameWugongs[i];
                    fw.ExtraSkillFight(qi, side);
                }
            } else {
                int realDamage = qi;
                if (side == 0) {
                    enemyFightMan.hp -= realDamage;
                    enemyManager.DamageAnimation(realDamage + "", true, false, false, currentPath);
                } else {
                    playerFightMan.hp -= realDamage;
                    playerManager.DamageAnimation(realDamage + "", false, false, false, currentPath);
                }
                audioSource.PlayOneShot(LoaderSound.LoadDamageSoundById(6));
            }
        } else if (effectId == 20) {
            for (int i = 0; i < sameWugongs.Count; i++) {
                FlyingWugong fw = sameWugongs[i];
                fw.ExtraSkillFight(qi, side);
            }
        }
    }

    public void SkillEffect36() {
        GameObject[] laneParents = new GameObject[4]
            {topFlyingParent, centerFlyingParent, bottomFlyingParent, outterFlyingParent};
        for (int i = 0; i < laneParents.Length; i++) {
            foreach (FlyingWugong fw in laneParents[i].GetComponentsInChildren<FlyingWugong>()) {
                // Destroys every projectile on all four lanes, from both sides.
                CreateCombatFx(fw.gameObject.transform.localPosition, 0);
                Destroy(fw.gameObject);
            }
        }
    }
}
