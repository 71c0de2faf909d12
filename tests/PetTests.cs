/*
 * Pet tests: each one builds a Game, may change a seeded pet on the server before logging on, then
 * drives the Room, the Create scene or the wash scene with Do commands. The Room helper applies
 * its setter before logon, so the client loads the changed values. Checks compare the server's Pet
 * with the client's Db copy and with live scene objects such as DogMgr, STBinder and CamCtrl.
 * PetErrors then filters the host's error log down to these scripts' stack frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Create a pet, fondle and call, feed and cure, bathe, and the dog's AI in the Room.
public class PetTests
{
	/// <summary>
	/// Runs the optional setter on the server pet before logging on, so the changed needs are what
	/// the client loads. It then requires the Room scene, so a failed logon stops the test here.
	/// </summary>
	static Game Room(string seed, System.Action<DogServer.Pet> set = null)
	{
		Game g = new Game();
		if (set != null)
			set(Pet(g, seed));
		g.Do("wait 2.5", "click OnClickIntroLogon", "type InputAcc " + seed, "type InputPwd " + seed, "click OnBtnSendLogon", "wait 3");
		Assert.Equal("Room", g.Scene);
		return g;
	}

	/// <summary>
	/// Returns the account's first pet. Single throws unless exactly one user has that account.
	/// </summary>
	static DogServer.Pet Pet(Game g, string seed)
	{
		return g.Server.Users.Values.Single(u => u.Account == seed).Pets[0];
	}

	/// <summary>
	/// Matches only stack frames of the form "at Name.", so a script name that appears elsewhere in
	/// an error's text is not counted.
	/// </summary>
	static string[] PetErrors()
	{
		string[] mine = { "DogMgr", "PetFeel", "PetCtrl", "STBinder", "CamCtrl", "DogNeed", "MainUIHdl", "CreateNewPetScript", "DogWashScript", "SmartTree" };
		return Host.Errors.Where(e => mine.Any(m => e.Contains("at " + m + "."))).ToArray();
	}

	/// <summary>
	/// An auto logon with a new nickname has no pet yet, so it must land in the Create scene; the
	/// returned Game is left there for the caller.
	/// </summary>
	static Game Create()
	{
		Game g = new Game();
		g.Do("wait 2.5", "click OnClickAutoLogon", "type InputNickname Rexowner", "click OnBtnSetUser", "wait 3");
		Assert.Equal("Create", g.Scene);
		return g;
	}

	[Fact]
	public void CreatingAPetReachesTheRoomWithIt()
	{
		using (Game g = Create())
		{
			// Picking row 1 of SelPet gives the pet RaceId 2, as asserted below.
			g.Do("click OnClick SelPet/Table/1", "click selSkin", "type InputPetName Rex", "click setPet");
			Assert.Contains("panel: Panel_CreateOver", g.Do("show"));
			g.Do("click EnterRoom", "wait 3");
			Assert.Equal("Room", g.Scene);
			// The user is found through the account the client holds, since the auto logon made it
			// and no seed name exists.
			DogServer.Pet p = g.Server.Users.Values.Single(u => u.Account == g.Db.accInfo.account).Pets.Single();
			Assert.Equal("Rex", p.Name);
			Assert.Equal(2, p.RaceId);
			Assert.Contains("DogHead1/Name: Rex", g.Do("wait 1", "show"));
			Assert.Empty(PetErrors());
		}
	}

	[Fact]
	public void ARaceDearerThanTheGoldMasksTheButton()
	{
		using (Game g = Create())
		{
			GameObject mask = GameObject.Find("CreateNewPetScript").GetComponent<CreateNewPetScript>().maskBtn;
			Assert.False(mask.activeSelf);
			// Every dog type of race 3 is priced one gold above the player's gold. Row 2 picks
			// race 3 and raises the mask, and row 0 lowers it again.
			foreach (DogType t in g.Db.DogTypeList.Values.Where(t => t.race == 3))
				t.price = g.Db.mainUser.gold + 1;
			g.Do("click OnClick SelPet/Table/2");
			Assert.True(mask.activeSelf);
			g.Do("click OnClick SelPet/Table/0");
			Assert.False(mask.activeSelf);
		}
	}

	[Fact]
	public void RubbingTheDogRaisesHappyAndAPressOnTheRoomCallsIt()
	{
		using (Game g = Room("seed1", p => p.Happy = 50))
		{
			// The first tap starts the touch. Each loop pass then rubs between x 300 and x 660,
			// and the six passes take Happy from 50 to 55.
			g.Do("tap dogAgent(Clone) 300 320", "wait 0.5");
			for (int i = 0; i < 6; i++)
				g.Do("tap dogAgent(Clone) 300 320", "tap dogAgent(Clone) 660 320");
			Assert.Equal(55, Pet(g, "seed1").Happy);
			Assert.Equal(55, g.Db.GetDog(Pet(g, "seed1").Id).happy);
			Assert.Contains("panel: Panel_touchMask", g.Do("show"));
			Assert.DoesNotContain("Panel_touchMask", g.Do("click AbortTouch", "wait 0.5", "show"));
			// the call mission (10050) open once the five before it are done; the call completes it
			DogServer.User seed1 = g.Server.Users.Values.Single(u => u.Account == "seed1");
			// Marking the five earlier missions done makes the call mission 10050 appear in the
			// task list.
			seed1.MissionsDone.UnionWith(new[] { 10000, 10010, 10020, 10030, 10040 });
			Assert.Contains("召唤狗狗一次", g.Do("click OpenTask RoomUIHdl", "wait 1", "show"));
			// A press and release on the floor at (480, 100) is the call: the camera must end free
			// and the first dog must hear a call.
			g.Do("click CloseTask RoomUIHdl", "press 480 100", "wait 0.1", "release", "wait 1");
			Assert.Equal(ECamState.CAMSTAT_FREE, CamCtrl.Instance().camState);
			Assert.Equal(EPetHear.HearCall, DogMgr.Instance().Dog[0].GetComponent<PetFeel>().hearType);
			int money = seed1.Money;
			g.Do("click OpenTask RoomUIHdl", "wait 1", "click FinishTask task10050", "wait 1");
			// Finishing the call mission pays 200 money.
			Assert.Equal(money + 200, seed1.Money);
			Assert.Empty(PetErrors());
		}
	}

	[Fact]
	public void FoodFromTheBagFeedsTheDogAndItGoesToTheBowl()
	{
		using (Game g = Room("seed3", p => p.Hungry = 40))
		{
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			// One food from the bag takes Hungry from 40 to 70, so it adds 30.
			Assert.Equal(70, Pet(g, "seed3").Hungry);
			g.Do("wait 2.5");
			Assert.Equal("ShiPen(Clone)", DogMgr.Instance().FeedObj.name);
			STBinder bind = DogMgr.Instance().Dog[0].GetComponent<STBinder>();
			Assert.Equal("HearFeed", bind.tree.valVars.Get("HearType").StrVal);
			Assert.True(bind.tree.FindNode("feed").IsActive());
			// After 2.5 s the bowl exists, the behaviour tree is in its feed node, and the dog
			// stands within 0.5 units of the bowl.
			Assert.True(Vector3.Distance(DogMgr.Instance().Dog[0].transform.position, DogMgr.Instance().FeedObj.transform.position) < 0.5f);
			g.Do("wait 10");
			// Ten seconds later the bowl is gone and the tree's HearType is back to HearNone.
			Assert.True(DogMgr.Instance().FeedObj == null);
			Assert.Equal("HearNone", bind.tree.valVars.Get("HearType").StrVal);
			Assert.Empty(PetErrors());
		}
	}

	[Fact]
	public void TheEnergyDrinkIsRefusedToARestedDogAndGivesEnergyToATiredOne()
	{
		using (Game g = Room("seed1"))
		{
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnPress Panel_NewPack/ItemUcg/treasures", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			// At full energy the drink is refused with 体力已满.
			Assert.Contains("体力已满", g.Do("show"));
			// Energy is lowered on the server while the refusal dialog is open, so the second use
			// is judged on 10.
			Pet(g, "seed1").Energy = 10;
			g.Do("click OnBtnOKYes dialogOK", "click UseItem Panel_NewPack");
			Assert.True(Pet(g, "seed1").Energy > 10);
			Assert.Equal(Pet(g, "seed1").Energy, g.Db.GetDog(Pet(g, "seed1").Id).energy);
			// After one accepted use, the bag holds two of item 80002.
			Assert.Equal(2, g.Server.Users.Values.Single(u => u.Account == "seed1").Bag.Single(x => x.ItemId == 80002).Num);
		}
	}

	[Fact]
	public void PillsAreOnlyForASickDog()
	{
		using (Game g = Room("seed1"))
		{
			// Health 0 counts as healthy, so the pill is refused and Health stays 0.
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnPress Panel_NewPack/ItemUcg/durgs", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			Assert.Contains("不需要喂药", g.Do("show"));
			Assert.Equal(0, Pet(g, "seed1").Health);
		}
		// Health -1 marks the dog sick. The pill must bring it to 0, fill Hungry to 100 and leave
		// the dog's behaviour tree binder enabled.
		using (Game g = Room("seed1", p => { p.Health = -1; p.Hungry = 0; }))
		{
			g.Do("click born1", "wait 1", "click OnClick PackItem0", "click UseItem Panel_NewPack");
			Assert.Equal(0, Pet(g, "seed1").Health);
			Assert.Equal(100, Pet(g, "seed1").Hungry);
			Assert.True(DogMgr.Instance().Dog[0].GetComponent<STBinder>().enabled);
		}
	}

	[Fact]
	public void ShampooLeadsToTheWashAndAWashRaisesClean()
	{
		using (Game g = Room("seed1", p => p.Clean = 40))
		{
			// PackItem2 holds the shampoo, and using it moves to the wash scene.
			g.Do("click OpenPack RoomUIHdl", "wait 1", "click OnClick PackItem2", "click UseItem Panel_NewPack", "wait 3");
			Assert.Equal("wash", g.Scene);
			// scrub the body with the head, the fore legs, the hind legs (mouse held), then rinse them the same way
			g.Do("press 550 300", "wait 7", "press 500 240", "wait 3", "press 300 230", "wait 3", "release", "click startRinse");
			g.Do("press 550 300", "wait 6", "press 500 240", "wait 2", "press 300 230", "wait 2", "release", "wait 12");
			// Clean is only required to rise above 40. The server and the client must agree, and
			// the game must return to the Room.
			Assert.True(Pet(g, "seed1").Clean > 40);
			Assert.Equal(Pet(g, "seed1").Clean, g.Db.GetDog(Pet(g, "seed1").Id).clean);
			Assert.Equal("Room", g.Scene);
			Assert.Empty(PetErrors());
		}
	}
}
