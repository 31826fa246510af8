/// <summary>
/// 1-based sect indices (PlayerData.menPaiIndex), in the order of DataBase.menpaiShortNames.
/// </summary>
public static class MenpaiHandler
{
	public const int MEN_SHAO_LIN_INDEX = 2;
}
