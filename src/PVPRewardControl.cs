using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward box screen for player-versus-player play. It cycles the possible prizes, then rolls,
/// grants and shows them.
/// </summary>
public class PVPRewardControl : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void StopRoll()
	{
		// Stopping by name only ends coroutines that were started by name, which is why StartRoll
		// is always started with a string.
		base.StopCoroutine("StartRoll");
	}

	/// <summary>
	/// lootBox.tier is 1-based here: tier 1 reads lootBoxTierName[0] and tierTextColor[1].
	/// </summary>
	public void Init(int score, LootBox lootBox)
	{
		this.rewardScore.text = score.ToString();
		this.rewardTierString.text = ColorPicker.getRichTextWithColor(lootBox.name + "(" + DatabaseItem.lootBoxTierName[lootBox.tier - 1] + ")", ColorPicker.tierTextColor[lootBox.tier]);
	}

	/// <summary>
	/// Either box may be null, but not both: the trophy list is read from weekBox whenever lootBox
	/// is null.
	/// </summary>
	public void StartLoot(LootBox lootBox, LootBox weekBox)
	{
		base.StopCoroutine("StartRoll");
		this.weekScoreObj.SetActive(true);
		this.weekTierObj.SetActive(true);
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
		this.possibleTrophys = new List<Trophy>();
		string text = string.Empty;
		if (lootBox != null)
		{
			text = lootBox.possibleTrophys;
		}
		else
		{
			text = weekBox.possibleTrophys;
		}
		if (text != null && text.Length > 0)
		{
			// Each entry is "type/delta/entryId/text/weight", comma separated. An entry with fewer
			// than five parts throws; a bad number becomes 0.
			string[] array = text.Split(new char[]
			{
				','
			});
			for (int i = 0; i < array.Length; i++)
			{
				Trophy trophy = new Trophy();
				string[] array2 = array[i].Split(new char[]
				{
					'/'
				});
				int num = 0;
				int.TryParse(array2[0], out num);
				trophy.type = num;
				int num2 = 0;
				int.TryParse(array2[1], out num2);
				trophy.deltaValue = num2;
				int num3 = 0;
				int.TryParse(array2[2], out num3);
				trophy.entryId = num3;
				trophy.displayString = array2[3];
				int num4 = 0;
				int.TryParse(array2[4], out num4);
				trophy.possibility = num4;
				this.possibleTrophys.Add(trophy);
			}
		}
		this.shineObject.SetActive(false);
		this.confirmButton.interactable = true;
		this.cancelButton.interactable = false;
		// Listeners are cleared first so that reopening the panel does not stack extra grants on
		// one click.
		this.confirmButton.onClick.RemoveAllListeners();
		this.confirmButton.onClick.AddListener(delegate()
		{
			// Disabled at once, so a second click cannot roll and grant again.
			this.confirmButton.interactable = false;
			base.StopCoroutine("StartRoll");
			// Number of draws: 4 with both boxes (1 daily plus 3 weekly), 3 with weekly only, 1
			// with daily only.
			int num6 = 4;
			if (lootBox == null)
			{
				num6 = 3;
			}
			else if (weekBox == null)
			{
				num6 = 1;
			}
			string[] array4 = new string[num6];
			Trophy[] array5 = new Trophy[num6];
			int[] array6 = new int[num6];
			for (int j = 0; j < num6; j++)
			{
				Trophy trophy2 = new Trophy();
				if (weekBox == null)
				{
					trophy2 = this.GetRandomTrophy();
				}
				else if (lootBox == null)
				{
					trophy2 = this.GetRandomWeekTrophy(weekBox);
				}
				else if (j == 0)
				{
					trophy2 = this.GetRandomTrophy();
				}
				else
				{
					trophy2 = this.GetRandomWeekTrophy(weekBox);
				}
				int num7 = 0;
				string text2 = string.Empty;
				// For money types (16 and 0), delta and entryId are the inclusive minimum and
				// maximum. Range's upper bound is exclusive, hence the +1.
				if (trophy2.type == 16 || trophy2.type == 0)
				{
					num7 = UnityEngine.Random.Range(trophy2.deltaValue, trophy2.entryId + 1);
					array6[j] = num7;
					if (trophy2.type == 16)
					{
						text2 = "获得 " + ColorPicker.getRichTextWithColor("元宝 x " + num7, ColorPicker.getColorFromTier(5));
					}
					else
					{
						text2 = "获得 " + ColorPicker.getRichTextWithColor("铜钱 x " + num7, ColorPicker.getColorFromTier(1));
					}
				}
				else
				{
					Item item = DatabaseItem.LoadItemFromIdNumber(trophy2.entryId, trophy2.deltaValue);
					text2 = "获得 " + ColorPicker.getRichTextWithColor(item.name + " x " + item.number, ColorPicker.getColorFromTier(item.tier));
				}
				array4[j] = text2;
				array5[j] = trophy2;
				// Rewards are granted here, before the animation plays, so closing early still
				// keeps them.
				this.RedeemTrophy(trophy2, num7);
			}
			if (lootBox == null)
			{
				base.StartCoroutine(this.DisplayRewards(array5, array4, array6, weekBox.tier));
			}
			else
			{
				base.StartCoroutine(this.DisplayRewards(array5, array4, array6, lootBox.tier));
			}
		});
		this.cancelButton.onClick.RemoveAllListeners();
		this.cancelButton.onClick.AddListener(delegate()
		{
			base.StopCoroutine("StartRoll");
			this.rewardPanel.SetActive(false);
		});
		base.StartCoroutine("StartRoll");
	}

	/// <summary>
	/// Cycles through the prizes every 0.25 s until stopped. An empty list just waits 0.5 s and
	/// ends, and the loop sound keeps playing.
	/// </summary>
	public IEnumerator StartRoll()
	{
		int num = 0;
		this.rollingLoopAudioSource.volume = 0.5f;
		this.rollingLoopAudioSource.Play();
		if (this.possibleTrophys == null || this.possibleTrophys.Count == 0)
		{
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			for (;;)
			{
				if (num == this.possibleTrophys.Count)
				{
					num = 0;
				}
				int randomValue = 0;
				if (this.possibleTrophys[num].type == 16 || this.possibleTrophys[num].type == 0)
				{
					randomValue = UnityEngine.Random.Range(this.possibleTrophys[num].deltaValue, this.possibleTrophys[num].entryId + 1);
				}
				this.UpdateRollUI(this.possibleTrophys[num], randomValue);
				yield return new WaitForSeconds(0.25f);
				num++;
			}
		}
		yield break;
	}

	public void UpdateRollUI(Trophy trophy, int randomValue)
	{
		foreach (object obj in this.imageHolder.transform)
		{
			UnityEngine.Object.Destroy(((Transform)obj).gameObject);
		}
		Color color = default(Color);
		int num = 1;
		string text = string.Empty;
		// Type 5 is an item whose image comes from the item. Money types pick an icon by their
		// minimum amount. Any other type falls back to the book icon.
		if (trophy.type == 5)
		{
			Item item = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
			num = item.tier;
			text = LoaderImage.getItemImagePathByItem(item);
			this.rewardText.text = ColorPicker.getRichTextWithColor(item.name + " x " + item.number, ColorPicker.getColorFromTier(num));
		}
		else if (trophy.type == 16)
		{
			num = 5;
			text = "ItemPrefabs/Product4";
			if (trophy.deltaValue < 6)
			{
				num = 5;
				text = "ItemPrefabs/Product4";
			}
			else if (trophy.deltaValue < 21)
			{
				num = 5;
				text = "ItemPrefabs/Product5";
			}
			else if (trophy.deltaValue < 51)
			{
				num = 5;
				text = "ItemPrefabs/Product6";
			}
			this.rewardText.text = ColorPicker.getRichTextWithColor("元宝 x " + randomValue, ColorPicker.getColorFromTier(num));
		}
		else if (trophy.type == 0)
		{
			num = 1;
			text = "ItemPrefabs/Product1";
			if (trophy.deltaValue < 51)
			{
				num = 1;
				text = "ItemPrefabs/Product1";
			}
			else if (trophy.deltaValue < 151)
			{
				num = 1;
				text = "ItemPrefabs/Product2";
			}
			else if (trophy.deltaValue < 301)
			{
				num = 1;
				text = "ItemPrefabs/Product3";
			}
			this.rewardText.text = ColorPicker.getRichTextWithColor("铜钱 x " + randomValue, ColorPicker.getColorFromTier(num));
		}
		string colorFromTier = ColorPicker.getColorFromTier(num);
		ColorUtility.TryParseHtmlString(colorFromTier, out color);
		this.imageHolder.GetComponent<Image>().color = color;
		if (text.Equals(string.Empty))
		{
			text = "ItemPrefabs/Book1";
		}
		GameObject gameObject = (GameObject)Resources.Load(text, typeof(GameObject));
		GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
		gameObject2.transform.SetParent(this.imageHolder.transform);
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localScale = Vector3.one;
		gameObject2.transform.SetAsFirstSibling();
	}

	/// <summary>
	/// Weighted pick: the weights are turned into running totals, e.g. 10,30,60 becomes 10,40,100.
	/// A draw from 0 to 99 then lands on the first total above it. All-zero weights throw.
	/// </summary>
	public Trophy GetRandomTrophy()
	{
		int[] array = new int[this.possibleTrophys.Count];
		for (int i = 0; i < this.possibleTrophys.Count; i++)
		{
			if (i == 0)
			{
				array[i] = this.possibleTrophys[i].possibility;
			}
			else
			{
				array[i] = this.possibleTrophys[i].possibility + array[i - 1];
			}
		}
		int target = UnityEngine.Random.Range(0, array[array.Length - 1]);
		int index = this.searchInsert(array, target + 1);
		return this.possibleTrophys[index];
	}

	public Trophy GetRandomWeekTrophy(LootBox weekLootBox)
	{
		List<Trophy> list = new List<Trophy>();
		string text = weekLootBox.possibleTrophys;
		if (text != null && text.Length > 0)
		{
			string[] array = text.Split(new char[]
			{
				','
			});
			for (int i = 0; i < array.Length; i++)
			{
				Trophy trophy = new Trophy();
				string[] array2 = array[i].Split(new char[]
				{
					'/'
				});
				int num = 0;
				int.TryParse(array2[0], out num);
				trophy.type = num;
				int num2 = 0;
				int.TryParse(array2[1], out num2);
				trophy.deltaValue = num2;
				int num3 = 0;
				int.TryParse(array2[2], out num3);
				trophy.entryId = num3;
				trophy.displayString = array2[3];
				int num4 = 0;
				int.TryParse(array2[4], out num4);
				trophy.possibility = num4;
				list.Add(trophy);
			}
		}
		int[] array3 = new int[list.Count];
		for (int j = 0; j < list.Count; j++)
		{
			if (j == 0)
			{
				array3[j] = list[j].possibility;
			}
			else
			{
				array3[j] = list[j].possibility + array3[j - 1];
			}
		}
		int target = UnityEngine.Random.Range(0, array3[array3.Length - 1]);
		int index = this.searchInsert(array3, target + 1);
		return list[index];
	}

	/// <summary>
	/// Binary search for the first index whose value is at least target. It returns Length when
	/// target is above every value.
	/// </summary>
	public int searchInsert(int[] nums, int target)
	{
		if (target > nums[nums.Length - 1])
		{
			return nums.Length;
		}
		int i = 0;
		int num = nums.Length - 1;
		while (i < num)
		{
			int num2 = i + (num - i) / 2;
			if (target > nums[num2])
			{
				i = num2 + 1;
			}
			else
			{
				num = num2;
			}
		}
		return i;
	}

	/// <summary>
	/// randomValue matters only for money types. Items use their own stored count.
	/// </summary>
	public void RedeemTrophy(Trophy trophy, int randomValue)
	{
		// Every type but 16 and 0 is an item, as the confirm handler shows it.
		if (trophy.type != 16 && trophy.type != 0)
		{
			Item item = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
			UniversalClass.playerData.AddItem(item, item.number);
		}
		else if (trophy.type == 16)
		{
			UniversalClass.playerData.gold += randomValue;
		}
		else if (trophy.type == 0)
		{
			UniversalClass.playerData.silver += randomValue;
			if (this.silverDisplay != null)
			{
				this.silverDisplay.text = UniversalClass.playerData.silver.ToString();
			}
		}
	}

	public IEnumerator DelayCloseShine(float closeTime, string floatString)
	{
		this.shiningAnimator.SetTrigger("shine");
		this.pVPSceneSystem.DisplayFloatingText(floatString, 0f);
		yield return new WaitForSeconds(closeTime);
		yield break;
	}

	/// <summary>
	/// Shows each drawn prize for 1.5 s, then grants a bonus of tier times 10 gold and enables the
	/// close button last.
	/// </summary>
	public IEnumerator DisplayRewards(Trophy[] trophies, string[] displayStrings, int[] randomValues, int tier)
	{
		AudioClip rollingEndClip = LoaderSound.LoadShining();
		int i = 0;
		while (i < trophies.Length)
		{
			this.rollingLoopAudioSource.Stop();
			this.rollingLoopAudioSource.volume = 1f;
			this.shineObject.SetActive(true);
			base.StartCoroutine(this.DelayCloseShine(1.5f, displayStrings[i]));
			this.singleAudioSource.PlayOneShot(rollingEndClip);
			this.UpdateRollUI(trophies[i], randomValues[i]);
			yield return new WaitForSeconds(1.5f);
			this.shineObject.SetActive(false);
			int num = i;
			i = num + 1;
		}
		Trophy moneyTropy = new Trophy();
		int money = 0;
		string moneyString = string.Empty;
		money = tier * 10;
		moneyTropy.type = 16;
		// This bonus is added here, on top of what RedeemTrophy granted.
		UniversalClass.playerData.gold += money;
		moneyString = "获得 " + ColorPicker.getRichTextWithColor("元宝 x " + money, ColorPicker.getColorFromTier(5));
		this.rollingLoopAudioSource.Stop();
		this.rollingLoopAudioSource.volume = 1f;
		this.shineObject.SetActive(true);
		base.StartCoroutine(this.DelayCloseShine(1.5f, moneyString));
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
		int num = 20;
		for (int i = 5; i >= 0; i--)
		{
			if (score >= DataBase.PVPDailyRewardTier[i])
			{
				num += i;
				this.rewardTierString.text = ColorPicker.getRichTextWithColor(DatabaseItem.lootBoxTierName[i] + "级", ColorPicker.tierTextColor[i + 1]);
				break;
			}
		}
		if (score <= 0)
		{
			this.rewardTierString.text = "无";
		}
		return num;
	}

	/// <summary>
	/// Below the first season tier gives id 26; otherwise the id is 27 plus the highest tier
	/// reached.
	/// </summary>
	public int GetLootboxIdFromSeasonScore(int score)
	{
		int result = 0;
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

	public GameObject weekScoreObj;

	public GameObject weekTierObj;

	private List<Trophy> possibleTrophys;
}
