/// <summary>
/// A task group as parsed by DatabaseTask.
/// </summary>
public class TaskGroup
{
	public int id;
	public string name;
}
