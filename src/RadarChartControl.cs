/*
 * Sends a value array to the linked RadarChart, fixing its maximum at 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarChartControl : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void UpdateRadar(float[] currentValues)
	{
		this.radarChart._maxValue = 1f;
		this.radarChart._valueList = currentValues;
	}

	public RadarChart radarChart;
}
