// Stand-in for the game's web server: the in-memory state (accounts, users, pets, bag items) and the game's item and race tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DogServer
{
	public partial class User
	{
		public int Id;
		public string Account = "", Password = "", LoginKey = "", Session = "";
		public string Nickname = "";
		public int Gender;
		public bool Created;
		public int Level = 1, Exp, Money = 10000, Gold = 100;
		public List<Pet> Pets = new List<Pet>();
		public List<Item> Bag = new List<Item>();
	}

	public partial class Pet
	{
		public int Id, OwnerId;
		public int RaceId, Sex, Veins;
		public string Name = "";
		public int Level = 1, Exp;
		public int Hungry = 100, Thirsty = 100, Clean = 100, Happy = 100, Energy = 100, EnergyMax = 100, Health;
	}

	public partial class Item
	{
		public int Sid, ItemId, Num = 1, Lv;
		public ItemRow Row { get { return Tables.Item(ItemId); } }
	}

	// One record of the game's Text/database/itembase table (the same file the client reads).
	public class ItemRow
	{
		public int Id, Type, Hold, P1, P2, P3, P4, P5, Validity, DressingLv, Price, Gold;
		public string Name = "";
	}

	// One record of Text/database/petbase.
	public class RaceRow
	{
		public int Id, Strength, Speed, Price, NeedLevel, Veins;
		public string Name = "";
	}

	public static class Tables
	{
		public static Dictionary<int, ItemRow> Items = new Dictionary<int, ItemRow>();
		public static Dictionary<int, RaceRow> Races = new Dictionary<int, RaceRow>();
		public static string Dir;

		public static ItemRow Item(int id)
		{
			ItemRow row;
			if (!Items.TryGetValue(id, out row))
				throw new Fail("no such item " + id);
			return row;
		}

		public static void Load(string dir)
		{
			if (dir == null)
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null && dir == null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src/Assets/Resources/Text/database")))
						dir = Path.Combine(d.FullName, "src/Assets/Resources/Text/database");
			Dir = dir;
			Items.Clear();
			Races.Clear();
			// records end with ';', fields split by '-', field [0] unused (as DogDatabase.loadItemBase / loadPetType read them)
			foreach (string[] f in Records("itembase.txt"))
				Items[int.Parse(f[1])] = new ItemRow { Id = int.Parse(f[1]), Name = f[2], Type = int.Parse(f[3]), Hold = int.Parse(f[5]),
					P1 = int.Parse(f[6]), P2 = int.Parse(f[7]), P3 = int.Parse(f[8]), P4 = int.Parse(f[9]), P5 = int.Parse(f[10]),
					Validity = int.Parse(f[11]), DressingLv = int.Parse(f[12]), Price = int.Parse(f[13]), Gold = int.Parse(f[14]) };
			foreach (string[] f in Records("petbase.txt"))
				Races[int.Parse(f[1])] = new RaceRow { Id = int.Parse(f[1]), Name = f[3], Strength = int.Parse(f[4]), Speed = int.Parse(f[5]),
					Price = int.Parse(f[8]), NeedLevel = int.Parse(f[9]), Veins = int.Parse(f[10]) };
		}

		static IEnumerable<string[]> Records(string file)
		{
			if (Dir == null || !File.Exists(Path.Combine(Dir, file)))
				yield break;
			string[] recs = File.ReadAllText(Path.Combine(Dir, file)).Split(';');
			for (int i = 0; i < recs.Length - 1; i++)
				yield return recs[i].Split('-');
		}
	}

	public partial class Server
	{
		public Dictionary<int, User> Users = new Dictionary<int, User>();
		int nextId = 10001;
		readonly Random rand = new Random(7);
		public int Clock = 0; // seconds added to the real clock by the tests (a pregnancy's 72 h, an output time)

		public int NewId() { return nextId++; }

		// The server clock, in seconds (sent as serverTime; every remaining time is counted on it).
		public int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Clock; }

		public User UserBySession(string session)
		{
			User u = Users.Values.FirstOrDefault(x => x.Session == session && session != "");
			if (u == null)
				throw new Fail("登录已过期,请重新登录");
			return u;
		}

		public User UserById(int id)
		{
			User u;
			if (!Users.TryGetValue(id, out u))
				throw new Fail("no such user");
			return u;
		}

		public Pet PetOf(User u, int petId)
		{
			Pet p = u.Pets.FirstOrDefault(x => x.Id == petId);
			if (p == null)
				throw new Fail("no such pet");
			return p;
		}

		public Item ItemOf(User u, int sid)
		{
			Item it = u.Bag.FirstOrDefault(x => x.Sid == sid);
			if (it == null)
				throw new Fail("no such item");
			return it;
		}

		// Puts num of an item in the bag (stacked where the item stacks, else num pieces of one each) and gives the (first) one.
		public Item Give(User u, int itemId, int num = 1)
		{
			ItemRow row = Tables.Item(itemId);
			Item it = row.Hold > 1 ? u.Bag.FirstOrDefault(x => x.ItemId == itemId) : null;
			if (it == null)
			{
				it = new Item { Sid = NewId(), ItemId = itemId, Num = 0, Expiry = ExpiryFrom(row, Now()) };
				u.Bag.Add(it);
			}
			it.Num += row.Hold > 1 ? num : 1;
			for (int i = 1; i < num && row.Hold <= 1; i++)
				Give(u, itemId);
			return it;
		}

		public void Take(User u, Item it, int num = 1)
		{
			if (it.Num < num)
				throw new Fail("物品数量不足");
			it.Num -= num;
			if (it.Num == 0)
				u.Bag.Remove(it);
		}

		public void Pay(User u, int money, int gold)
		{
			if (u.Money < money)
				throw new Fail("银币不足");
			if (u.Gold < gold)
				throw new Fail("金币不足");
			u.Money -= money;
			u.Gold -= gold;
		}
	}
}
