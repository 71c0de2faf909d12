/*
 * Drives the game through the intro, guest, password and registration logons and a timed sync,
 * checking scenes, panels, client database fields and the server's user records. Each test builds
 * its own Game and steps it with typed commands. The "show" command returns the drawn panels and
 * dialogs as text. g.Start begins a new run inside the same Game, which is how the test checks
 * that the next start logs on by itself.
 */
using System.Linq;
using Xunit;

// Start-up, log on, sync.
public class StartTests
{
	/// <summary>
	/// The same seed1 logon steps as SocialTests.LogOn, kept as an array for g.Do.
	/// </summary>
	static string[] LogonSeed1 = { "wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd seed1", "click OnBtnSendLogon", "wait 3" };

	[Fact]
	public void IntroGoesToLogonAfterTwoSeconds()
	{
		using (Game g = new Game())
		{
			Assert.Equal("Intro", g.Scene);
			Assert.True(g.Db.bg_music);
			// The scene is still Intro after 1 second and is Logon after 2.5 seconds in total.
			g.Do("wait 1");
			Assert.Equal("Intro", g.Scene);
			g.Do("wait 1.5");
			Assert.Equal("Logon", g.Scene);
			Assert.Contains("panel: Panel_intro", g.Do("show"));
		}
	}

	[Fact]
	public void GuestLogsOnSetsUpTheUserAndTheNextStartLogsOnFromPlayerPrefs()
	{
		using (Game g = new Game())
		{
			g.Do("wait 2.5", "click OnClickAutoLogon");
			Assert.Contains("panel: Panel_SetUser", g.Do("show"));
			string account = g.Db.accInfo.account;
			Assert.StartsWith("Guest", account);
			// "type" with no object only prints its usage line.
			Assert.Equal("usage: type Object [text]\n", g.Do("type"));
			g.Do("type InputNickname", "click OnBtnSetUser");
			Assert.Contains("DlgLable: 名字不能为空", g.Do("show"));
			g.Do("click OnBtnOKYes dialogOK", "type InputNickname 🐶🐶🐶", "click OnBtnSetUser");
			Assert.Contains("DlgLable: 名字过长，请控制在10个字以内", g.Do("show"));
			g.Do("click OnBtnOKYes dialogOK", "type InputNickname Rex", "click OnBtnSetUser", "wait 3");
			Assert.Equal("Create", g.Scene);
			Assert.Equal("Rex", g.Server.Users.Values.Single(u => u.Account == account).Nickname);

			g.Start();
			// With no typing, the auto logon must reuse the guest account from the first run and
			// land in the Create scene again.
			g.Do("wait 2.5", "click OnClickAutoLogon", "wait 3");
			Assert.Equal(account, g.Db.accInfo.account);
			Assert.Equal("Create", g.Scene);
		}
	}

	[Fact]
	public void AWrongPasswordShowsTheServersInfo()
	{
		using (Game g = new Game())
		{
			g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc seed1", "type InputPwd nope", "click OnBtnSendLogon");
			string shown = g.Do("show");
			Assert.Contains("dialog: dialogOK", shown);
			Assert.Equal("Logon", g.Scene);
			// ?? "" makes a null session and an empty session pass alike.
			Assert.Equal("", g.Db.accInfo.session_id ?? "");
		}
	}

	[Fact]
	public void RegisterThenLogOnWithThePassword()
	{
		using (Game g = new Game())
		{
			g.Do("wait 2.5", "click OnLogonBtnRegist", "type InputRegName rexowner", "type InputRegPwd secret1", "type InputConPwd secret1", "click OnBtnRegister");
			Assert.Contains("panel: Panel_logon", g.Do("show"));
			g.Do("click OnBtnOKYes dialogOK", "type InputAcc rexowner", "type InputPwd secret1", "click OnBtnSendLogon");
			Assert.Contains("panel: Panel_SetUser", g.Do("show"));
			Assert.Equal("rexowner", g.Db.accInfo.account);
		}
	}

	[Fact]
	public void SyncBringsTheServersMoneyIntoTheRoomAndEscapeAsksToExit()
	{
		using (Game g = new Game())
		{
			g.Do(LogonSeed1);
			Assert.Equal("Room", g.Scene);
			g.Server.Users.Values.Single(u => u.Account == "seed1").Money = 12345;
			g.Do("wait 31");
			Assert.Equal(12345, g.Db.mainUser.money);

			// A misspelt key name is rejected with "no key".
			Assert.Equal("no key Escpe\n", g.Do("key Escpe"));
			// Escape reports ExitWithUI on the console, so standard output is captured around the
			// key press and put back before the assertion.
			System.IO.StringWriter log = new System.IO.StringWriter();
			System.IO.TextWriter stdout = System.Console.Out;
			System.Console.SetOut(log);
			g.Do("key Escape");
			System.Console.SetOut(stdout);
			Assert.Contains("ExitWithUI", log.ToString());
		}
	}
}
