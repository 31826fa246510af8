/*
 * Shows a skill name as floating text over the battle UI. AddFloatingText is a coroutine, started
 * with StartCoroutine, that spawns the prefab, reveals it, slides and fades it, then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public GameObject floatingWugongObjectPrefab;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Image closeButtonImage;
    public Image resultCanvasImage;
    public Image resultTextBackground;
    public Text resultText;
    public IEnumerator AddFloatingText(string message, int side)
    {
        GameObject floatingWugongObject = Instantiate(floatingWugongObjectPrefab);
        FloatingWugongTextControl textController = floatingWugongObject.GetComponent<FloatingWugongTextControl>();
        textController.wugongDisplayText.text = message;
        floatingWugongObject.transform.SetParent(this.gameObject.transform);

        // Side 1 places the text at (174, 374); any other side at (-174, -374).
        int sideFactor = -1;

        if(side == 1)
        {
            sideFactor = 1;
        }
        floatingWugongObject.transform.localPosition = new Vector3(174 * sideFactor, sideFactor * 374, 0);
        floatingWugongObject.transform.localScale = new Vector3(1, 1, 1);
        // The mask fill rises 0.1 per step over 10 steps, about 0.2 seconds.
        for (int i = 0; i < 10; i++)
        {
            textController.maskImage.fillAmount += 0.1f;
            yield return new WaitForSeconds(0.02f);
        }


        // Over 40 steps the text moves 5 units per step toward the center, e.g. 374 to 179 for
        // side 1, while alpha falls 0.025 per step and reaches zero.
        for (int i = 0; i < 40; i++)
        {
            floatingWugongObject.transform.localPosition = new Vector3(174 * sideFactor, i * -5 * sideFactor + sideFactor * 374, 0);
            if(textController.maskImage.color.a > 0)
            {
                textController.maskImage.color = new Color(textController.maskImage.color.r, textController.maskImage.color.g,
               textController.maskImage.color.b, textController.maskImage.color.a - 0.025f);
            }
           
            yield return new WaitForSeconds(0.02f);
        }
        floatingWugongObject.transform.SetParent(null);
        Destroy(floatingWugongObject);
    }
}
