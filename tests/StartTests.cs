using System.Linq;
using Xunit;

// J1 start-up, J2 log on, J4 sync.
public class StartTests
{
	[Fact]
	public void IntroGoesToLogonAfterTwoSeconds()
	{
		using (Game g = new Game())
		{
			Assert.Equal("Intro", g.Scene);
			Assert.True(g.Db.bg_music);
			g.Do("wait 2.5");
			Assert.Equal("Logon", g.Scene);
			Assert.Contains("panel: Panel_intro", g.Do("show"));
		}
	}

	[Fact]
	public void GuestLogonSetsUpTheUserAndReachesCreate()
	{
		using (Game g = new Game())
		{
			g.Do("wait 2.5", "click OnClickAutoLogon");
			Assert.Contains("panel: Panel_SetUser", g.Do("show"));
			Assert.NotEqual("", g.Db.accInfo.session_id);
			g.Do("type InputNickname Bob", "click OnBtnSetUser", "wait 3");
			Assert.Equal("Create", g.Scene);
			Assert.Equal("Bob", g.Server.Users.Values.Single(u => u.Account == g.Db.accInfo.account).Nickname);
			Assert.Empty(UnityEngine.Host.Errors);
		}
	}
}
