/*
 * Fills the player-info header from UniversalClass.playerData (titles, name, gender, head image,
 * menpai and strength tier) and reports strength-tier milestones to the task manager. Start looks
 * up the task manager by its tag before the first refresh. updateInfo relies on that lookup having
 * succeeded, while updateStrengthTierName skips its task updates when the manager is missing.
 */
using UnityEngine;
using UnityEngine.UI;

	public class TopInfoLoader : MonoBehaviour 
	{
    public Text titleText;
    public Text nameText;
    public Text genderText;
    public Text menpaiText;
    public Text strenghTierText;
    public Image headImage;
    private TaskManager taskManager;
    void Start()
		{
      taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
      updateInfo();
    }

    public void updateInfo()
    {
      if (UniversalClass.playerData.title1 != 0 || UniversalClass.playerData.title2 != 0 || UniversalClass.playerData.title3 != 0)
      {
        // A zero id contributes nothing, and only title1 is followed by a space, so titles A, B
        // and C read 【A BC】 and B alone reads 【B】.
        string title1 = UniversalClass.playerData.title1 == 0 ? string.Empty : (DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title1).name + " ");
        string title2 = UniversalClass.playerData.title2 == 0 ? string.Empty : DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title2).name;
        string title3 = UniversalClass.playerData.title3 == 0 ? string.Empty : DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title3).name;
        titleText.text = "【" + title1 + title2 + title3 + "】";
      }
      else
      {
        titleText.text = "【无称号】";
      }
      nameText.text = UniversalClass.playerData.name;
      genderText.text = UniversalClass.playerData.genderF ? "性别: 女" : "性别: 男";
      Debug.Log("info index:" + UniversalClass.playerData.imageIndex);
      int imgIndex = UniversalClass.playerData.imageIndex;
      // Female head images are offset by 4 from imageIndex, the same offset
      // LoginNetwork.UpdateChar applies.
      if (UniversalClass.playerData.genderF) {
        imgIndex = imgIndex + 4;
      }
      LoaderImage.LoadUserHeadImage(headImage, imgIndex);
      menpaiText.text = "门派: " + UniversalClass.playerData.menPaiName;
      int strenghTier = WugongUtils.getTierFromStrength(WugongUtils.GetStrengthScore(UniversalClass.playerData));
      strenghTierText.text = "修为:  " + UtilsPlayer.GetStrengthTierNameByTier(strenghTier);
            // Each threshold is checked on its own, so one call can report several tasks: tier 10
            // reports 39,1 and 40,1, and tier 40 reports all four.
            if(strenghTier > 0) {
              taskManager.UpdateTaskStatus("39,1");
            }
            if(strenghTier > 8) {
              taskManager.UpdateTaskStatus("40,1");
            }
            if(strenghTier > 32) {
              taskManager.UpdateTaskStatus("29,1");
            }
            if(strenghTier > 36) {
              taskManager.UpdateTaskStatus("38,1");
            }
    }

    /// <summary>
    /// Refreshes only the strength-tier text and its task reports, and skips the reports if Start
    /// has not yet found the task manager.
    /// </summary>
    public void updateStrengthTierName()
    {
      int strenghTier = WugongUtils.getTierFromStrength(WugongUtils.GetStrengthScore(UniversalClass.playerData));
      strenghTierText.text = "修为:  " + UtilsPlayer.GetStrengthTierNameByTier(strenghTier);
      if(taskManager != null) { 
            if(strenghTier > 0) {
              taskManager.UpdateTaskStatus("39,1");
            }
            if(strenghTier > 8) {
              taskManager.UpdateTaskStatus("40,1");
            }
            if(strenghTier > 32) {
              taskManager.UpdateTaskStatus("29,1");
            }
            if(strenghTier > 36) {
              taskManager.UpdateTaskStatus("38,1");
            }
      }
    }
	}
