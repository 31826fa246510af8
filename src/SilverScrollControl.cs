/*
 * Links a slider to the player's reserved money, showing it and, at home, the pocket money it
 * sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SilverScrollControl : MonoBehaviour
{
	private void Start()
	{
		this.taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
		this.slider.onValueChanged.RemoveAllListeners();
		this.slider.onValueChanged.AddListener(delegate(float f)
		{
			this.ValueChangeCheck();
		});
	}

	private void Update()
	{
	}

	public void ValueChangeCheck()
	{
		// The slider fraction scales maxValue, e.g. 0.3 of 200 gives 60.
		int reservedAmount = (int)Mathf.Round(this.maxValue * this.slider.value);
		// Reserving at least 50 reports a task status; taskManager is found by tag in Start and
		// may be null.
		if (reservedAmount >= 50 && this.taskManager != null)
		{
			this.taskManager.UpdateTaskStatus("43,1");
		}
		UniversalClass.playerData.reservedMoney = reservedAmount;
		this.silverText.text = reservedAmount + "  文";
		if (UniversalClass.playerData.atHome)
		{
			// Pocket money is the smaller of the reserve and current silver.
			int pocketAmount = (UniversalClass.playerData.silver >= reservedAmount) ? reservedAmount : UniversalClass.playerData.silver;
			this.pocketSilverText.text = "携带盘缠:  " + pocketAmount + "  文";
			UniversalClass.playerData.pocketMoney = pocketAmount;
		}
	}

	public Text silverText;

	public Text pocketSilverText;

	public Slider slider;

	public int maxValue;

	private TaskManager taskManager;
}
