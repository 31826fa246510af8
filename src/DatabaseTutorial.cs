/*
 * Loads tutorial records from the "tutorialData" text resource into a static cache keyed by id on
 * the first lookup. It then turns one record into a Tutorial whose display text has its inline
 * markers replaced by line breaks and red rich-text color tags.
 */
using System.Collections.Generic;
using UnityEngine;
using static UtilityMethods;
using static Constants;

public class DatabaseTutorial
{
    private static Dictionary<int, TutorialJson> tutorialMap;

    public static void initTutorialMap(PlayerData playerData)
    {
        tutorialMap = new Dictionary<int, TutorialJson>();
        string jsonString = Resources.Load<TextAsset>("tutorialData").text;
        TutorialJson[] tutorials = JsonHelper.getJsonArray<TutorialJson>(jsonString);

        for (int i = 0; i < tutorials.Length; i++)
        {
            tutorialMap[tutorials[i].id] = tutorials[i];
        }
    }

    public static Tutorial LoadTutorialbyId(int tutorialId, PlayerData playerData)
    {
        if (tutorialMap == null)
        {
            initTutorialMap(playerData);
        }

        // Unlike the title lookup, an unknown id returns null here instead of throwing.
        if (!tutorialMap.ContainsKey(tutorialId))
        {
            return null;
        }

        return parseJsonToTutorial(tutorialMap[tutorialId], playerData);
    }

    public static Tutorial parseJsonToTutorial(TutorialJson tutorialJsonObject, PlayerData playerData)
    {
        Tutorial tutorial = new Tutorial();
        tutorial.id = tutorialJsonObject.id;
        tutorial.name = tutorialJsonObject.name;
        tutorial.displayString = tutorialJsonObject.displayString;

        // "=" becomes a line break and square brackets become red color tags. For example, "a=[b]"
        // becomes "a\n<color=#ff0000>b</color>".
        tutorial.displayString = tutorial.displayString.Replace("=", "\n").Replace("[", "<color=#ff0000>").Replace("]", "</color>");

        return tutorial;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // Wraps the bare JSON array under an "array" key, because JsonUtility only parses
            // objects.
            string new_json = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(new_json);
            return wrapper.array;
        }

        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }
    [System.Serializable]
    public class TutorialJson
    {

        public int id;
        public string name;
        public string displayString;
    }
}
