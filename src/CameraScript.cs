/*
 * Letterboxes or pillarboxes the attached camera once at start so its viewport keeps a 0.5625
 * width-to-height shape, centered on any screen.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    void Awake()
    {

    }

    void Start()
    {
        float screenRadio = 0.5625f;
        float currentScreenRadio = (float)Screen.width / Screen.height;
        float r = currentScreenRadio / screenRadio;

        Camera camera = this.GetComponent<Camera>();

        // E.g. 1080x2400: ratio 0.45, r 0.8, so height 0.8 with 0.1 bars above and below; r of
        // exactly 1 takes the else path with a full viewport.
        if (r < 1)
        {
            Rect rect = camera.rect;
            rect.width = 1;
            rect.height = r;
            rect.x = 0;
            rect.y = (1 - r) / 2;
            camera.rect = rect;
        }


        else
        {
            float r2 = 1/ r;
            Rect rect = camera.rect;
            rect.width = r2;
            rect.height = 1;
            rect.x = (1 - r2) / 2;
            rect.y = 0;
            camera.rect = rect;
        }
    }
}
