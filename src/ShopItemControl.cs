using UnityEngine;
using UnityEngine.UI;

public class ShopItemControl : MonoBehaviour
{
    // Reference
    public Item item;
    public Text itemName;
    public Text itemPrice;
    public Text itemNumber;
    public Image unitImage;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Relies on a scene object named exactly "ShopSystem".
    /// </summary>
    public void OpenShopItemDetail()
    {
        GameObject shopSystem = GameObject.Find("ShopSystem");
        shopSystem.GetComponent<ShopSceneSystem>().OpenDetail(item, this.gameObject);

    }

    // Once bought
    public void UpdateSoldOutText()
    {
        this.itemPrice.text = "已购买";
    }


}
