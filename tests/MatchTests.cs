// Tests of the leaderboards, the race (PvE), the pet arena and the friend PK race (jobs J19-J22) and the rules they rest on.
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class MatchTests
{
	readonly ITestOutputHelper log;

	public MatchTests(ITestOutputHelper log)
	{
		this.log = log;
	}

	static Game LogOn(string who = "seed1")
	{
		Game g = new Game();
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + who, "type InputPwd " + who, "click OnBtnSendLogon", "wait 3");
		return g;
	}

	[Fact]
	public void Probe()
	{
		using (Game g = LogOn())
		{
			log.WriteLine(g.Do("click StartMatch RoomUIHdl", "wait 3", "show"));
			foreach (string e in UnityEngine.Host.Errors)
				log.WriteLine(e);
		}
	}
}
