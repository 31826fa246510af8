/*
 * Fills its own transform with one row per menpai the player has discovered and wires up the join
 * confirmation. Clicking a row stores that menpai in currentSelectMenpai and opens the confirm
 * panel. The single confirm-button handler then writes the selection into
 * UniversalClass.playerData and reinitialises MenpaiPanelControl. UpdateMenpaiList must run again
 * to rebuild the rows and their listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoaderMenpai : MonoBehaviour
{
	public MenpaiPanelControl menpaiPanelControl;
	public GameObject menpaiPickButtonPrefab;

	public Text confirmTextTitle;
	public GameObject confirmJoinMenpaiPanelObj;
	public Text restText;

	public GameObject wugongIndicatorPrefab;
    public AudioSource audioSource;
	public Button confirmJoinButton;
	
	private Menpai currentSelectMenpai;

	/// <summary>
	/// The number of menpai counted by the remaining-count text.
	/// </summary>
	private int menpaiTotal = 8;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void UpdateMenpaiList()
	{
		// Old rows are destroyed before the playerData check, so a missing playerData leaves the
		// list empty.
		foreach (Transform child in gameObject.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		if (UniversalClass.playerData == null)
		{
			return;
		}

		List<int> discoveredMenpai = UniversalClass.playerData.discoveredMenpai;
		for (int i = 0; i < discoveredMenpai.Count; i++)
		{
			Menpai menpai = DatabaseMenpai.getMenpaiById(discoveredMenpai[i]);
			GameObject lineObj = Instantiate(menpaiPickButtonPrefab);
			lineObj.name = "menpaiObj" + i;
			MenpaiPickButtonControl scriptControl = lineObj.GetComponent<MenpaiPickButtonControl>();
			scriptControl.menpaiName.text = menpai.name;
			Location menpaiLocation = DatabaseLocation.LoadLocationFromId(menpai.locationId);
			
			LoaderImage.LoadLocationImage(scriptControl.locationImage, menpaiLocation.background);
			scriptControl.menpaiShortDescription.text = menpai.shortDescription;
			
			lineObj.transform.SetParent(gameObject.transform, false);
			lineObj.transform.localScale = Vector3.one;

			// Collects the distinct wugong types below 7 for this menpai, inserting each at the
			// front. Types seen as 1, 3, 1, 5 therefore give [5, 3, 1].
			List<int> wugongIndicatorCheck = new List<int>();
			foreach (Transform child in scriptControl.wugongHolder.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			//select earch menpai
			for (int j = 0; j < menpai.wugongIdList.Count; j++)
			{
				Wugong wugong = DatabaseWugong.LoadWugongFromId(menpai.wugongIdList[j]);
				if (wugong.type < 7 && !wugongIndicatorCheck.Contains(wugong.type))
				{
					wugongIndicatorCheck.Insert(0, wugong.type);
				}
			}

			for (int j = 0; j < wugongIndicatorCheck.Count; j++)
			{
				GameObject wugongIndObj = Instantiate(wugongIndicatorPrefab);
				// Takes the second Image in the indicator hierarchy; the search includes the
				// root's own Image.
				Image wugongImage = wugongIndObj.GetComponentsInChildren<Image>()[1];
				LoaderImage.LoadWugongImage(wugongImage, 1, wugongIndicatorCheck[j], 1);
				wugongImage.color = new Color(0, 0, 0);
				
				wugongIndObj.transform.SetParent(scriptControl.wugongHolder.transform, false);
				wugongIndObj.transform.localScale = Vector3.one;
				// Indicators step 60 units left, so with [5, 3, 1] type 5 sits at x 0 and type 1
				// at x -120.
				wugongIndObj.transform.localPosition = new Vector3(-60 * j, 0, 0);
			}

			Button mainButton = scriptControl.GetComponent<Button>();
			mainButton.onClick.RemoveAllListeners();
			// menpai is declared inside the loop, so each row's handler keeps its own menpai.
			// Menpai 2 with a female player, or menpai 6 with a male player, hides the confirm
			// button.
			mainButton.onClick.AddListener(() =>
			{
				currentSelectMenpai = menpai;
				confirmJoinMenpaiPanelObj.SetActive(true);
				if ((currentSelectMenpai.id == 2 && UniversalClass.playerData.genderF) ||
				    (currentSelectMenpai.id == 6 && !UniversalClass.playerData.genderF))
				{
					confirmTextTitle.text = "你与 " + menpai.name + " 性别不和";
					confirmJoinButton.gameObject.SetActive(false);
				}
				else
				{
					confirmTextTitle.text = "确认加入 " + menpai.name;
					confirmJoinButton.gameObject.SetActive(true);
				}
			
			});
		}

		// Clearing listeners first keeps a single confirm handler across rebuilds. The handler
		// does nothing until some row has been clicked.
		confirmJoinButton.onClick.RemoveAllListeners();
		confirmJoinButton.onClick.AddListener(() =>
		{
			if (currentSelectMenpai != null)
			{
				// play shining sound
				AudioClip shiningClip = LoaderSound.LoadShining();
				audioSource.PlayOneShot(shiningClip);

				UniversalClass.playerData.currentMenpai = currentSelectMenpai;
				UniversalClass.playerData.menPaiIndex = currentSelectMenpai.id;
				UniversalClass.playerData.menPaiName = currentSelectMenpai.shortName;
				// Joining starts reputation and level at 0.
				UniversalClass.playerData.menPaiRep = 0;
				UniversalClass.playerData.menPaiLevel = 0;
				confirmJoinMenpaiPanelObj.SetActive(false);
				menpaiPanelControl.InitMenpaiPanel();
			}
		});

		if (discoveredMenpai.Count < menpaiTotal)
		{
			// With 5 of 8 discovered, the text reports 3 remaining.
			restText.text = "尚有 " + (menpaiTotal - discoveredMenpai.Count) + " 个门派未被发现";
		}
		else
		{
			restText.text = "已发现全部门派";
		}
	}
}
