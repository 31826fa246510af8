using UnityEngine;
using UnityEngine.UI;

public class WugongListItemControl : MonoBehaviour
{
    public Text wugongName;
    public Text wugongType;
    public Image wugongTypeImage;
    public Text wugongLevel;
    public Image wugongLevelBorderImage;
    public Outline wugongLevelBorderOutline;
    public Image wugongButtonBackground;
    public Image isWugongEquippedImage;
    public Wugong wugong;
    /// <summary>
    /// When true, UpdateDetailText returns without showing details.
    /// </summary>
    public bool isPickable = false;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateDetailText() {
        // 可互动的物品不显示详情
        if (isPickable) {
            return;
        }
    }
}
