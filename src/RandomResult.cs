/// <summary>
/// What RandomControl.findPossibleEventId returns when no event can be picked.
/// </summary>
public static class RandomResult
{
	public const int eventIdNoEventFind = -9999;
}
