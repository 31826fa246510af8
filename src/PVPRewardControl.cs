/*
 * Runs the PVP reward panel. StartLoot parses a loot box's possibleTrophys string into Trophy
 * entries and starts StartRoll, which previews them in turn every 0.25 seconds. It also wires the
 * confirm button to draw rewards by weighted chance, credit them through RedeemTrophy and reveal
 * them one by one in DisplayRewards. StartLoot fills the shared possibleTrophys list that
 * StartRoll and GetRandomTrophy read, so it must run first. StartRoll is started by name so
 * StopRoll, confirm and cancel can stop it by the same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPRewardControl : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// StopCoroutine with a string only stops coroutines started with that same string, which is
	/// how StartLoot starts StartRoll.
	/// </summary>
	public void StopRoll()
	{
		StopCoroutine("StartRoll");
	}

	public void Init(int score, LootBox lootBox)
	{
		this.rewardScore.text = score.ToString();
		// The tier name is read at tier-1 but the colour at tier, so tier 1 uses name entry 0 and
		// colour entry 1; tier must be at least 1.
		this.rewardTierString.text = ColorPicker.getRichTextWithColor(lootBox.name + "(" + DatabaseItem.lootBoxTierName[lootBox.tier - 1] + ")", ColorPicker.tierTextColor[lootBox.tier]);
	}

	public void StartLoot(LootBox lootBox, LootBox weekBox)
	{
		// Stops an earlier roll first, so calling StartLoot again does not leave two rolls
		// running.
		StopCoroutine("StartRoll");
		this.weekScoreObj.SetActive(true);
		this.weekTierObj.SetActive(true);
		// There are three modes: only a week box (daily reward shown as 0), only a daily box (week
		// labels hidden), or both.
		if (lootBox == null)
		{
			this.rewardScore.text = "0";
			this.rewardTierString.text = "无";
		}
		else if (weekBox == null)
		{
			this.weekScoreObj.SetActive(false);
			this.weekTierObj.SetActive(false);
		}
		// The preview list comes from the daily box when there is one, else from the week box;
		// week draws reparse the week box later in GetRandomWeekTrophy.
		this.possibleTrophys = new List<Trophy>();
		string trophyText = string.Empty;
		if (lootBox != null)
		{
			trophyText = lootBox.possibleTrophys;
		}
		else
		{
			trophyText = weekBox.possibleTrophys;
		}
		if (trophyText != null && trophyText.Length > 0)
		{
			// Entries are comma-separated, each as
			// type/deltaValue/entryId/displayString/possibility, e.g. "16/5/20/x/30". Each entry
			// needs five slash parts, and a field that fails to parse stays 0.
			string[] entries = trophyText.Split(new char[]
			{
				','
			});
			for (int i = 0; i < entries.Length; i++)
			{
				Trophy trophy = new Trophy();
				string[] parts = entries[i].Split(new char[]
				{
					'/'
				});
				int.TryParse(parts[0], out trophy.type);
				int.TryParse(parts[1], out trophy.deltaValue);
				int.TryParse(parts[2], out trophy.entryId);
				trophy.displayString = parts[3];
				int.TryParse(parts[4], out trophy.possibility);
				this.possibleTrophys.Add(trophy);
			}
		}
		this.shineObject.SetActive(false);
		this.confirmButton.interactable = true;
		// Cancel stays disabled until DisplayRewards finishes and enables it again.
		this.cancelButton.interactable = false;
		// Old listeners are removed so repeated StartLoot calls do not stack handlers; the closure
		// captures this call's lootBox and weekBox.
		this.confirmButton.onClick.RemoveAllListeners();
		this.confirmButton.onClick.AddListener(delegate()
		{
			// Disabling confirm at once limits each StartLoot to one draw.
			this.confirmButton.interactable = false;
			StopCoroutine("StartRoll");
			// Both boxes give 4 draws (1 daily and 3 week), a week box only gives 3, and a daily
			// box only gives 1.
			int drawCount = 4;
			if (lootBox == null)
			{
				drawCount = 3;
			}
			else if (weekBox == null)
			{
				drawCount = 1;
			}
			string[] displayStrings = new string[drawCount];
			Trophy[] trophies = new Trophy[drawCount];
			int[] randomValues = new int[drawCount];
			for (int j = 0; j < drawCount; j++)
			{
				Trophy drawnTrophy = new Trophy();
				// With both boxes, the first draw comes from the daily list and the rest from the
				// week box.
				if (weekBox == null)
				{
					drawnTrophy = this.GetRandomTrophy();
				}
				else if (lootBox == null)
				{
					drawnTrophy = this.GetRandomWeekTrophy(weekBox);
				}
				else if (j == 0)
				{
					drawnTrophy = this.GetRandomTrophy();
				}
				else
				{
					drawnTrophy = this.GetRandomWeekTrophy(weekBox);
				}
				int randomValue = 0;
				string displayString = string.Empty;
				if (drawnTrophy.type == 16 || drawnTrophy.type == Trophy.T_S)
				{
					// For type 16 and T_S, deltaValue and entryId are an inclusive minimum and
					// maximum. Range's max is exclusive, hence +1, so 5 and 20 gives 5 to 20. Item
					// draws keep randomValue 0.
					randomValue = UnityEngine.Random.Range(drawnTrophy.deltaValue, drawnTrophy.entryId + 1);
					randomValues[j] = randomValue;
					if (drawnTrophy.type == 16)
					{
						displayString = "获得 " + ColorPicker.getRichTextWithColor("元宝 x " + randomValue, ColorPicker.getColorFromTier(5));
					}
					else
					{
						displayString = "获得 " + ColorPicker.getRichTextWithColor("铜钱 x " + randomValue, ColorPicker.getColorFromTier(1));
					}
				}
				else
				{
					Item item = DatabaseItem.LoadItemFromIdNumber(drawnTrophy.entryId, drawnTrophy.deltaValue);
					displayString = "获得 " + ColorPicker.getRichTextWithColor(item.name + " x " + item.number, ColorPicker.getColorFromTier(item.tier));
				}
				displayStrings[j] = displayString;
				trophies[j] = drawnTrophy;
				// Rewards are credited here, before the reveal animation starts.
				this.RedeemTrophy(drawnTrophy, randomValue);
			}
			// The tier passed on sets the closing gold bonus in DisplayRewards.
			if (lootBox == null)
			{
				StartCoroutine(this.DisplayRewards(trophies, displayStrings, randomValues, weekBox.tier));
			}
			else
			{
				StartCoroutine(this.DisplayRewards(trophies, displayStrings, randomValues, lootBox.tier));
			}
		});
		this.cancelButton.onClick.RemoveAllListeners();
		this.cancelButton.onClick.AddListener(delegate()
		{
			StopCoroutine("StartRoll");
			this.rewardPanel.SetActive(false);
		});
		StartCoroutine("StartRoll");
	}

	public IEnumerator StartRoll()
	{
		int index = 0;
		// The loop sound starts at half volume; DisplayRewards stops it and resets the volume to
		// 1.
		this.rollingLoopAudioSource.volume = 0.5f;
		this.rollingLoopAudioSource.Play();
		if (this.possibleTrophys == null || this.possibleTrophys.Count == 0)
		{
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			// This loop has no exit and ends only when the coroutine is stopped by name.
			for (;;)
			{
				if (index == this.possibleTrophys.Count)
				{
					index = 0;
				}
				int randomValue = 0;
				if (this.possibleTrophys[index].type == 16 || this.possibleTrophys[index].type == Trophy.T_S)
				{
					// Previews roll an amount in the same range a real draw would use.
					randomValue = UnityEngine.Random.Range(this.possibleTrophys[index].deltaValue, this.possibleTrophys[index].entryId + 1);
				}
				this.UpdateRollUI(this.possibleTrophys[index], randomValue);
				yield return new WaitForSeconds(0.25f);
				index++;
			}
		}
		yield break;
	}

	public void UpdateRollUI(Trophy trophy, int randomValue)
	{
		// Clears the previous image; Destroy takes effect at the end of the frame.
		foreach (Transform child in this.imageHolder.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		Color color = default(Color);
		int tier = 1;
		string prefabPath = string.Empty;
		// Types other than T_ITEM, 16 and T_S keep tier 1 and an empty path, so they show the
		// Book1 image and leave rewardText unchanged.
		if (trophy.type == Trophy.T_ITEM)
		{
			Item item = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
			tier = item.tier;
			prefabPath = LoaderImage.getItemImagePathByItem(item);
			this.rewardText.text = ColorPicker.getRichTextWithColor(item.name + " x " + item.number, ColorPicker.getColorFromTier(tier));
		}
		else if (trophy.type == 16)
		{
			tier = 5;
			prefabPath = "ItemPrefabs/Product4";
			// The image depends on deltaValue (the range minimum), not on the rolled amount: 10
			// gives Product5, and 51 or more falls back to Product4.
			if (trophy.deltaValue < 6)
			{
				tier = 5;
				prefabPath = "ItemPrefabs/Product4";
			}
			else if (trophy.deltaValue < 21)
			{
				tier = 5;
				prefabPath = "ItemPrefabs/Product5";
			}
			else if (trophy.deltaValue < 51)
			{
				tier = 5;
				prefabPath = "ItemPrefabs/Product6";
			}
			this.rewardText.text = ColorPicker.getRichTextWithColor("元宝 x " + randomValue, ColorPicker.getColorFromTier(tier));
		}
		else if (trophy.type == Trophy.T_S)
		{
			tier = 1;
			prefabPath = "ItemPrefabs/Product1";
			// For example 100 gives Product2, while 301 or more falls back to Product1.
			if (trophy.deltaValue < 51)
			{
				tier = 1;
				prefabPath = "ItemPrefabs/Product1";
			}
			else if (trophy.deltaValue < 151)
			{
				tier = 1;
				prefabPath = "ItemPrefabs/Product2";
			}
			else if (trophy.deltaValue < 301)
			{
				tier = 1;
				prefabPath = "ItemPrefabs/Product3";
			}
			this.rewardText.text = ColorPicker.getRichTextWithColor("铜钱 x " + randomValue, ColorPicker.getColorFromTier(tier));
		}
		string colorFromTier = ColorPicker.getColorFromTier(tier);
		ColorUtility.TryParseHtmlString(colorFromTier, out color);
		this.imageHolder.GetComponent<Image>().color = color;
		if (prefabPath.Equals(string.Empty))
		{
			prefabPath = "ItemPrefabs/Book1";
		}
		GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
		GameObject rewardImage = UnityEngine.Object.Instantiate<GameObject>(prefab);
		rewardImage.transform.SetParent(this.imageHolder.transform);
		rewardImage.transform.localPosition = Vector3.zero;
		rewardImage.transform.localScale = Vector3.one;
		// Being the first child, the new image is drawn behind the other children.
		rewardImage.transform.SetAsFirstSibling();
	}

	/// <summary>
	/// Weighted pick: the weights are turned into running totals, e.g. 10,30,60 becomes 10,40,100.
	/// A draw from 0 to 99 then lands on the first total above it. All-zero weights throw.
	/// </summary>
	public Trophy GetRandomTrophy()
	{
		int[] cumulativeWeights = new int[this.possibleTrophys.Count];
		for (int i = 0; i < this.possibleTrophys.Count; i++)
		{
			if (i == 0)
			{
				cumulativeWeights[i] = this.possibleTrophys[i].possibility;
			}
			else
			{
				cumulativeWeights[i] = this.possibleTrophys[i].possibility + cumulativeWeights[i - 1];
			}
		}
		int target = UnityEngine.Random.Range(0, cumulativeWeights[cumulativeWeights.Length - 1]);
		// Searching for target+1 finds the first total greater than the draw. For example, with
		// totals 10,40,100 a draw of 10 picks index 1. An entry of weight 0 shares its total with
		// the entry before it and is never picked.
		int index = this.searchInsert(cumulativeWeights, target + 1);
		return this.possibleTrophys[index];
	}

	public Trophy GetRandomWeekTrophy(LootBox weekLootBox)
	{
		List<Trophy> list = new List<Trophy>();
		// The week box string is reparsed into a local list on every call, up to three times per
		// confirm, and possibleTrophys is left as it is.
		string trophyText = weekLootBox.possibleTrophys;
		if (trophyText != null && trophyText.Length > 0)
		{
			string[] entries = trophyText.Split(new char[]
			{
				','
			});
			for (int i = 0; i < entries.Length; i++)
			{
				Trophy trophy = new Trophy();
				string[] parts = entries[i].Split(new char[]
				{
					'/'
				});
				int.TryParse(parts[0], out trophy.type);
				int.TryParse(parts[1], out trophy.deltaValue);
				int.TryParse(parts[2], out trophy.entryId);
				trophy.displayString = parts[3];
				int.TryParse(parts[4], out trophy.possibility);
				list.Add(trophy);
			}
		}
		int[] cumulativeWeights = new int[list.Count];
		for (int j = 0; j < list.Count; j++)
		{
			if (j == 0)
			{
				cumulativeWeights[j] = list[j].possibility;
			}
			else
			{
				cumulativeWeights[j] = list[j].possibility + cumulativeWeights[j - 1];
			}
		}
		int target = UnityEngine.Random.Range(0, cumulativeWeights[cumulativeWeights.Length - 1]);
		int index = this.searchInsert(cumulativeWeights, target + 1);
		return list[index];
	}

	/// <summary>
	/// Lower-bound binary search: it returns the first index whose value is at least target, or
	/// nums.Length if target exceeds the last value. nums must be ascending. Example: 10,40,100
	/// with target 41 gives mid 1, low 2, result 2.
	/// </summary>
	public int searchInsert(int[] nums, int target)
	{
		if (target > nums[nums.Length - 1])
		{
			return nums.Length;
		}
		int low = 0;
		int high = nums.Length - 1;
		while (low < high)
		{
			int mid = low + (high - low) / 2;
			if (target > nums[mid])
			{
				low = mid + 1;
			}
			else
			{
				high = mid;
			}
		}
		return low;
	}

	public void RedeemTrophy(Trophy trophy, int randomValue)
	{
		// Every type but 16 and 0 is an item, as the confirm handler shows it.
		if (trophy.type != 16 && trophy.type != Trophy.T_S)
		{
			Item item = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
			UniversalClass.playerData.AddItem(item, item.number);
		}
		else if (trophy.type == 16)
		{
			UniversalClass.playerData.gold += randomValue;
		}
		else if (trophy.type == Trophy.T_S)
		{
			UniversalClass.playerData.silver += randomValue;
			// silverDisplay is optional and refreshed only when assigned.
			if (this.silverDisplay != null)
			{
				this.silverDisplay.text = UniversalClass.playerData.silver.ToString();
			}
		}
	}

	public IEnumerator DelayCloseShine(float closeTime, string floatString)
	{
		// Hiding shineObject after the wait is done by DisplayRewards, not here.
		this.shiningAnimator.SetTrigger("shine");
		this.pVPSceneSystem.DisplayFloatingText(floatString, 0f);
		yield return new WaitForSeconds(closeTime);
		yield break;
	}

	public IEnumerator DisplayRewards(Trophy[] trophies, string[] displayStrings, int[] randomValues, int tier)
	{
		AudioClip rollingEndClip = LoaderSound.LoadShining();
		int i = 0;
		// Each reward stops the loop sound, shines, shows its text and image, then waits 1.5
		// seconds before the next.
		while (i < trophies.Length)
		{
			this.rollingLoopAudioSource.Stop();
			this.rollingLoopAudioSource.volume = 1f;
			this.shineObject.SetActive(true);
			StartCoroutine(this.DelayCloseShine(1.5f, displayStrings[i]));
			this.singleAudioSource.PlayOneShot(rollingEndClip);
			this.UpdateRollUI(trophies[i], randomValues[i]);
			yield return new WaitForSeconds(1.5f);
			this.shineObject.SetActive(false);
			i++;
		}
		Trophy moneyTropy = new Trophy();
		int money = 0;
		string moneyString = string.Empty;
		// The bonus gold is tier times 10, e.g. tier 3 adds 30. It is credited directly rather
		// than through RedeemTrophy.
		money = tier * 10;
		moneyTropy.type = 16;
		UniversalClass.playerData.gold += money;
		moneyString = "获得 " + ColorPicker.getRichTextWithColor("元宝 x " + money, ColorPicker.getColorFromTier(5));
		this.rollingLoopAudioSource.Stop();
		this.rollingLoopAudioSource.volume = 1f;
		this.shineObject.SetActive(true);
		StartCoroutine(this.DelayCloseShine(1.5f, moneyString));
		this.singleAudioSource.PlayOneShot(rollingEndClip);
		this.UpdateRollUI(moneyTropy, money);
		yield return new WaitForSeconds(1.5f);
		this.shineObject.SetActive(false);
		this.cancelButton.interactable = true;
		yield break;
	}

	/// <summary>
	/// Box id is 20 plus the highest daily tier reached (0 to 5). PVPDailyRewardTier must have six
	/// rising entries. A score below the first tier shows "无" while keeping the id found.
	/// </summary>
	public int GetLootboxIdFromDailyScore(int score)
	{
		if (score < DataBase.PVPDailyRewardTier[0])
		{
			this.rewardTierString.text = "无";
			return 20;
		}
		int lootboxId = 20;
		// Scanning from the highest tier down makes the first match the highest tier reached, e.g.
		// meeting entry 2 but not entry 3 gives 22.
		for (int i = 5; i >= 0; i--)
		{
			if (score >= DataBase.PVPDailyRewardTier[i])
			{
				lootboxId += i;
				this.rewardTierString.text = ColorPicker.getRichTextWithColor(DatabaseItem.lootBoxTierName[i] + "级", ColorPicker.tierTextColor[i + 1]);
				break;
			}
		}
		// A score of 0 or less shows "无" even when the first tier threshold is 0 or lower.
		if (score <= 0)
		{
			this.rewardTierString.text = "无";
		}
		return lootboxId;
	}

	public int GetLootboxIdFromSeasonScore(int score)
	{
		int result = 0;
		// Below the first season threshold gives 26; otherwise the id is 27 plus the tier index,
		// so 27 to 32.
		if (score < DataBase.PVPSeasonRewardTier[0])
		{
			this.weekRewardTierString.text = ColorPicker.getRichTextWithColor("社保级", ColorPicker.tierTextColor[0]);
			result = 26;
		}
		else
		{
			result = 27;
			for (int i = 5; i >= 0; i--)
			{
				if (score >= DataBase.PVPSeasonRewardTier[i])
				{
					result += i;
					this.weekRewardTierString.text = ColorPicker.getRichTextWithColor(DatabaseItem.lootBoxTierName[i] + "级", ColorPicker.tierTextColor[i + 1]);
					break;
				}
			}
		}
		return result;
	}

	public Text silverDisplay;

	public Text rewardText;

	public Button confirmButton;

	public Button cancelButton;

	public Outline outline;

	public GameObject rewardPanel;

	public GameObject imageHolder;

	public GameObject selectedBackground;

	public AudioSource rollingLoopAudioSource;

	public AudioSource singleAudioSource;

	public Animator shiningAnimator;

	public GameObject shineObject;

	public PVPSceneSystem pVPSceneSystem;

	public Text rewardScore;

	public Text rewardTierString;

	public Text weekRewardScore;

	public Text weekRewardTierString;

	/// <summary>
	/// Shown together with weekTierObj, and hidden in StartLoot when there is no week box.
	/// </summary>
	public GameObject weekScoreObj;

	public GameObject weekTierObj;

	/// <summary>
	/// Filled by StartLoot; null until then.
	/// </summary>
	private List<Trophy> possibleTrophys;
}
