/*
 * Holds a silver display Text; its Awake and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SilverDisplayControl : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Update()
	{
	}

	public Text silverDisplay;
}
