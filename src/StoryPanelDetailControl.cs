/*
 * Fills an event preview panel with the location name, the short event name, the stamina cost, a
 * list of reward kinds without repeats and one line per enemy with a coloured strength title.
 * UpdateInfo does all the work and overwrites every text field on each call. Start only hides the
 * retry and review buttons and caches the shared player data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class StoryPanelDetailControl : MonoBehaviour
{
    public Text eventNameText;
    public Text locationText;
    public Text possibleDrops;
    public Text possibleEnemies;

    public Text staminaCostText;
    public Text staminaLeftText;

    public Button retryButton;
    public Button reviewButton;

    public GameEventManager gameEventManager;
    PlayerData playerData;

    // Start is called before the first frame update
    void Start()
    {
        retryButton.gameObject.SetActive(false);
        reviewButton.gameObject.SetActive(false);
        // Without player data the cached field stays null; UpdateInfo does not read it.
        if (UniversalClass.playerData == null) return;
        playerData = UniversalClass.playerData;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateInfo(Event localEvent, int locationId) {
        // Location id 0 means no location, so the field is blanked instead of loading one.
        if (locationId == 0) {
            locationText.text = string.Empty;
        }
        else {
            Location location = DatabaseLocation.LoadLocationFromId(locationId);
            locationText.text = location.name;
        }
        eventNameText.text = localEvent.shortName;
        possibleDrops.text = string.Empty;
        possibleEnemies.text = string.Empty;
        staminaCostText.text = string.Empty + localEvent.staminaCost;

        // Rewards from the main, left and right lists are checked as one list.
        List<Trophy> localTrophys = localEvent.trophyList.Concat(localEvent.leftTrophys).Concat(localEvent.rightTrophys).ToList();
        // Holds each type seen so far. A type is recorded after its case runs, so only its first
        // occurrence adds a line, even when it repeats across lists. Types without a case add no
        // line but are still recorded.
        HashSet<int> occured = new HashSet<int>();
        foreach (Trophy trophyItem in localTrophys) {
            switch (trophyItem.type) {
                case Trophy.T_S:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "铜钱\n";
                    break;
                case 1:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "声望\n";
                    break;
                case Trophy.T_POWER:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "永久属性\n";
                    break;
                case 3:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "武学经验\n";
                    break;
                case 4:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "武功\n";
                    break;
                case Trophy.T_ITEM:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "道具装备\n";
                    break;
                case Trophy.T_FRIENDSHIP:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "人物好感\n";
                    break;
                case 7:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "开启秘境\n";
                    break;
                case 8:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "加入门派\n";
                    break;
                case 10:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "称号\n";
                    break;
                case Trophy.T_EXP:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "打工熟练度\n";
                    break;
                case Trophy.T_BECOME_FRIEND:
                    if (!occured.Contains(trophyItem.type)) possibleDrops.text += "人情\n";
                    break;
                default:
                    break;
            }
            occured.Add(trophyItem.type);
        }

        // Ids and levels are joined in the same list order, so index i pairs an enemy with its
        // level. This pairing holds only when each level list is as long as its id list.
        List<int> allFightNPCs = localEvent.fightNPCIdList.Concat(localEvent.leftEnemies).Concat(localEvent.rightEnemies).ToList();
        List<int> allFightNPCsLevels = localEvent.fightNPClevelList.Concat(localEvent.leftEnemiesLevels).Concat(localEvent.rightEnemiesLevels).ToList();
        for (int i=0; i<allFightNPCs.Count; i++) {
            // Id 0 marks an empty slot and produces no line.
            if (allFightNPCs[i] == 0) continue;

            NPC enemy = DatabaseNPC.LoadNPCFromId(allFightNPCs[i], allFightNPCsLevels[i]);
            int strengthScore = WugongUtils.GetStrengthScore(enemy, allFightNPCsLevels[i]);
            // The tier indexes both the title array and the colour array, so both must cover every
            // tier getTierFromStrength can return.
            int powerTier = WugongUtils.getTierFromStrength(strengthScore);
            possibleEnemies.text += (enemy.name + "  " + ColorPicker.getRichTextWithColor(DataBase.powerTitle[powerTier], DataBase.powerTitleColors[powerTier]) + "\n");
        }

    }

}
