// Stand-in for the RadarChart UI plugin: a graphic holding the chart's values; nothing is drawn here.
using UnityEngine.UI;

public class RadarChart : Graphic
{
	// The value that fills the full radius.
	public float _maxValue;

	// One value per axis.
	public float[] _valueList;
}
