using UnityEngine;

public class DDOL : MonoBehaviour
{
    void Awake()
    {
        // Keeps the whole GameObject and its children alive across scene loads, not just this
        // component.
        DontDestroyOnLoad(gameObject);
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
