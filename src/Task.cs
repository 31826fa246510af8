/// <summary>
/// A task as parsed by DatabaseTask. group is 1 to 5; rewards is a loot box id; progress is
/// 0 locked, 1 new, 2 seen, 3 ready to claim, 4 claimed. Kept in the global namespace, where it
/// takes precedence over System.Threading.Tasks.Task.
/// </summary>
public class Task
{
	public int id;
	public string name;
	public string description;
	public int group;
	public int currentValue;
	public int targetValue;
	public int rewards;
	public int rewardType;
	public int progress;
}
