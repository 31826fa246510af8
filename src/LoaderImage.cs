/*
 * Maps game ids to Unity Resources paths and assigns the resulting sprite, prefab or path to UI
 * targets. Character art goes through LoadCharacterImageByType, which builds a
 * "c_<imageId>_<index>" path and picks a sprite by its position in that sheet: 0 for heads and 1
 * for full portraits. LoadBossBigImages builds the same kind of path and takes position 2. Wugong
 * icons and FX treat types 7 and 8 apart from every other type, since those two have per-tier
 * assets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoaderImage
{
	public static void LoadCharacterImage(Image image, int npcId, int imageIndex)
	{
		if (npcId < 0)
		{
			return;
		}

		LoadCharacterImageByType(image, npcId, false, imageIndex);
	}

	public static void LoadCharacterImage(Image image, int npcId)
	{
		if (npcId < 0)
		{
			return;
		}
		
		// Non-player NPCs use sheet 1. For the player (id 0), the stored portrait index is used,
		// raised by 4 for the female set, so index 2 with genderF loads "c_0_6".
		int imageIndex = 1;

		if (npcId == 0)
		{
			imageIndex = UniversalClass.playerData.imageIndex;

			if (UniversalClass.playerData.genderF)
			{
				imageIndex += 4;
			}
		}

		LoadCharacterImageByType(image, npcId, false, imageIndex);
	}

	public static void LoadBossBigImages(Image image, int npcId)
	{
		int imageIndex = 1;
		string imagePath = string.Empty;
		
		// Id 0 keeps image id 1. Any other id is replaced by the NPC's imageId from the database.
		if (npcId != 0)
		{
			NPC theNpc = DatabaseNPC.LoadNPCFromId(npcId, 1);
			imageIndex = theNpc.imageId;
		}

		imagePath = "Images/Characters/c_" + imageIndex + "_1";
		Debug.Log(imagePath);
		if (image != null)
		{
			string defaultImagePath = "Images/Characters/default_npc_1";
			image.color = new Color32(255, 255, 255, 255);
			
			Sprite[] allImages = Resources.LoadAll<Sprite>(imagePath);

			// Boss art needs a third sprite in the sheet. Sheets with fewer than three, including
			// an empty result when nothing exists at the path, fall back to the default sheet.
			if (allImages == null || allImages.Length < 3)
			{
				allImages = Resources.LoadAll<Sprite>(defaultImagePath);
			}
		
			image.sprite = allImages[2];
		}
	}

	public static void LoadHeadImage(Image image, int npcId)
	{
		if (npcId < 0)
		{
			return;
		}

		LoadCharacterImageByType(image, npcId, true, 1);
	}

	public static void LoadUserHeadImage(Image image, int headId)
	{
		if (headId < 0)
		{
			return;
		}
		// The player's head passes npc id 0, so the path is "c_0_<headId>", with headId 0 read as
		// 1.
		LoadCharacterImageByType(image, 0, true, headId);
	}
	
	public static void LoadWugongTypeImage(Image image, int type)
	{
		// Only types 1 to 8 have a type icon; any other type leaves the Image unchanged.
		if (type < 1 || type > 8)
		{
			return;
		}
		
		string imagePath = "Images/Icons/";

		imagePath += "White_wugong_" + type;

		if (image != null)
		{
			image.color = new Color32(0, 0, 0, 255);
			image.sprite = Resources.Load<Sprite>(imagePath);
		}
	}
	
	public static void LoadDefaultImage(Image image)
	{
		string imagePath = "Images/transparent_placeholder";

		if (image != null)
		{
			image.sprite = Resources.Load<Sprite>(imagePath);
		}
	}

	public static void LoadWugongRoutePoint(Image image, int status)
	{
		string imageName = "Images/Icons/pointEmpty";
		if (image != null)
		{
			// Status 2 and 3 choose the filled and shining points. Any other value, including 0 or
			// 1, shows the empty point.
			if (status == 2)
			{
				imageName = "Images/Icons/pointFull";
			}
			else if (status == 3)
			{
				imageName = "Images/Icons/pointShinning";
			}

			image.sprite = Resources.Load<Sprite>(imageName);
		}
	}

	public static void LoadTipsImage(Image image, int index)
	{
		string imagePath = "Images/Ends/ed" + index;
		if (image != null)
		{
			image.sprite = Resources.Load<Sprite>(imagePath);
		}
	}

	public static void LoadWugongImage(Image image, int id, int type, int tier)
	{
		string imagePath = "Images/Icons/";
		if (image != null)
		{
			image.color = new Color32(255, 255, 255, 255);
			// Types 7 and 8 pick an icon per tier and keep the white color set above. Other types
			// share one icon per type and show their tier by tint, using ColorPicker's color
			// string.
			if (type == 7)
			{
				imagePath = imagePath + "Nei_" + tier;
			}
			else if (type == 8)
			{
				imagePath = imagePath + "Qing_" + tier;
			}
			else
			{
				imagePath = imagePath + "White_wugong_" + type;
				Color tierColor = new Color();
				string tierColorString = ColorPicker.getColorFromTier(tier);
				ColorUtility.TryParseHtmlString(tierColorString, out tierColor);
				image.color = tierColor;
			}
			
			image.sprite = Resources.Load<Sprite>(imagePath);
		}
	}

	public static void LoadLocationImage(Image image, int id)
	{
		string imagePath = "Images/Locations/";
		// Id 0 hides the image by making it fully transparent, without changing its sprite.
		if (id == 0 && image != null)
		{
			image.color = new Color32(0, 0, 0, 0);
		}
		else if (image != null)
		{
			image.color = new Color32(255, 255, 255, 255);
			// Ids above 100 reuse the ending images, so id 103 loads "Images/Ends/ed3".
			if (id > 100)
			{
				int entryIndex = id - 100;
				imagePath = "Images/Ends/ed" + entryIndex;
			}
			else
			{
				imagePath = imagePath + "location" + id;
			}

			image.sprite = Resources.Load<Sprite>(imagePath);
		}
		
	}

	public static void LoadCharacterImageByType(Image image, int npcId, bool isHead, int imageIndex)
	{
		if (isHead)
		{
			if (npcId < 0)
			{
				return;
			}
			
			string imagePath = string.Empty;
			// Index 0 is read as 1. For any NPC other than the player, the path uses the database
			// imageId, so imageId 40 at index 1 loads "c_40_1".
			int currenIndex = imageIndex == 0 ? 1 : imageIndex;
			int bigImageId = npcId;
			
			if (npcId != 0)
			{
				NPC theNpc = DatabaseNPC.LoadNPCFromId(npcId, 1);
				bigImageId = theNpc.imageId;
			}

			imagePath = "Images/Characters/c_" + bigImageId + "_" + currenIndex;
			if (image != null)
			{
				string defaultImagePath = "Images/Characters/default_npc_1";
				image.color = new Color32(255, 255, 255, 255);
			
				Sprite[] allImages = Resources.LoadAll<Sprite>(imagePath);

				// A head needs only the first sprite, so the fallback triggers only on an empty
				// sheet.
				if (allImages == null || allImages.Length == 0)
				{
					allImages = Resources.LoadAll<Sprite>(defaultImagePath);
				}
		
				image.sprite = allImages[0];
			}
		}
		else
		{
			if (npcId < 0)
			{
				return;
			}
			
			string imagePath = string.Empty;
			int currenIndex = imageIndex == 0 ? 1 : imageIndex;
			int bigImageId = npcId;
			
			if (npcId != 0)
			{
				NPC theNpc = DatabaseNPC.LoadNPCFromId(npcId, 1);
				bigImageId = theNpc.imageId;
			}

			imagePath = "Images/Characters/c_" + bigImageId + "_" + currenIndex;
			if (image != null)
			{
				string defaultImagePath = "Images/Characters/default_npc_1";
				image.color = new Color32(255, 255, 255, 255);
			
				Sprite[] allImages = Resources.LoadAll<Sprite>(imagePath);

				// Full portraits use the second sprite, so sheets with fewer than two fall back to
				// the default.
				if (allImages == null || allImages.Length < 2)
				{
					allImages = Resources.LoadAll<Sprite>(defaultImagePath);
				}
		
				image.sprite = allImages[1];
			}
		}
	}

	public static string getItemImagePathByItem(Item item)
	{
		string path = "ItemPrefabs/";
		// Items whose prefab name is null or empty use the Book1 prefab.
		if (item.imagePrefabName == null || item.imagePrefabName.Equals(string.Empty))
		{
			path += "Book1";
		}
		else
		{
			path += item.imagePrefabName;
		}

		return path;
	}


	public static GameObject GetFXPrefab(Wugong wugong)
	{
		if (wugong != null)
		{
			string path = "FX2D/";
			// Only types 7 and 8 have an FX prefab, chosen by tier. Every other type, and a null
			// wugong, returns null.
			if (wugong.type == 7)
			{
				path = path + "Nei_" + wugong.tier;
			}
			else if (wugong.type == 8)
			{
				path = path + "Qing_" + wugong.tier;
			}
			else
			{
				return null;
			}

			return (GameObject) Resources.Load(path, typeof(GameObject));
		}

		return null;
	}

	public static void LoadItemPriceImage(Image image, bool isGold)
	{
		string path = "Images/Icons/";
		if (image != null)
		{
			path += isGold ? "Yuanbao" : "coin_icon";
			image.sprite = Resources.Load<Sprite>(path);
		}
	}

	public static GameObject GetCombatFXPrefab(int side)
	{
		string path = "FX2D/Combat_" + side;
		return (GameObject) Resources.Load(path, typeof(GameObject));
	}
}
