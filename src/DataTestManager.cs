using UnityEngine;

public class DataTestManager : MonoBehaviour
{
    PlayerData playerData;
    // Start is called before the first frame update
    void Start()
    {
        playerData = new PlayerData();
        playerData.init();
        playerData.name = "tester";
        // Loads every special event by key with a fresh PlayerData named tester; the loaded events
        // are discarded. A format error surfaces when the scene starts.
        TestSpecialEventsFormat();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TestSpecialEventsFormat() {
        DatabaseEvent.initSpecialEventMap(playerData);
        var map = DatabaseEvent.getSpecialMap();
        foreach (var entry in map) {
            DatabaseEvent.LoadEventJson(entry.Key, playerData);
        }
    }
}
