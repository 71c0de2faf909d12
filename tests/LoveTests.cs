// Tests of the beauty contest (J23) and breeding (J24): the jobs through the game's own scripts, then the rules they rest on.
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class LoveTests
{
	readonly ITestOutputHelper output;
	public LoveTests(ITestOutputHelper output) { this.output = output; }

	static void LogOn(Game g, int seed)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed" + seed, "type InputPwd seed" + seed, "click OnBtnSendLogon", "wait 3");
	}

	[Fact]
	public void Probe()
	{
		using (Game g = new Game())
		{
			LogOn(g, 1);
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + g.Scene);
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + g.Do("click OpenBeautyContest", "wait 1", "show"));
			System.IO.File.AppendAllText("/tmp/love/out.txt", "\n" + string.Join("\n---\n", UnityEngine.Host.Errors.Select(e => e.ToString()).Distinct()));
		}
	}
}
