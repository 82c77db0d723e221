using System;

/// <summary>
/// Starts the game on its splash scene and reads commands, one a line, from standard input.
/// Options: --prefs FILE (PlayerPrefs, default game.prefs) and --screen WxH (default 480x800).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "game.prefs";
		int width = 480, height = 800;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
			{
				prefs = args[++i];
			}
			else if (args[i] == "--screen" && i + 1 < args.Length && args[i + 1].Split('x').Length == 2)
			{
				string[] size = args[++i].Split('x');
				width = int.Parse(size[0]);
				height = int.Parse(size[1]);
			}
			else
			{
				Console.Error.WriteLine("usage: Example [--prefs FILE] [--screen WxH]");
				return 2;
			}
		}

		Session session = new Session(prefs, width, height, Console.Out);
		string line;
		while (!session.Ended && (line = Console.ReadLine()) != null)
		{
			if (Console.IsInputRedirected)
			{
				Console.WriteLine("> " + line);
			}
			session.Run(line);
		}
		if (!session.Ended)
		{
			session.Run("quit");
		}
		return 0;
	}
}
