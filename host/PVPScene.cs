using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static void PVPScene()
	{
	}
}
