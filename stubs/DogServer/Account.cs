// Stand-in for the game's web server: accounts, log on, the user/pet/item replies, the seeded users and the background sync.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	public partial class User
	{
		public string Sign = "", Head = "";
		public byte[] HeadImage;
		public int PackageMax = 100, HomePetMax = 1, HotelPetMax = 1, Vip, VipRem, Points, Guide, BabyNum;
		public int CompMission, ActiveGift; // completed missions and active gifts, as compMission/activeGift
		public bool LvUp; // a level-up not yet reported in userLv
		public int NewSysMsgs, NewChatMsgs, NewAlertMsgs;
		public List<int> Garbs = new List<int>(); // garbage types lying at home (at most 5)
		public int LastGarb;
		public int LvupExp { get { return Level * 100; } }
		public int Hour24 = 1, BgMusic = 1, AutoSave = 1, PushNotify = 1, AddFriendValid = 1;
	}

	public partial class Server
	{
		public const int GarbEvery = 1800; // a new piece of garbage every half hour

		static string Md5(string s)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
		}

		string Token()
		{
			return Guid.NewGuid().ToString("N");
		}

		User NewAccount(string account, string password)
		{
			User u = new User { Id = NewId(), Account = account, Password = password, LoginKey = Token() };
			MoreTables.Load();
			u.Guide = MoreTables.Guides.FirstOrDefault(); // a new player starts at the first guide
			u.LastGarb = Now();
			Users[u.Id] = u;
			StartingBag(u);
			return u;
		}

		// The items a new account starts with: food, water, a drug, shampoo, the energy item and a piece of clothing.
		void StartingBag(User u)
		{
			foreach (int type in new[] { 1, 2, 3 })
			{
				ItemRow row = Tables.Items.Values.Where(x => x.Type == type).OrderBy(x => x.Id).FirstOrDefault();
				if (row != null)
					Give(u, row.Id, 5);
			}
			ItemRow drug = Tables.Items.Values.Where(x => Category(x) == "durgs").OrderBy(x => x.Id).FirstOrDefault();
			if (drug != null)
				Give(u, drug.Id, 2);
			if (Tables.Items.ContainsKey(80002))
				Give(u, 80002, 3);
			ItemRow cloth = Tables.Items.Values.Where(x => x.Type == 9).OrderBy(x => x.Id).FirstOrDefault();
			if (cloth != null)
				Give(u, cloth.Id);
		}

		// Which list of /User/package an item goes to ("" for money, experience, gold and 谢谢参与, which are given as what they are).
		public static string Category(ItemRow row)
		{
			if (row.Type == 80 || row.Type == 16 || row.Type == 81)
				return "gems";
			if (row.Type >= 6 && row.Type <= 10)
				return "clothes";
			if (row.Type == 12 || row.Type == 13 || (row.Type >= 17 && row.Type <= 20))
				return "furns";
			if (row.Type == 5 || row.Type == 11 || row.Type == 15)
				return "toys";
			if (row.Type >= 1 && row.Type <= 4 || row.Type == 14)
				return "arts";
			return row.Type == 21 ? "durgs" : row.Type == 82 ? "debris" : "";
		}

		// Seeded other users, with pets and furniture, so there are people to find, befriend and visit.
		void Seed()
		{
			string[] names = { "Lily", "Tom", "Coco", "Max" };
			int[] genders = { 2, 1, 2, 1 };
			for (int i = 0; i < names.Length; i++)
			{
				User u = NewAccount("seed" + (i + 1), Md5("seed" + (i + 1)));
				u.Nickname = names[i];
				u.Gender = genders[i];
				u.Created = true;
				u.Guide = 0;
				u.Level = 2 + i * 3;
				u.Sign = "Hello from " + names[i];
				u.Session = "seed-session-" + (i + 1);
				u.HomePetMax = 2;
				int races = Math.Max(1, Tables.Races.Count);
				for (int k = 0; k <= i % 2; k++)
					NewPet(u, 1 + (i + k) % Math.Min(8, races), names[i] + "'s dog " + (k + 1), 1 + (i + k) % 2, 0).Level = i % 2 == 1 ? BlindDateLevel : 1; // Tom's and Max's dogs are grown up: they can go on blind dates
				if (i == 2)
					u.Pets[0].Clean = 40; // Coco's dog wants a bath
				SeedFurniture(u);
				u.Garbs.Add(1 + i % 3);
			}
		}

		// A pet of a race, for a user (used by /Pet/create and the seed).
		public Pet NewPet(User u, int raceId, string name, int sex, int veins)
		{
			RaceRow race;
			Tables.Races.TryGetValue(raceId, out race);
			Pet p = new Pet { Id = NewId(), OwnerId = u.Id, RaceId = raceId, Name = name, Sex = sex, Veins = veins != 0 ? veins : race != null ? race.Veins : 1 };
			p.BaseStrength = race != null ? race.Strength : 10;
			p.BaseSpeed = race != null ? race.Speed : 10;
			p.Born = Now();
			p.Tick = Now();
			u.Pets.Add(p);
			return p;
		}

		// A head image uploaded by a user, for the head URLs handed out; null for any other path.
		public byte[] ServeFile(string path)
		{
			if (!path.StartsWith("/head/") || !path.EndsWith(".png"))
				return null;
			int id;
			if (!int.TryParse(path.Substring(6, path.Length - 10), out id))
				return null;
			User u;
			return Users.TryGetValue(id, out u) ? u.HeadImage : null;
		}

		// The URL of a user's uploaded head image ("" when none).
		public string HeadUrl(User u)
		{
			return u.HeadImage == null ? "" : BaseUrl + "/head/" + u.Id + ".png";
		}

		public void AddExp(User u, int exp)
		{
			u.Exp += exp;
			while (u.Exp >= u.LvupExp)
			{
				u.Exp -= u.LvupExp;
				u.Level++;
				u.LvUp = true;
			}
		}

		// New garbage appears at home over time, up to five pieces.
		public void Litter(User u)
		{
			while (Now() - u.LastGarb >= GarbEvery)
			{
				u.LastGarb += GarbEvery;
				if (u.Garbs.Count < 5)
					u.Garbs.Add(1 + rand.Next(3));
			}
		}

		// The login `user` object, as DogDatabase.AddUser reads it.
		public JObject UserJson(User u)
		{
			Litter(u);
			return new JObject
			{
				["level"] = u.Level, ["exp"] = u.Exp, ["lvupExp"] = u.LvupExp, ["money"] = u.Money, ["gold"] = u.Gold,
				["sign"] = u.Sign, ["head"] = HeadUrl(u), ["packageMax"] = u.PackageMax,
				["furns"] = new JArray(u.Furns.Select(FurnJson)), ["garbs"] = new JArray(u.Garbs),
				["newSysMsgs"] = u.NewSysMsgs, ["newChatMsgs"] = u.NewChatMsgs, ["newAlertMsgs"] = u.NewAlertMsgs,
				["homePetMax"] = u.HomePetMax, ["hotelPetMax"] = u.HotelPetMax, ["guide"] = u.Guide, ["vip"] = u.Vip, ["vipRem"] = u.VipRem,
				["points"] = u.Points, ["missions"] = LoginMissions(u), ["actGift"] = u.ActiveGift, ["babyNum"] = u.BabyNum,
			};
		}

		// A pet, as DogDatabase.AddDog reads it.
		public JObject PetJson(Pet p)
		{
			Age(p);
			return new JObject
			{
				["petId"] = p.Id, ["raceId"] = p.RaceId, ["natureId"] = p.NatureId, ["name"] = p.Name, ["sex"] = p.Sex,
				["level"] = p.Level, ["lvupExp"] = p.LvupExp, ["exp"] = p.Exp,
				["age"] = ((Now() - p.Born) / 86400 + 1).ToString(), ["birthday"] = DateTimeOffset.FromUnixTimeSeconds(p.Born).ToString("yyyy-MM-dd"),
				["veins"] = p.Veins, ["strength"] = p.Strength, ["charm"] = p.Charm, ["speed"] = p.Speed,
				["hungry"] = p.Hungry, ["thirsty"] = p.Thirsty, ["clean"] = p.Clean, ["happy"] = p.Happy,
				["energy"] = p.Energy, ["energyMax"] = p.EnergyMax, ["resumeTime"] = p.ResumeTime(Now()),
				["head"] = p.WornId(6), ["eye"] = p.WornId(7), ["neck"] = p.WornId(8), ["body"] = p.WornId(9), ["foot"] = p.WornId(10),
				["headLv"] = p.WornLv(6), ["eyeLv"] = p.WornLv(7), ["neckLv"] = p.WornLv(8), ["bodyLv"] = p.WornLv(9), ["footLv"] = p.WornLv(10),
				["fname"] = p.FatherName, ["mname"] = p.MotherName, ["sname"] = p.SpouseName, ["half"] = p.Half, ["babyTime"] = p.BabyTime,
				["health"] = p.Health, ["features"] = p.Features,
			};
		}

		// A bag item with every field any list of /User/package reads.
		public JObject ItemJson(Item it)
		{
			ItemRow row = it.Row;
			JObject j = new JObject
			{
				["sid"] = it.Sid, ["bsid"] = it.Sid, ["id"] = it.ItemId, ["n"] = it.Num, ["lv"] = it.Lv,
				["p1"] = row.P1, ["p2"] = row.P2, ["p3"] = row.P3, ["p4"] = row.P4, ["p5"] = row.P5,
			};
			string cat = Category(row);
			if (cat == "furns")
			{
				j["p1"] = it.PlacedAt >= 0 ? 1 : 0;
				j["p2"] = Math.Max(0, it.PlacedAt);
				j["p3"] = it.Expiry;
			}
			else if (cat == "clothes")
			{
				j["p1"] = ClothStrength(it);
				j["p2"] = ClothSpeed(it);
				j["p4"] = it.Expiry;
				j["p5"] = it.WornBy;
			}
			return j;
		}

		// Adds what most callbacks read besides their own fields: compMission, activeGift and userLv (DogDatabase.setTaskOver/setGift/setUserLevel).
		public JObject Reply(User u, JObject data)
		{
			RefreshCounts(u);
			data["compMission"] = u.CompMission;
			data["activeGift"] = u.ActiveGift;
			data["userLv"] = new JObject { ["exp"] = u.Exp, ["lvup"] = u.LvUp ? 1 : 0, ["level"] = u.Level, ["lvupExp"] = u.LvupExp };
			u.LvUp = false;
			return data;
		}
	
		// Other parts of the server may fill the login's (and /Pet/create's) and the sync's message lists here.
		partial void LoginExtras(User u, JObject data);
		partial void SyncExtras(User u, JObject data);

		User ByAccount(string account)
		{
			return Users.Values.FirstOrDefault(x => x.Account == account);
		}

		JObject SysConfig(User u)
		{
			return new JObject { ["hour_24"] = u.Hour24, ["bg_music"] = u.BgMusic, ["auto_save"] = u.AutoSave, ["push_notify"] = u.PushNotify, ["add_friend_valid"] = u.AddFriendValid };
		}

		// The pets at home (not in the hotel), as the login and the visit list them.
		public IEnumerable<Pet> HomePets(User u)
		{
			return u.Pets.Where(p => !p.InHotel);
		}

		[Path("/Account/getGuest")]
		JObject GetGuest(Req r)
		{
			User u = NewAccount("Guest" + Token().Substring(0, 20), "");
			return new JObject { ["account"] = u.Account, ["loginKey"] = u.LoginKey };
		}

		[Path("/Account/register")]
		JObject Register(Req r)
		{
			string account = r.S("account").Trim(), password = r.S("password");
			CheckNewAccount(account, password, r.S("repassword"));
			NewAccount(account, Md5(password));
			return new JObject();
		}

		void CheckNewAccount(string account, string password, string repassword)
		{
			if (account.Length < 4 || account.Length > 20)
				throw new Fail("账号长度应为4-20个字符");
			if (password.Length < 4)
				throw new Fail("密码至少4个字符");
			if (password != repassword)
				throw new Fail("两次输入的密码不一致");
			if (ByAccount(account) != null)
				throw new Fail("该账号已被注册");
		}

		[Path("/Account/binding")]
		JObject Binding(Req r)
		{
			User u = r.User ?? throw new Fail("请先登录");
			if (!u.Account.StartsWith("Guest") || u.Password != "")
				throw new Fail("该账号已经绑定");
			string account = r.S("account").Trim(), password = r.S("password");
			CheckNewAccount(account, password, r.S("repassword"));
			u.Account = account;
			u.Password = Md5(password);
			u.LoginKey = Token();
			return new JObject { ["account"] = u.Account, ["loginKey"] = u.LoginKey };
		}

		[Path("/Account/login")]
		JObject Login(Req r)
		{
			User u = ByAccount(r.S("account"));
			bool ok = u != null && (r.Has("loginKey") ? r.S("loginKey") == u.LoginKey && u.LoginKey != ""
				: r.Has("password") && u.Password != "" && string.Equals(r.S("password"), u.Password, StringComparison.OrdinalIgnoreCase));
			if (!ok)
				throw new Fail("账号或密码错误");
			u.Session = Token();
			JObject data = new JObject
			{
				["session_id"] = u.Session, ["serverTime"] = Now(), ["account"] = u.Account, ["loginKey"] = u.LoginKey,
				["userId"] = u.Id, ["nickname"] = u.Nickname, ["gender"] = u.Gender, ["versionHint"] = "", ["sysConfig"] = SysConfig(u),
			};
			AddLogonExtras(u, data);
			data["user"] = u.Created ? UserJson(u) : new JObject(); // none yet: the client goes to Panel_SetUser
			return data;
		}

		// What the login and /Pet/create replies share: the pets, rewards and the message board.
		void AddLogonExtras(User u, JObject data)
		{
			data["pets"] = new JArray(HomePets(u).Take(3).Select(PetJson));
			data["vipRewards"] = VipRewardsTaken(u);
			data["drawRewards"] = DrawRewardsJson(u);
			data["worldMsgBoard"] = new JArray();
			data["worldSysMsgs"] = new JArray();
			data["sysAnnouncement"] = "";
			LoginExtras(u, data);
		}

		[Path("/Account/createUser")]
		JObject CreateUser(Req r)
		{
			User u = r.User ?? throw new Fail("请先登录");
			if (u.Created)
				throw new Fail("角色已经创建");
			string name = r.S("nickname").Trim();
			int gender = r.I("gender");
			if (name.Length == 0 || name.Length > 10)
				throw new Fail("名字长度应为1-10个字");
			if (gender != 1 && gender != 2)
				throw new Fail("bad gender");
			if (Users.Values.Any(x => x.Created && x.Nickname == name))
				throw new Fail("该昵称已被使用");
			u.Nickname = name;
			u.Gender = gender;
			u.Created = true;
			return new JObject { ["userId"] = u.Id, ["nickname"] = u.Nickname, ["gender"] = u.Gender, ["user"] = UserJson(u), ["sysConfig"] = SysConfig(u) };
		}

		[Path("/Account/logout")]
		JObject Logout(Req r)
		{
			User u = r.User ?? throw new Fail("请先登录");
			u.Session = "";
			return new JObject();
		}

		[Path("/Sync/")]
		JObject Sync(Req r)
		{
			User u = r.User ?? throw new Fail("请先登录");
			Litter(u);
			JObject data = new JObject
			{
				["user"] = new JObject
				{
					["gars"] = new JArray(u.Garbs), ["newSysMsgs"] = u.NewSysMsgs, ["newChatMsgs"] = u.NewChatMsgs, ["newAlertMsgs"] = u.NewAlertMsgs,
					["babyNum"] = u.BabyNum, ["gold"] = u.Gold, ["money"] = u.Money, ["vip"] = u.Vip,
				},
				["pets"] = new JArray(HomePets(u).Select(p =>
				{
					Age(p);
					return new JObject { ["petId"] = p.Id, ["hungry"] = p.Hungry, ["thirsty"] = p.Thirsty, ["happy"] = p.Happy, ["clean"] = p.Clean,
						["energy"] = p.Energy, ["resumeTime"] = p.ResumeTime(Now()), ["health"] = p.Health };
				})),
				["worldMsgs"] = new JArray(), ["worldSysMsgs"] = new JArray(), ["sysNotice"] = "",
			};
			SyncExtras(u, data);
			return Reply(u, data);
		}
	}
}
