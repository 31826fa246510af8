/// <summary>
/// Imported with "using static" by Event, DatabaseTutorial and DatabaseWugong, which use none of
/// its members; no shared helper is needed yet.
/// </summary>
public static class UtilityMethods
{
}
