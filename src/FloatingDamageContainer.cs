using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prefab root holding the floating text that the battle panel fills in.
/// </summary>
public class FloatingDamageContainer : MonoBehaviour
{
    public FloatingDamageText floatingDamageText;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
