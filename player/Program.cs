// The start: the player's console. Settings --site URL (the game's server) and --data DIR (persistentDataPath); typed commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

public static class Program
{
	public static int Main(string[] args)
	{
		string site = "http://127.0.0.1:8080", data = Path.Combine(Path.GetTempPath(), "dogplayer");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--site")
				site = args[i + 1];
			else if (args[i] == "--data")
				data = args[i + 1];
		}
		Player player = new Player(site, data);
		player.RealTime = true;
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!player.Quit)
		{
			string line;
			if (lines.TryTake(out line))
			{
				Console.WriteLine("> " + line);
				Console.Write(player.Do(line));
			}
			else if (lines.IsCompleted)
				break;
			else
				player.Frame();
		}
		return 0;
	}
}
