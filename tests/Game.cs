// The tests' harness: the server stand-in in-process on a free loopback port, and the player's scenes driven by typed commands.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One per test. Dispose must run, because UnityEngine.Host is shared by every test, which is why
/// test parallelization is turned off.
/// </summary>
public class Game : IDisposable
{
	public DogServer.Server Server;
	public Player Player;
	public string Data;

	public Game()
	{
		Server = new DogServer.Server();
		Server.Start(DogServer.Server.FreePort());
		// Each game gets its own data folder, so no test sees another's saved files. Start reuses
		// the folder, so a restart keeps what the last run saved.
		Data = Path.Combine(Path.GetTempPath(), "dogtest-" + Guid.NewGuid().ToString("N"));
		Start();
	}

	// Starts the player again (a new run of the game on the same phone).
	public void Start()
	{
		Player = new Player(Server.BaseUrl, Data);
	}

	public string Do(params string[] lines)
	{
		string output = "";
		foreach (string line in lines)
			output += Player.Do(line);
		return output;
	}

	public string Scene { get { return UnityEngine.Application.loadedLevelName; } }

	public DogDatabase Db { get { return DogDatabase.Instance(); } }

	public void Dispose()
	{
		Server.Stop();
		// This clears the shared host's objects and errors for the next test. A folder that can't
		// be deleted is left behind rather than failing the test.
		UnityEngine.Host.Reset();
		try { Directory.Delete(Data, true); } catch { }
	}
}
