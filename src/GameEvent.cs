/// <summary>
/// Event.type values of generated events. 2 is the home type: GameEventManager shows it as "家"
/// and counts its attribute rewards as work; a work promotion text is shown at home as well.
/// -2 matches the id of the going-out event, which no branch displays specially.
/// </summary>
public static class GameEvent
{
	public const int E_BACK_HOME = 2;
	public const int E_OUT_HOME = -2;
	public const int E_TEXT = 2;
}
