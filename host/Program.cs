using System;

// The start: builds _PreloadScene as the Unity player does, then reads typed commands, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		var host = new GameHost(Console.Out);
		host.Start();
		Console.Out.WriteLine("ready: " + host.SceneName + " (commands: show, click, type, set, call, wait, pause, resume, quit)");
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			if (!host.Execute(line)) break;
		}
		return 0;
	}
}
