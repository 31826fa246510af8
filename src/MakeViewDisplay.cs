/*
 * Turns its own GameObject off and on once at start, which re-runs OnDisable and OnEnable on it
 * and its children.
 */
using UnityEngine;
using UnityEngine.UI;

	public class MakeViewDisplay : MonoBehaviour 
	{
		void Start()
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

		void Update()
		{

		}
	}
