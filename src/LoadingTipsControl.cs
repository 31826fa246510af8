/*
 * Each time the object is enabled, it shows a random tips image with index 1–16 and a random tip
 * with id 1–9 from the tipsData JSON resource. Unity's integer Random.Range excludes its upper
 * bound. JsonHelper wraps the top-level JSON array in an object, because JsonUtility cannot parse
 * a bare array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTipsControl : MonoBehaviour
{
    public Image tipsImage;
    public Text tipsText;
    private static string[] tips = { string.Empty, string.Empty };
    [Serializable]
    public class TipsObj
    {
        public int id;
        public string displayString;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            string newJson = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }
        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        LoaderImage.LoadTipsImage(tipsImage, UnityEngine.Random.Range(1, 17));
        tipsText.text = "提示: " + GetTipsString(UnityEngine.Random.Range(1, 10));
    }

    /// <summary>
    /// Loads and parses the resource on every call, and returns the string of the first entry with
    /// a matching id, or an empty string when no entry matches.
    /// </summary>
    public string GetTipsString(int id)
    {
        string result = string.Empty;
        string path = "tipsData";
        TextAsset textAsset = Resources.Load<TextAsset>(path);

        TipsObj[] tipsObjs = JsonHelper.getJsonArray<TipsObj>(textAsset.text);
        for (int i = 0; i < tipsObjs.Length; i++)
        {
            if (id == tipsObjs[i].id)
            {
                result = tipsObjs[i].displayString;
                break;
            }
        }
        return result;
    }
}
