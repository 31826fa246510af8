using System;

/// <summary>
/// The saved state of one task in PlayerData.savedTasks; progress as in Task.
/// </summary>
[Serializable]
public class TaskForSave
{
	public int id;
	public int progress;
	public int currentValue;
}
