/*
 * Holds one task entry's text, frame and button, which TaskManager wires up.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskEntryConrol : MonoBehaviour
{
    public Text description;
    public Button detailButton;
    public Image frameImage;
}
