using System.Collections.Generic;

/// <summary>
/// A title as parsed by DatabaseTitle. type is the slot (1, 2 or 3); only slot 1 effects change
/// speed and stamina regeneration.
/// </summary>
public class Title
{
	public int id;
	public string name;
	public int type;
	public string description;
	public string gainText;
	public string effectDisplay;
	public int colorTier;
	public List<WugongEffect> effectList;
}
