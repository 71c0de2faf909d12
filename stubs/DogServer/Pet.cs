// Stand-in for the game's web server: pets' needs over time, fondling, feeding, medicine, energy, bathing and clothes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	public partial class Pet
	{
		public const int NeedEvery = 600, EnergyEvery = 300; // a need falls 1 point every 10 minutes; energy comes back 1 point every 5 minutes
		public int NatureId = 1, BaseStrength, BaseSpeed, BaseCharm, Born, Tick, EnergyTick, Half, BabyTime;
		public string FatherName = "", MotherName = "", SpouseName = "", Features = "0,0,0,0";
		public Dictionary<int, Item> Worn = new Dictionary<int, Item>(); // item type (6 head .. 10 foot) → the item worn
		public bool InHotel;
		public int LvupExp { get { return Level * 100; } }

		public int Strength { get { return BaseStrength + Worn.Values.Sum(it => Server.ClothStrength(it)); } }
		public int Speed { get { return BaseSpeed + Worn.Values.Sum(it => Server.ClothSpeed(it)); } }
		public int Charm { get { return BaseCharm + Worn.Values.Sum(it => it.Row.P3); } }

		public int WornId(int type) { Item it; return Worn.TryGetValue(type, out it) ? it.ItemId : 0; }
		public int WornLv(int type) { Item it; return Worn.TryGetValue(type, out it) ? it.Lv : 0; }

		public int ResumeTime(int now)
		{
			return Energy >= EnergyMax ? 0 : EnergyEvery - (now - EnergyTick);
		}
	}

	public partial class Item
	{
		public int Expiry; // the time the piece wears out (furniture p3, clothes p4)
		public int WornBy; // the pet wearing this piece of clothing (p5)
		public int PlacedAt = -1; // the home position of this piece of furniture (p1 placed, p2 position)
	}

	public partial class Server
	{
		// Validity in the item table counts days; 0 lasts for good (ten years).
		public static int ExpiryFrom(ItemRow row, int now)
		{
			return now + (row.Validity > 0 ? row.Validity * 86400 : 10 * 365 * 86400);
		}

		static int Clamp(int v) { return Math.Max(0, Math.Min(100, v)); }

		// Lets the server clock act on a pet: needs fall, energy comes back, an empty need makes it sick.
		public void Age(Pet p)
		{
			int now = Now();
			if (p.Tick == 0)
				p.Tick = p.EnergyTick = now;
			if (p.InHotel)
			{
				p.Tick = now;
				return;
			}
			int steps = (now - p.Tick) / Pet.NeedEvery;
			if (steps > 0)
			{
				p.Tick += steps * Pet.NeedEvery;
				p.Hungry = Clamp(p.Hungry - steps);
				p.Thirsty = Clamp(p.Thirsty - steps);
				p.Clean = Clamp(p.Clean - steps);
				p.Happy = Clamp(p.Happy - steps);
				if (p.Health == 0 && (p.Hungry == 0 || p.Thirsty == 0 || p.Clean == 0))
					p.Health = -1;
			}
			if (p.Energy >= p.EnergyMax)
				p.EnergyTick = now;
			else
			{
				int e = (now - p.EnergyTick) / Pet.EnergyEvery;
				p.Energy = Math.Min(p.EnergyMax, p.Energy + e);
				p.EnergyTick += e * Pet.EnergyEvery;
			}
		}

		public Pet MyPet(Req r, string key = "petId")
		{
			Pet p = PetOf(r.User, r.I(key));
			Age(p);
			return p;
		}
	
		// A pet's id and a few of its fields, as the petStatus replies carry them.
		JObject PetStatus(Pet p, params string[] keys)
		{
			JObject j = new JObject { ["petId"] = p.Id };
			JObject all = PetJson(p);
			foreach (string k in keys)
				j[k] = all[k];
			return j;
		}

		User Me(Req r)
		{
			return r.User ?? throw new Fail("请先登录");
		}

		[Path("/Pet/create")]
		JObject CreatePet(Req r)
		{
			User u = Me(r);
			if (!u.Created)
				throw new Fail("请先创建角色");
			RaceRow race;
			if (!Tables.Races.TryGetValue(r.I("raceId"), out race))
				throw new Fail("没有这种狗狗");
			string name = r.S("name").Trim();
			if (name.Length == 0 || name.Length > 10)
				throw new Fail("名字长度应为1-10个字");
			if (HomePets(u).Count() >= Math.Min(3, u.HomePetMax))
				throw new Fail("家里的宠物已满");
			if (u.Pets.Count > 0 && u.Level < race.NeedLevel)
				throw new Fail("等级不足");
			int sex = r.I("sex");
			Pay(u, 0, u.Pets.Count == 0 ? 0 : race.Price);
			Pet p = NewPet(u, race.Id, name, sex == 2 ? 2 : 1, r.Has("veins") ? r.I("veins") : 0);
			JObject data = new JObject { ["userGold"] = u.Gold, ["pet"] = PetJson(p), ["vipRewards"] = 0 };
			AddLogonExtras(u, data);
			return Reply(u, data);
		}

		[Path("/Pet/fondle")]
		JObject Fondle(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			if (p.Happy < 100)
				AddExp(u, 1);
			p.Happy = Clamp(p.Happy + 5);
			MissionStep(u, 10030);
			MissionStep(u, 20010);
			return Reply(u, new JObject { ["petStatus"] = PetStatus(p, "happy") });
		}

		[Path("/User/userAction")]
		JObject UserAction(Req r)
		{
			User u = Me(r);
			string op = r.S("operating");
			if (op != "CallPet" && op != "CallFriendPet" && op != "GuideGarb" && op != "OpenConvert")
				throw new Fail("unknown action");
			if (op == "GuideGarb")
				MissionStep(u, 10070);
			if (op == "CallPet")
				MissionStep(u, 10050);
			return Reply(u, new JObject());
		}

		// u's food or water from the bag, given to these pets
		void Feed(User u, Item it, List<Pet> pets)
		{
			if (it.Row.Type != 1 && it.Row.Type != 2 && it.Row.Type != 14)
				throw new Fail("这个物品不能喂食");
			Take(u, it);
			foreach (Pet p in pets)
			{
				Age(p);
				p.Hungry = Clamp(p.Hungry + it.Row.P1);
				p.Thirsty = Clamp(p.Thirsty + it.Row.P2);
				p.Happy = Clamp(p.Happy + it.Row.P4);
			}
			AddExp(u, 2);
		}

		[Path("/Pet/feeding")]
		JObject Feeding(Req r)
		{
			User u = Me(r);
			Item it = ItemOf(u, r.I("itemSid"));
			List<Pet> pets = HomePets(u).ToList();
			if (pets.Count == 0)
				throw new Fail("没有宠物");
			Feed(u, it, pets);
			MissionStep(u, it.Row.Type == 2 ? 10020 : 10010);
			return Reply(u, new JObject { ["petStatus"] = new JArray(pets.Select(p => PetStatus(p, "hungry", "thirsty", "happy"))) });
		}

		[Path("/Pet/takePill")]
		JObject TakePill(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			Cure(u, p, ItemOf(u, r.I("itemSid")));
			return Reply(u, new JObject { ["petId"] = p.Id, ["health"] = p.Health });
		}

		// A drug from u's bag cures a sick pet (one's own or a friend's) and fills its needs.
		void Cure(User u, Pet p, Item it)
		{
			if (Category(it.Row) != "durgs")
				throw new Fail("这个物品不是药");
			if (p.Health >= 0)
				throw new Fail("狗狗没有生病，不需要喂药");
			Take(u, it);
			p.Health = 0;
			p.Hungry = p.Thirsty = p.Clean = p.Happy = 100;
			p.Tick = Now();
		}

		[Path("/Pet/addEnergy")]
		JObject AddEnergy(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			Item it = ItemOf(u, r.I("itemSid"));
			if (it.ItemId != 80002)
				throw new Fail("这个物品不能补充体力");
			if (p.Energy >= p.EnergyMax)
				throw new Fail("体力已满");
			Take(u, it);
			p.Energy = Math.Min(p.EnergyMax, p.Energy + (it.Row.P1 > 0 ? it.Row.P1 : p.EnergyMax));
			return Reply(u, new JObject { ["petId"] = p.Id, ["curtEnergy"] = p.Energy });
		}

		[Path("/Pet/bathe")]
		JObject Bathe(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			Wash(u, p, r);
			MissionStep(u, 10040);
			return Reply(u, new JObject { ["petStatus"] = PetStatus(p, "clean", "happy") });
		}

		// Shampoo from u's bag washes a pet (one's own or a friend's; phase: the wash steps done, 0-2).
		void Wash(User u, Pet p, Req r)
		{
			Item it = ItemOf(u, r.I("itemSid"));
			if (it.Row.Type != 3)
				throw new Fail("这个物品不是洗发水");
			if (p.Clean >= 100)
				throw new Fail("这只狗狗不需要洗澡哦！");
			int phase = Math.Max(0, Math.Min(2, r.I("phase")));
			Take(u, it);
			int gain = Math.Max(30, Math.Max(it.Row.P1, it.Row.P3));
			p.Clean = Clamp(p.Clean + gain * (phase + 1) / 3);
			p.Happy = Clamp(p.Happy + 5);
			AddExp(u, 3);
		}

		// operation 1 puts a piece of clothing on (taking off what the pet wore in that place), 0 takes it off.
		[Path("/Pet/changeClothes")]
		JObject ChangeClothes(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			Item it = ItemOf(u, r.I("itemSid"));
			int type = it.Row.Type;
			if (type < 6 || type > 10)
				throw new Fail("这个物品不是衣服");
			int on = 0, off = 0;
			if (r.I("operation") == 1)
			{
				if (it.WornBy != 0)
					throw new Fail("这件衣服被其他宠物穿着中");
				if (it.Expiry < Now())
					throw new Fail("这件衣服已经过期");
				if (p.Level < it.Row.DressingLv)
					throw new Fail("宠物等级不足");
				Item old;
				if (p.Worn.TryGetValue(type, out old))
				{
					old.WornBy = 0;
					off = old.Sid;
				}
				p.Worn[type] = it;
				it.WornBy = p.Id;
				on = it.Sid;
			}
			else
			{
				if (it.WornBy != p.Id)
					throw new Fail("这只宠物没有穿这件衣服");
				p.Worn.Remove(type);
				it.WornBy = 0;
				off = it.Sid;
			}
			return Reply(u, new JObject { ["petId"] = p.Id, ["strength"] = p.Strength, ["speed"] = p.Speed, ["charm"] = p.Charm, ["putOnId"] = on, ["getOffId"] = off });
		}
	}
}
