/*
 * UI references for one sect NPC slot, filled by the inside panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenpaiNpcButtonControl : MonoBehaviour
{
    public Text nameText;
    public Image headImage;
    public Image border;
    public Button button;
}
