/*
 * Drives a panel that raises one wugong, either by feeding it experience books or, at its stage
 * cap, by a chance-based breakthrough. Init stores the wugong and its list entry, enables the
 * action that applies, and fills the stat, level and experience texts. Picking a book reruns
 * PreviewChange or PreviewBreakTrough, which rewrite those texts with before-and-after values and
 * update meetLimit. CommitChange and BreakThrough then change the wugong and playerData and
 * consume books. They also refresh the list entry, the detail view and any equipped slot, report a
 * task and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsWugongLevelUp : MonoBehaviour {
	private Wugong wugong;
	public MainSceneSystem mainSceneSystem;
	public Text nameText;
	public Image typeImage;
	public Text wugongLevelText;
	public Image wugongBorderImage;
	public Outline wugongBorderOutlineImage;
	public GameObject imageHolder;
	public Text clickText;
	public Image bookBackgroundImage;
	
	public Text text1;
	public Text text2;
	public Text text3;
	public Text levelText;
	public Text expText;
	public Text badChanceText;
	public Button levelUpButton;
	public Button breakThroughButton;	
	public Text staminaCostText;
	public StaminaDisplayControl staminaDisplayControl;
	
	/// <summary>
	/// Holds the picked book; its number, tier and singleExp feed both previews and the commit.
	/// </summary>
	public ControlExpBookItem item1;
	
	public LoaderWugong loaderWugong;
	
	public BookPickPanelControl bookPickPanelControl;
	public Button bookPickButton;
	
	/// <summary>
	/// 0 when no book is picked.
	/// </summary>
	public int pickedBookId;
	/// <summary>
	/// The level the current preview would reach. Init and PreviewChange set it.
	/// </summary>
	public int previewLevel;
	
    private WugongListItemControl currentListButtonControl;
	/// <summary>
	/// True when the wugong sits at its stage cap. It chooses the breakthrough preview over the
	/// level-up one and decides the bottleneck label in CommitChange. PreviewChange sets it when
	/// the books would fill the last level below the cap.
	/// </summary>
	public bool meetLimit;
	public AudioSource audioSource;
	
	private TaskManager taskManager;
	// Use this for initialization
	void Start () {
		taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Each breakthrough stage allows ten levels, so stage 3 caps at level 30.
	/// </summary>
	public int GetCurrentLevelLimit() {
		return wugong.breakThroughStage * 10;
	}
	
	void OnEnable() {
	}
	
	public void Init(Wugong inWugong, WugongListItemControl listButtonControl) {
		wugong = inWugong;
		
		meetLimit = inWugong.limited;
		// Stamina costs are indexed by tier - 1, while the colour arrays below use tier directly.
		int staminaLeft = UniversalClass.playerData.stamina - WugongUtils.breakThroughStaminaCost[wugong.tier - 1];
		// At level 100 neither action is allowed. At the cap only breakthrough is allowed, and
		// only if stamina covers its cost; otherwise only levelling up is allowed.
		if (wugong.level >= 100) {
			this.breakThroughButton.interactable = false;
			this.levelUpButton.interactable = false;
		} else if (meetLimit) {
			if (staminaLeft < 0) {
				this.breakThroughButton.interactable = false;
			} else {				
				this.breakThroughButton.interactable = true;
			}
			this.levelUpButton.interactable = false;
		} else {
			this.breakThroughButton.interactable = false;
			this.levelUpButton.interactable = true;
		}
		LoaderImage.LoadWugongTypeImage(typeImage, wugong.type);
		
		currentListButtonControl = listButtonControl;
		previewLevel = inWugong.level;
		
		Color borderColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.borderColorTiers[wugong.tier], out borderColor);
		wugongBorderImage.color = borderColor;
		
		Color outlineColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.borderOutlineColorTiers[wugong.tier], out outlineColor);
		wugongBorderOutlineImage.effectColor = outlineColor;		
		
		Color bookColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(1), out bookColor);
		bookBackgroundImage.color = bookColor;
		
		clickText.text = "点击选择";
		
		foreach (Transform child in imageHolder.transform) {
            GameObject.Destroy(child.gameObject);
        }
		
		// Spacing tightens as the name grows: 2 characters use 4, 3 use 2, 4 use 1.35, and every
		// other length uses 1.
		if (wugong.name.Length == 2) {
			nameText.lineSpacing = 4f;
		} else if (wugong.name.Length == 3) {
			nameText.lineSpacing = 2f;
		} else if (wugong.name.Length == 4) {
			nameText.lineSpacing = 1.35f;
		} else if (wugong.name.Length == 5) {
			nameText.lineSpacing = 1f;
		} else {
			nameText.lineSpacing = 1f;
		}
		nameText.text = inWugong.name;		
		wugongLevelText.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);
		
		InitBookPickPanel();
		
		// Type 7 shows hp and mp bonuses and type 8 one growth bonus. Every other type shows
		// damage, qi and mp cost scaled by 1 + level × growth, truncated to int.
		switch (inWugong.type) {
			case 7:
				text1.text = "气血 +" + (wugong.hpUp + wugong.hpGrowth * wugong.level);
				text2.text = "内力 +" + (wugong.mpUp + wugong.mpGrowth * wugong.level);
				text3.text = string.Empty;
				break;
			case 8:
				text1.text = string.Empty;
				text2.text = "敏 +" + inWugong.shenfaGrowth * wugong.level;
				text3.text = string.Empty;
				break;
			default:
				text1.text = "伤害: " + (int)(wugong.damage * (1 + (wugong.level * WugongUtils.wugongDamageLevelGrowth)));
				text2.text = "真气: " + (int)(wugong.qi * (1 + (wugong.level * WugongUtils.wugongQiLevelGrowth)));
				text3.text = "耗内: " + (int)(wugong.mp * (1 + (wugong.level * WugongUtils.wugongMpLevelGrowth)));
				break;
		}
		
		// Resets the book slot to no book with tier 1, so reopening the panel for another wugong
		// carries nothing over.
		item1.Init(inWugong, 0);
		item1.number = 0;
		item1.tier = 1;
		item1.singleExp = 0;

		levelText.text = "等级:" + WugongUtils.getLevelName(inWugong.level);
		this.badChanceText.text = string.Empty;
		this.staminaCostText.text = string.Empty;
		// A capped wugong shows its breakthrough odds at once; otherwise the panel shows the
		// experience still needed.
		if (meetLimit) {
			PreviewBreakTrough();
		} else {
			expText.text = "下一级还需经验:" + WugongUtils.getWugongLevelUpLeft(inWugong);		
		}
		
		bookPickButton.onClick.RemoveAllListeners();
		// The pick list is rebuilt before each showing so it matches the current wugong.
		bookPickButton.onClick.AddListener(() => {
			InitBookPickPanel();
			bookPickPanelControl.gameObject.SetActive(true);
		});
				
		gameObject.SetActive(true);
	}	
	
	/// <summary>
	/// Gives the pick panel a callback that receives the chosen Item, or null to clear the choice.
	/// In both cases the old book image is destroyed, item1 is refilled, and the preview that
	/// matches meetLimit is rerun.
	/// </summary>
	public void InitBookPickPanel() {
		bookPickPanelControl.updateListContent(wugong, (Item pickItem) => {
			
			foreach (Transform child in imageHolder.transform) {
				GameObject.Destroy(child.gameObject);
			}
			
			if (pickItem == null) {
				pickedBookId = 0;
				this.item1.bookItem = null;
				item1.number = 0;
				item1.tier = 1;
				item1.singleExp = 0;
				item1.bookName.text = "请选择武学心得";
				clickText.text = "点击选择";
				this.item1.Init(wugong, 0);
				Color bookColor = new Color();
				ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(1), out bookColor);
				bookBackgroundImage.color = bookColor;
			} else {
				string path = LoaderImage.getItemImagePathByItem(pickItem);
				
				pickedBookId = pickItem.id;
				this.item1.bookItem = pickItem;				
				item1.tier = pickItem.tier;
				item1.singleExp = pickItem.exp;
				clickText.text = string.Empty;
				this.item1.Init(wugong, pickItem.id);
				Color bookColor = new Color();
				ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(pickItem.tier), out bookColor);
				bookBackgroundImage.color = bookColor;
				
				// Items without an image path fall back to the Book1 prefab.
				if (path.Equals(string.Empty)) {
					path = "ItemPrefabs/Book1";
				}
        		UnityEngine.Object resource = Resources.Load(path, typeof(GameObject));
        		GameObject itemImage = (GameObject)Instantiate(resource);

				// Parented under imageHolder, then reset to the holder's origin at unit scale.
				itemImage.transform.SetParent(imageHolder.transform);
				itemImage.transform.localPosition = Vector3.zero;
				itemImage.transform.localScale = Vector3.one;	
			}
			
			if (meetLimit) {
				PreviewBreakTrough();
			} else {
				PreviewChange();	
			}			
		});
	}
	
	public void PreviewChange() {
		
		// Total experience is book count × experience per book. With no book it is 0 and the level
		// stays.
		int totalExp = item1.number * item1.singleExp;
		int leftExp = totalExp;
		int newLevel = wugong.level;
		int newExp = wugong.exp;
		string expString = "下一级还需经验:-";
		if (wugong.limited) {
			expString = "下一级还需经验:0<color=#ff00ff>(需突破)</color>";
		} else {
			// Spends leftExp level by level up to the cap, crossing a level only when experience
			// strictly exceeds its requirement. Example: at 40 of 100 with 150 added, 90 remain at
			// the next level; adding exactly 60 instead stays put with 0 needed. Filling the last
			// level below the cap stops there at full experience and sets meetLimit.
			for (int i = newLevel; i < wugong.breakThroughStage * 10; i++) {
				int fullLevelExp = WugongUtils.GetLevelExp(wugong.tier, i, wugong.type);
				if (newExp + leftExp > fullLevelExp) {
					leftExp = leftExp - (fullLevelExp - newExp);
					if (i == wugong.breakThroughStage * 10 - 1) {
						expString = "下一级还需经验:0<color=#ff00ff>(需突破)</color>";
						newExp = fullLevelExp;
						meetLimit = true;
						break;
					}
					newExp = 0;
					newLevel = i + 1;
					continue;
				} else {
					newExp = newExp + leftExp;
					expString = "下一级还需经验:" + (fullLevelExp - newExp);
					meetLimit = false;
					break;
				}
			}
		}
		
		previewLevel = newLevel;
		
		switch (wugong.type) {
			case 7:
				text1.text = "气血 +" + (wugong.hpUp + (wugong.hpGrowth * wugong.level)) + " -> " + " +" + (wugong.hpUp + (wugong.hpGrowth * newLevel));
				text2.text = "内力 +" + (wugong.mpUp + (wugong.mpGrowth * wugong.level)) + " -> " + " +" + (wugong.mpUp + (wugong.mpGrowth * newLevel));
				text3.text = string.Empty;
				break;
			case 8:
				text1.text = string.Empty;
				text2.text = "敏 +" + wugong.shenfaGrowth * wugong.level + " -> " + " +" + wugong.shenfaGrowth * newLevel;
				text3.text = string.Empty;
				break;
			default:
				text1.text = "伤害: " + (int)(wugong.damage * (1 + (wugong.level * WugongUtils.wugongDamageLevelGrowth))) + " -> " + (int)(wugong.damage * (1 + (newLevel * WugongUtils.wugongDamageLevelGrowth)));
				text2.text = "真气: " + (int)(wugong.qi * (1 + (wugong.level * WugongUtils.wugongQiLevelGrowth))) + " -> " + (int)(wugong.qi * (1 + (newLevel * WugongUtils.wugongQiLevelGrowth)));
				text3.text = "耗内: " + (int)(wugong.mp * (1 + (wugong.level * WugongUtils.wugongMpLevelGrowth))) + " -> " + (int)(wugong.mp * (1 + (newLevel * WugongUtils.wugongMpLevelGrowth)));
				break;
		}
		
		levelText.text = "等级:" + WugongUtils.getLevelName(wugong.level) + " ->  " + WugongUtils.getLevelName(newLevel);
		expText.text = expString;
	}
	
	public void CommitChange() {	
		// Uses the same total as PreviewChange; levelUpWugong does the actual levelling.
		int totalExp = item1.number * item1.singleExp;
		PlayerData playerData = UniversalClass.playerData;
		WugongUtils.levelUpWugong(wugong, totalExp, playerData);		
		playerData.MinusItem(item1.bookItem, item1.number);
		
		// meetLimit is whatever the last preview or Init left, so the label follows the preview
		// that was shown. The bottleneck label keeps the first two characters of the two-line
		// level text.
		if (meetLimit) {
			string meetLimitNote = WugongUtils.getTwoLinesWugongLevel(wugong.level).Substring(0, 2) + "瓶颈";
			currentListButtonControl.wugongLevel.text = ColorPicker.getRichTextWithColor(meetLimitNote, ColorPicker.colorDamageRed);
		} else {
			currentListButtonControl.wugongLevel.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);
		}
		
		loaderWugong.detailController.SetupWugong(wugong, playerData, new PlayerCaculatedStatus(playerData), currentListButtonControl, null);
		// Only an equipped neigong or qinggong slot is refreshed, and the checks stop at the first
		// match.
		if (playerData.equippedNeigong != null && wugong.id == playerData.equippedNeigong.id) {
			mainSceneSystem.neigongController.UpdateSlotInfo();
		} else if (playerData.equippedQinggong != null && wugong.id == playerData.equippedQinggong.id) {
			mainSceneSystem.qinggongController.UpdateSlotInfo();
		}
		
		taskManager.UpdateTaskStatus("12,1");
		gameObject.SetActive(false);		
	}
	
	public void BreakThrough() {
		// Recomputes the odds, which also refreshes the preview texts. result[0] is the success
		// chance and result[1] the bad-outcome chance, both in percent.
		float[] result = PreviewBreakTrough();
		string afterBreakthroughNote = string.Empty;
		
		// The roll runs from 0 to 999, so percentages are scaled by 10: a 45.5% chance succeeds on
		// rolls 0 to 454.
		int roll = UnityEngine.Random.Range(0, 1000);
		if (roll < result[0] * 10) {	// successful breakthrough		
			audioSource.PlayOneShot(LoaderSound.LoadBreakthroughSound(true));
			// Finds the current stage in the tier's stage list and moves to the next entry. The
			// last entry has no successor, so the stage stays.
			for (int i = 0; i < WugongUtils.wugongBreakthroughLimit[wugong.tier - 1].Length; i++) {
				if (i < WugongUtils.wugongBreakthroughLimit[wugong.tier - 1].Length - 1 && wugong.breakThroughStage == WugongUtils.wugongBreakthroughLimit[wugong.tier - 1][i]) {					
					wugong.breakThroughStage = WugongUtils.wugongBreakthroughLimit[wugong.tier - 1][i + 1];
					break;					
				}			
			}			
			wugong.limited = false;
			wugong.exp = 0;
			wugong.level = wugong.level + 1;
			
			currentListButtonControl.wugongLevel.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);
			loaderWugong.detailController.SetupWugong(wugong, UniversalClass.playerData, new PlayerCaculatedStatus(UniversalClass.playerData), currentListButtonControl, null);
			afterBreakthroughNote = ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.colorWhite) + ColorPicker.getRichTextWithColor("突破成功", ColorPicker.colorGreenHp);
		} else {													// failed breakthrough
			audioSource.PlayOneShot(LoaderSound.LoadBreakthroughSound(false));
			bool isBadThrough = false;
			if (result[1] > 0)
				isBadThrough = roll < (result[0] + result[1]) * 10;
			if (isBadThrough) {
				// The upper bound is excluded for ints, so 0, 1 or 2 levels are lost.
				int cut = UnityEngine.Random.Range(0, 3);
				wugong.level = wugong.level - cut;
				wugong.exp = 0;
				wugong.limited = false;
				afterBreakthroughNote = "突破时走火入魔，倒退 " + cut + " 层";
				currentListButtonControl.wugongLevel.text = WugongUtils.getTwoLinesWugongLevel(wugong.level);
				loaderWugong.detailController.SetupWugong(wugong, UniversalClass.playerData, new PlayerCaculatedStatus(UniversalClass.playerData), currentListButtonControl, null);
			} else {
				afterBreakthroughNote = ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.colorWhite) + "突破失败";
			}
		}
		
		// Books and stamina are spent whatever the outcome.
		if (this.item1.bookItem != null && this.item1.number != 0) {
			UniversalClass.playerData.MinusItem(item1.bookItem, item1.number);
		}
		
		UniversalClass.playerData.stamina = UniversalClass.playerData.stamina - WugongUtils.breakThroughStaminaCost[wugong.tier - 1];
		this.staminaDisplayControl.UpdateStaminaInstantly();
		mainSceneSystem.DisplayFloatingText(afterBreakthroughNote, 0.2f);
		
		if (UniversalClass.playerData.equippedNeigong != null && wugong.id == UniversalClass.playerData.equippedNeigong.id) {
			mainSceneSystem.neigongController.UpdateSlotInfo();
		} else if (UniversalClass.playerData.equippedQinggong != null && wugong.id == UniversalClass.playerData.equippedQinggong.id) {
			mainSceneSystem.qinggongController.UpdateSlotInfo();
		}
		
		taskManager.UpdateTaskStatus("13,1");
		gameObject.SetActive(false);
	}
	
	public float[] PreviewBreakTrough() {		
		switch (wugong.type) {
			case 7:
				text1.text = "气血 +" + (wugong.hpUp + (wugong.hpGrowth * wugong.level)) + " -> " + " +" + (wugong.hpUp + (wugong.hpGrowth * (wugong.level + 1)));
				text2.text = "内力 +" + (wugong.mpUp + (wugong.mpGrowth * wugong.level)) + " -> " + " +" + (wugong.mpUp + (wugong.mpGrowth * (wugong.level + 1)));
				text3.text = string.Empty;
				break;
			case 8:
				text1.text = string.Empty;
				text2.text = "敏 +" + wugong.shenfaGrowth * wugong.level + " -> " + " +" + wugong.shenfaGrowth * (wugong.level + 1);
				text3.text = string.Empty;
				break;
			default:
				text1.text = "伤害: " + (int)(wugong.damage * (1 + (wugong.level * WugongUtils.wugongDamageLevelGrowth))) + " -> " + (int)(wugong.damage * (1 + ((wugong.level + 1) * WugongUtils.wugongDamageLevelGrowth)));
				text2.text = "真气: " + (int)(wugong.qi * (1 + (wugong.level * WugongUtils.wugongQiLevelGrowth))) + " -> " + (int)(wugong.qi * (1 + ((wugong.level + 1) * WugongUtils.wugongQiLevelGrowth)));
				text3.text = "耗内: " + (int)(wugong.mp * (1 + (wugong.level * WugongUtils.wugongMpLevelGrowth))) + " -> " + (int)(wugong.mp * (1 + ((wugong.level + 1) * WugongUtils.wugongMpLevelGrowth)));
				break;
		}
		
		levelText.text = "等级:" + WugongUtils.getLevelName(wugong.level) + " ->  " + WugongUtils.getLevelName(wugong.level + 1);
		
		// The tier's base chance drops by 2 per stage below 6, and from stage 6 by 10 plus 5 per
		// stage past 6. Example: base 60 at stage 7 gives 45.
		float winChance = WugongUtils.breakThroughBaseChance[wugong.tier - 1];
		if (wugong.breakThroughStage < 6) {
			winChance = winChance - (wugong.breakThroughStage * 2);
		} else {
			winChance = winChance - 10f - ((wugong.breakThroughStage - 6) * 5);
		}
		
		float bookBonus = WugongUtils.GetBookBreakThroughRateUp(item1.tier, item1.number, wugong.tier);
		
		winChance = winChance + bookBonus;
		
		float characterBonus = 0;		
		int wuxing = UniversalClass.playerData.wuxing;
		// Each wuxing point adds 0.2, so values of 100 and above both give 20.
		if (wuxing > 100) {
			characterBonus = 20;
		} else {
			characterBonus = 0.2f * wuxing;		
		}
		
		winChance = winChance + characterBonus;
		
		winChance = winChance > 100 ? 100 : winChance;
		
		// Stages above 5 add (stage - 5) × tier, so stage 7 at tier 3 gives 6. This is trimmed so
		// the two chances together do not exceed 100, and it is 0 once success reaches 100.
		float badChance = wugong.breakThroughStage > 5 ? (wugong.breakThroughStage - 5) * wugong.tier * 1f : 0f;
		
		if (winChance + badChance >= 100) {
			badChance = winChance >= 100 ? 0 : 100 - winChance;
		}
		
		if (badChance > 0) {
			badChanceText.text = "走火入魔率: " + badChance + "%";
		} else {
			this.badChanceText.text = string.Empty;
		}
		
		expText.text = "突破成功率:" + winChance.ToString("F1") + "%";
		
		// This affects only the shown text; Init gates the breakthrough button on the same check.
		int staminaLeft = UniversalClass.playerData.stamina - WugongUtils.breakThroughStaminaCost[wugong.tier - 1];
		if (staminaLeft < 0) {
			this.staminaCostText.text = "剩余体力不足";
		} else {
			this.staminaCostText.text = "体力: " + UniversalClass.playerData.stamina + " -> " + staminaLeft;
		}
		
		return new float[2] {winChance, badChance};
	}
}
