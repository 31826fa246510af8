/// <summary>
/// Imported with "using static" by Event and DatabaseTutorial, which use none of its
/// members; no shared constant is needed yet.
/// </summary>
public static class Constants
{
}
