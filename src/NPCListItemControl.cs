using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for one NPC list row; it has no logic of its own.
/// </summary>
public class NPCListItemControl : MonoBehaviour
{
    public Text npcName;
    public Image npcHeadImage;
    public NPC npc;
    public Image friendshipFillRing;
    public GameObject supportObject;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
