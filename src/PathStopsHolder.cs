using UnityEngine;

/// <summary>
/// Ordered lane waypoints read by FlyingWugong; order sets the travel direction.
/// </summary>
public class PathStopsHolder : MonoBehaviour
{
    public Transform[] pathStops;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
