/// <summary>
/// Work item subType meaning no work item, as PreloadSceneSetup.getPowerUp reports it.
/// </summary>
public static class GameItem
{
	public const int S_NULL = 0;
}
