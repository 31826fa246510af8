/*
 * Holds the task detail panel's texts, frame image and redeem button, which TaskManager fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskDetailControl : MonoBehaviour
{
    public Text detailText;
    public Text rewardText;
    public Text buttonText;
    public Image frameImage;

    public Button redeemButton;
}
