 /*
  * Holds references to the texts and images of one board entry, such as name, value, rank,
  * top-three badge, head image and titles; its own methods do nothing, so other code must fill
  * these fields.
  */
 using UnityEngine;
 
 public class BoardCharControl : MonoBehaviour
 {
     public UnityEngine.UI.Text charNameText;
     public UnityEngine.UI.Text valueText;
     public UnityEngine.UI.Text rankText;
     public GameObject top3obj;
     public UnityEngine.UI.Image top3Image;
     public UnityEngine.UI.Image headImage;
     public UnityEngine.UI.Image headImageBackground;
     public UnityEngine.UI.Text top3Text1;
     public UnityEngine.UI.Text top3Text2;
     public UnityEngine.UI.Text titleText;
     public UnityEngine.UI.Text menpaiText;
 
     // Use this for initialization
     void Start()
     {
 
     }
 
     // Update is called once per frame
     void Update()
     {
 
     }
 
 
 }
