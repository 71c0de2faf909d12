// Tests of the home: furniture and its output (J12), garbage (J13), the pet hotel (J25).
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class HomeTests
{
	readonly ITestOutputHelper output;

	public HomeTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	static void LogOn(Game g)
	{
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3");
	}

	[Fact]
	public void Probe()
	{
		using (Game g = new Game())
		{
			LogOn(g);
			output.WriteLine(g.Scene);
			output.WriteLine(g.Do("show"));
			foreach (string e in UnityEngine.Host.Errors)
				output.WriteLine("ERR " + e);
			foreach (UnityEngine.GameObject o in UnityEngine.Host.Objects.Where(o => o.GetComponent<FurniCtrl>() != null || o.GetComponent<SelGrab>() != null))
				output.WriteLine("OBJ " + o.name);
		}
	}
}
