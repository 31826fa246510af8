/// <summary>
/// A tutorial page as parsed by DatabaseTutorial; displayString is already rich text.
/// </summary>
public class Tutorial
{
	public int id;
	public string name;
	public string displayString;
}
