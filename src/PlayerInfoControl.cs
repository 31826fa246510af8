/*
 * Fills a character info panel from UniversalClass.playerData: name, head image, titles, derived
 * stats from PlayerCaculatedStatus, attribute totals with bonuses, work ranks and active effects.
 * getStaticEffects rebuilds wugongEffectMap by merging effects from neigong, qinggong, each
 * equipped wugong, four item slots and three titles through the updateWugongEffectMap overloads.
 * The Wugong overload also appends skill-effect wugongs to skillEffectWugongList, which
 * updateStatus resets just before, so that reset must stay ahead of getStaticEffects. The merged
 * effects then go to UpdateEffectUI and effectsLoader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoControl : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void updateStatus()
	{
		PlayerData myPlayerData = UniversalClass.playerData;
		PlayerCaculatedStatus myPlayerCaculatedStatus = new PlayerCaculatedStatus(myPlayerData);
		this.skillEffectWugongList = new List<Wugong>();
		this.textName.text = string.Empty + myPlayerData.name;
		int headIndex = UniversalClass.playerData.imageIndex;
		if (UniversalClass.playerData.genderF)
		{
			// Female characters use imageIndex plus 4, e.g. 1 becomes 5.
			headIndex += 4;
		}
		LoaderImage.LoadUserHeadImage(this.headImage, headIndex);
		this.textRep.text = "声望: " + myPlayerData.reputation;
		this.textMenpai.text = "门派: " + myPlayerData.menPaiName;
		this.updateInfoTitleText(DatabaseTitle.LoadTitleJson(myPlayerData.title1), DatabaseTitle.LoadTitleJson(myPlayerData.title2), DatabaseTitle.LoadTitleJson(myPlayerData.title3));
		Dictionary<int, WugongEffect> staticEffects = this.getStaticEffects(myPlayerData);
		Debug.Log("effect map size " + staticEffects.Count);
		// Effects are listed in the dictionary's enumeration order.
		this.UpdateEffectUI(staticEffects.Values.ToList<WugongEffect>());
		this.effectsLoader.updateEffectMap(staticEffects);
		this.effectsLoader.updateEffectList(this.skillEffectWugongList);
		// Each total is base plus bonus. The bonus is shown in brackets only when positive, e.g.
		// bili 30 with biliUp 5 shows "35 (+5)".
		int biliTotal = myPlayerCaculatedStatus.bili + myPlayerCaculatedStatus.biliUp;
		int qiliTotal = myPlayerCaculatedStatus.qili + myPlayerCaculatedStatus.qiliUp;
		int genguTotal = myPlayerCaculatedStatus.gengu + myPlayerCaculatedStatus.genguUp;
		int wuxingTotal = myPlayerCaculatedStatus.wuxing + myPlayerCaculatedStatus.wuxingUp;
		int shenfaTotal = myPlayerCaculatedStatus.shenfa + myPlayerCaculatedStatus.shenfaUp;
		int quanzhangTotal = myPlayerCaculatedStatus.quanzhang + myPlayerCaculatedStatus.quanzhangUp;
		int zhituiTotal = myPlayerCaculatedStatus.zhitui + myPlayerCaculatedStatus.zhituiUp;
		int daofaTotal = myPlayerCaculatedStatus.daofa + myPlayerCaculatedStatus.daofaUp;
		int jianfaTotal = myPlayerCaculatedStatus.jianfa + myPlayerCaculatedStatus.jianfaUp;
		int qimenTotal = myPlayerCaculatedStatus.qimen + myPlayerCaculatedStatus.qimenUp;
		int anqiTotal = myPlayerCaculatedStatus.anqi + myPlayerCaculatedStatus.anqiUp;
		int hp = myPlayerCaculatedStatus.hp;
		int mp = myPlayerCaculatedStatus.mp;
		if (myPlayerData.genderF)
		{
			this.textGender.text = "性别: 女";
		}
		else
		{
			this.textGender.text = "性别: 男";
		}
		this.textHp.text = "气血: " + hp;
		this.textMp.text = "内力: " + mp;
		// Rates are fractions scaled by 100 and truncated by the int cast, so 0.257 shows 25.
		this.textShield.text = string.Concat(new object[]
		{
			"三路减伤: ",
			(int)(myPlayerCaculatedStatus.defRates[0] * 100f),
			"/",
			(int)(myPlayerCaculatedStatus.defRates[1] * 100f),
			"/",
			(int)(myPlayerCaculatedStatus.defRates[2] * 100f),
			" %"
		});
		this.textShieldParry.text = string.Concat(new object[]
		{
			"三路闪避: ",
			(int)(myPlayerCaculatedStatus.dodgeRates[0] * 100f),
			"/",
			(int)(myPlayerCaculatedStatus.dodgeRates[1] * 100f),
			"/",
			(int)(myPlayerCaculatedStatus.dodgeRates[2] * 100f),
			" %"
		});
		this.textMelee.text = "每秒回内: " + myPlayerCaculatedStatus.mpGen;
		// Cooldown reduction uses total shenfa, bonus included, and shows one decimal place.
		this.textMagic.text = "冷却降低: " + (WugongUtils.GetCDReduceFromShenfa(shenfaTotal) * 100f).ToString("F1") + "%";
		this.textDodge.text = "挂机效率: " + myPlayerData.speed + "%";
		this.textCritical.text = "基础暴击: " + (myPlayerCaculatedStatus.criticalRate * 100f).ToString("F1") + "%";
		this.textBili.text = "勇: " + biliTotal + ((myPlayerCaculatedStatus.biliUp > 0) ? (" (+" + myPlayerCaculatedStatus.biliUp + ")") : string.Empty);
		this.textQili.text = "义: " + qiliTotal + ((myPlayerCaculatedStatus.qiliUp > 0) ? (" (+" + myPlayerCaculatedStatus.qiliUp + ")") : string.Empty);
		this.textGengu.text = "仁: " + genguTotal + ((myPlayerCaculatedStatus.genguUp > 0) ? (" (+" + myPlayerCaculatedStatus.genguUp + ")") : string.Empty);
		this.textWuxing.text = "智: " + wuxingTotal + ((myPlayerCaculatedStatus.wuxingUp > 0) ? (" (+" + myPlayerCaculatedStatus.wuxingUp + ")") : string.Empty);
		this.textShenfa.text = "敏: " + shenfaTotal + ((myPlayerCaculatedStatus.shenfaUp > 0) ? (" (+" + myPlayerCaculatedStatus.shenfaUp + ")") : string.Empty);
		this.textQuanzhang.text = "拳掌: " + quanzhangTotal + ((myPlayerCaculatedStatus.quanzhangUp > 0) ? (" (+" + myPlayerCaculatedStatus.quanzhangUp + ")") : string.Empty);
		this.textZhitui.text = "指腿: " + zhituiTotal + ((myPlayerCaculatedStatus.zhituiUp > 0) ? (" (+" + myPlayerCaculatedStatus.zhituiUp + ")") : string.Empty);
		this.textDaofa.text = "刀法: " + daofaTotal + ((myPlayerCaculatedStatus.daofaUp > 0) ? (" (+" + myPlayerCaculatedStatus.daofaUp + ")") : string.Empty);
		this.textJianfa.text = "剑法: " + jianfaTotal + ((myPlayerCaculatedStatus.jianfaUp > 0) ? (" (+" + myPlayerCaculatedStatus.jianfaUp + ")") : string.Empty);
		this.textQimen.text = "枪棍: " + qimenTotal + ((myPlayerCaculatedStatus.qimenUp > 0) ? (" (+" + myPlayerCaculatedStatus.qimenUp + ")") : string.Empty);
		this.textAnqi.text = "暗器: " + anqiTotal + ((myPlayerCaculatedStatus.anqiUp > 0) ? (" (+" + myPlayerCaculatedStatus.anqiUp + ")") : string.Empty);
		this.textCook.text = this.getWorkDisplay(myPlayerData, 1);
		this.textActor.text = this.getWorkDisplay(myPlayerData, 2);
		this.textFisher.text = this.getWorkDisplay(myPlayerData, 3);
		this.textPostman.text = this.getWorkDisplay(myPlayerData, 4);
	}

	public void updateInfoTitleText(Title title1, Title title2, Title title3)
	{
		string text = string.Empty;
		if (title1 != null)
		{
			// Titles with id 24 or below join the next title with "的", others with a space; titles
			// 2 and 3 are appended with no separator. Null titles are skipped, so all null gives
			// empty text.
			if (title1.id <= 24)
			{
				text = title1.name + "的";
			}
			else
			{
				text = title1.name + " ";
			}
		}
		if (title2 != null)
		{
			text += title2.name;
		}
		if (title3 != null)
		{
			text += title3.name;
		}
		this.textTitles.text = text;
	}

	public string getWorkDisplay(PlayerData playerData, int workType)
	{
		string result = string.Empty;
		switch (workType)
		{
		// Types 1 to 4 read biliWorkExp, genguWorkExp, qiliWorkExp and shenfaWorkExp; any other
		// type returns an empty string.
		case 1:
			result = "厨师: " + this.getWorkTierName(playerData.biliWorkExp) + " (" + playerData.biliWorkExp + ")";
			break;
		case 2:
			result = "艺人: " + this.getWorkTierName(playerData.genguWorkExp) + " (" + playerData.genguWorkExp + ")";
			break;
		case 3:
			result = "渔夫: " + this.getWorkTierName(playerData.qiliWorkExp) + " (" + playerData.qiliWorkExp + ")";
			break;
		case 4:
			result = "邮差: " + this.getWorkTierName(playerData.shenfaWorkExp) + " (" + playerData.shenfaWorkExp + ")";
			break;
		}
		return result;
	}

	public string getWorkTierName(int exp)
	{
		// A tier outside 1 to 5 keeps this first label.
		string result = "入门";
		switch (UtilsPlayer.getWorkTier(exp))
		{
		case 1:
			result = "入门";
			break;
		case 2:
			result = "初学";
			break;
		case 3:
			result = "熟练";
			break;
		case 4:
			result = "精通";
			break;
		case 5:
			result = "顶级";
			break;
		}
		return result;
	}

	public void UpdateEffectUI(List<WugongEffect> effects)
	{
		foreach (Transform child in this.effectHolder.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		for (int i = 0; i < effects.Count; i++)
		{
			GameObject effectImage = UnityEngine.Object.Instantiate<GameObject>(this.effectImagePrefab, Vector3.zero, Quaternion.identity);
			EffectListImageControl effectControl = effectImage.GetComponent<EffectListImageControl>();
			effectControl.nameText.text = effects[i].fullName + effects[i].displayLevel;
			string effectColorFromScale = ColorPicker.GetEffectColorFromScale(effects[i].displayLevel, effects[i].maxLevel);
			Color color = default(Color);
			ColorUtility.TryParseHtmlString(effectColorFromScale, out color);
			effectControl.nameText.color = color;
			effectControl.image.color = color;
			// Passing false keeps the prefab's local layout under the holder instead of its world
			// position.
			effectImage.transform.SetParent(this.effectHolder.transform, false);
		}
	}

	public Dictionary<int, WugongEffect> getStaticEffects(PlayerData playerData)
	{
		// A new map on each call, so effects never carry over between updates.
		this.wugongEffectMap = new Dictionary<int, WugongEffect>();
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedNeigong);
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedQinggong);
		for (int i = 0; i < playerData.equippedWugongList.Count; i++)
		{
			this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedWugongList[i]);
		}
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedWeaponItem);
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedArmorItem1);
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedArmorItem2);
		this.updateWugongEffectMap(this.wugongEffectMap, playerData.equippedSpecialItem);
		this.updateWugongEffectMap(this.wugongEffectMap, DatabaseTitle.LoadTitleJson(playerData.title1));
		this.updateWugongEffectMap(this.wugongEffectMap, DatabaseTitle.LoadTitleJson(playerData.title2));
		this.updateWugongEffectMap(this.wugongEffectMap, DatabaseTitle.LoadTitleJson(playerData.title3));
		return this.wugongEffectMap;
	}

	public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Wugong wugong)
	{
		if (wugong != null && wugong.staticEffect.Count > 0)
		{
			for (int i = 0; i < wugong.staticEffect.Count; i++)
			{
				// Only effects whose required wugong level has been reached count.
				if (wugong.staticEffect[i].getWugongLevel <= wugong.level)
				{
					if (map.ContainsKey(wugong.staticEffect[i].id))
					{
						int storedLevel = map[wugong.staticEffect[i].id].displayLevel;
						int addedLevel = wugong.staticEffect[i].displayLevel;
						int maxLevel = wugong.staticEffect[i].maxLevel;
						// Stacked levels are capped at the incoming effect's maxLevel, e.g. 3 + 4
						// with max 5 gives 5.
						map[wugong.staticEffect[i].id].displayLevel = ((storedLevel + addedLevel >= maxLevel) ? maxLevel : (storedLevel + addedLevel));
					}
					else
					{
						// The first source of an id stores a new WugongEffect built from it; later
						// sources only change its displayLevel.
						WugongEffect value = new WugongEffect(wugong.staticEffect[i]);
						map[wugong.staticEffect[i].id] = value;
					}
				}
			}
		}
		// A wugong with any skill effects is collected whatever its level.
		if (wugong != null && wugong.skillEffect.Count > 0)
		{
			this.skillEffectWugongList.Add(wugong);
		}
	}

	public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Item item)
	{
		// Item effects have no level gate; they are merged with the same capped stacking.
		if (item != null && item.effects.Count > 0)
		{
			for (int i = 0; i < item.effects.Count; i++)
			{
				if (map.ContainsKey(item.effects[i].id))
				{
					Debug.Log(item.effects[i].name);
					int storedLevel = map[item.effects[i].id].displayLevel;
					int addedLevel = item.effects[i].displayLevel;
					int maxLevel = item.effects[i].maxLevel;
					Debug.Log("preLevel:" + storedLevel);
					Debug.Log("addLevel:" + addedLevel);
					Debug.Log("maxLevel:" + maxLevel);
					map[item.effects[i].id].displayLevel = ((storedLevel + addedLevel >= maxLevel) ? maxLevel : (storedLevel + addedLevel));
					Debug.Log(map[item.effects[i].id].displayLevel);
				}
				else
				{
					WugongEffect value = new WugongEffect(item.effects[i]);
					map[item.effects[i].id] = value;
				}
			}
		}
	}

	public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Title title)
	{
		if (title == null)
		{
			return;
		}
		if (title != null && title.effectList.Count > 0)
		{
			for (int i = 0; i < title.effectList.Count; i++)
			{
				if (map.ContainsKey(title.effectList[i].id))
				{
					int storedLevel = map[title.effectList[i].id].displayLevel;
					int addedLevel = title.effectList[i].displayLevel;
					int maxLevel = title.effectList[i].maxLevel;
					map[title.effectList[i].id].displayLevel = ((storedLevel + addedLevel >= maxLevel) ? maxLevel : (storedLevel + addedLevel));
				}
				else
				{
					WugongEffect value = new WugongEffect(title.effectList[i]);
					map[title.effectList[i].id] = value;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilt by getStaticEffects and returned to updateStatus.
	/// </summary>
	private Dictionary<int, WugongEffect> wugongEffectMap;

	public LoaderAllEffects effectsLoader;

	public Text textName;

	public Text textRep;

	public Text textGender;

	public Text textTitles;

	public Text textHp;

	public Text textMp;

	public Text textMenpai;

	public Text textShield;

	public Text textShieldParry;

	public Text textDodge;

	public Text textCritical;

	public Text textMelee;

	public Text textMagic;

	public Text textBili;

	public Text textQili;

	public Text textGengu;

	public Text textWuxing;

	public Text textShenfa;

	public Text textQuanzhang;

	public Text textZhitui;

	public Text textDaofa;

	public Text textJianfa;

	public Text textQimen;

	public Text textAnqi;

	public Text textCook;

	public Text textActor;

	public Text textFisher;

	public Text textPostman;

	public Text effectList;

	public GameObject effectImagePrefab;

	public GameObject effectHolder;

	public Image headImage;

	/// <summary>
	/// Reset by updateStatus and filled by the Wugong overload of updateWugongEffectMap.
	/// </summary>
	private List<Wugong> skillEffectWugongList;
}
