// Stand-in for the game's web server: blind dates, pets' dates and friendship, marriage, mating, pregnancy, birth, babies, adoption and divorce.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// How close two pets are: levels 0-4 come from dates, 5 is married.
	public class PetRelation
	{
		public int Level, Exp;
	}

	// A mating agreed by both owners: the female gets pregnant in it when the success roll comes up.
	public class MatingRoom
	{
		public string Id = "";
		public User Asker, Answerer, BabyOwner;
		public Pet Female, Male;
		public bool Used;
	}

	// A baby not yet adopted, in a baby room or the adoption centre (until Expires).
	public class Baby
	{
		public string AdoptNum = "";
		public int RaceId, Veins, Sex, Half, Generation, Expires;
		public string Features = "0,0,0,0", FatherName = "", MotherName = "";
	}

	public partial class Pet
	{
		public int SpouseId, Generation = 1;
		public MatingRoom Pregnancy;
	}

	public partial class User
	{
		public List<Baby> Babies = new List<Baby>();
		public int MatingDay = -1, MatingsToday;
	}

	public partial class Server
	{
		public const int RelationUpExp = 2000, ProposeMoney = 10000, DrugGold = 10, PregnancyTime = 72 * 3600, AdoptionTime = 3 * 86400, BlindDateLevel = 20;
		public Dictionary<string, PetRelation> Relations = new Dictionary<string, PetRelation>();
		public Dictionary<string, MatingRoom> MatingRooms = new Dictionary<string, MatingRoom>();
		public Dictionary<string, Baby> AdoptionCentre = new Dictionary<string, Baby>();
		public Dictionary<int, int[]> MatingAsks = new Dictionary<int, int[]>(); // type-3 alert id → {asker's pet, answerer's pet, babyOwner}

		public PetRelation RelationOf(Pet a, Pet b)
		{
			string key = Math.Min(a.Id, b.Id) + "_" + Math.Max(a.Id, b.Id);
			PetRelation rel;
			if (!Relations.TryGetValue(key, out rel))
				Relations[key] = rel = new PetRelation();
			return rel;
		}

		// The other user's pet named in the form (fid, fpid), and mine (pid).
		(User f, Pet mine, Pet theirs) DatePair(Req r)
		{
			User u = SessionUser(r);
			User f = UserById(r.I("fid"));
			if (f == u)
				throw new Fail("不能和自己的狗狗约会");
			Pet mine = PetOf(u, r.I("pid"));
			Pet theirs = PetOf(f, r.I("fpid"));
			if (mine.Sex == theirs.Sex)
				throw new Fail("相同性别的狗狗不能约会");
			return (f, mine, theirs);
		}

		[Path("/BlindDate/listPet")]
		JObject BlindDateList(Req r)
		{
			User u = SessionUser(r);
			int sex = r.I("sex"), page = Math.Max(1, r.I("page"));
			const int perPage = 6;
			JArray list = new JArray(Users.Values.Where(x => x != u && x.Created).SelectMany(HomePets)
				.Where(p => p.Level >= BlindDateLevel && p.Sex == sex).OrderBy(p => p.Id)
				.Skip((page - 1) * perPage).Take(perPage)
				.Select(p => new JObject
				{
					["0"] = p.OwnerId, ["1"] = UserById(p.OwnerId).Nickname, ["2"] = p.Name,
					["3"] = (p.Half != 0 ? 10000 : 0) + p.Generation, ["4"] = p.Id, ["5"] = p.Veins,
				}));
			return Counted(u, new JObject { ["petList"] = list });
		}

		[Path("/Mate/petFriendly")]
		JObject PetFriendly(Req r)
		{
			User u = SessionUser(r);
			User f = UserById(r.I("fid"));
			JArray rels = new JArray();
			foreach (Pet mine in HomePets(u))
				foreach (Pet theirs in HomePets(f))
				{
					PetRelation rel = RelationOf(mine, theirs);
					rels.Add(new JObject { ["fid"] = mine.Id + "_" + theirs.Id, ["level"] = rel.Level, ["exp"] = rel.Exp, ["upexp"] = RelationUpExp });
				}
			return Counted(u, new JObject { ["relations"] = rels });
		}

		// A date action (did 3, 4 or 5) costs the pet energy and brings the two closer.
		[Path("/Mate/petDate")]
		JObject PetDate(Req r)
		{
			User u = SessionUser(r);
			var (f, mine, theirs) = DatePair(r);
			int did = r.I("did");
			if (did < 3 || did > 5)
				throw new Fail("没有这个约会动作");
			int energy = 5 * (did - 2), exp = 100 * (did - 2);
			PetRelation rel = RelationOf(mine, theirs);
			if (rel.Level >= 4)
				throw new Fail("你们的关系已达到满级，可以去结婚了哦！");
			Age(mine);
			if (mine.Energy < energy)
				throw new Fail("行动力不足");
			mine.Energy -= energy;
			rel.Exp += exp;
			while (rel.Exp >= RelationUpExp && rel.Level < 4)
			{
				rel.Exp -= RelationUpExp;
				rel.Level++;
			}
			if (rel.Level == 4)
				rel.Exp = 0;
			Act(u, "date");
			return Counted(u, new JObject { ["curtExp"] = rel.Exp, ["curtLv"] = rel.Level, ["decEn"] = energy, ["addExp"] = exp });
		}

		[Path("/Mate/petPropose")]
		JObject PetPropose(Req r)
		{
			User u = SessionUser(r);
			var (f, mine, theirs) = DatePair(r);
			if (RelationOf(mine, theirs).Level != 4)
				throw new Fail("狗狗要先成为爱人关系才能求婚");
			if (mine.Level < BlindDateLevel || theirs.Level < BlindDateLevel)
				throw new Fail("狗狗成年后才能结婚哦，先把狗狗升到20级吧！");
			if (mine.SpouseName != "" || theirs.SpouseName != "")
				throw new Fail("狗狗已经结过婚了");
			if (u.Money < ProposeMoney)
				throw new Fail("银币不足，求婚需要花费" + ProposeMoney + "银币");
			u.Money -= ProposeMoney;
			Alert a = AddAlert(f, 1, u.Nickname + " 的 " + mine.Name + " 向你的 " + theirs.Name + " 求婚，同意吗？", u, theirs.Veins, mine.Veins);
			a.Answer = opera => AnswerProposal(f, u, theirs, mine, opera);
			return Counted(u, new JObject { ["curtMoney"] = u.Money });
		}

		// The answer to a proposal (opera 1 yes, 2 no): a yes marries the two pets, a no gives the money back.
		JObject AnswerProposal(User u, User asker, Pet mine, Pet theirs, int opera)
		{
			if (opera != 1)
			{
				asker.Money += ProposeMoney;
				AddAlert(asker, 0, u.Nickname + " 拒绝了 " + theirs.Name + " 的求婚，" + ProposeMoney + "银币已退还", u);
				return new JObject();
			}
			if (mine.SpouseName != "" || theirs.SpouseName != "")
			{
				asker.Money += ProposeMoney;
				throw new Fail("狗狗已经结过婚了");
			}
			mine.SpouseName = theirs.Name;
			mine.SpouseId = theirs.Id;
			theirs.SpouseName = mine.Name;
			theirs.SpouseId = mine.Id;
			RelationOf(mine, theirs).Level = 5;
			AddAlert(asker, 0, u.Nickname + " 同意了求婚，" + theirs.Name + " 和 " + mine.Name + " 结婚了", u);
			return new JObject();
		}

		[Path("/Mate/sendMatingReq")]
		JObject SendMatingReq(Req r)
		{
			User u = SessionUser(r);
			var (f, mine, theirs) = DatePair(r);
			int babyOwner = r.I("babyOwner");
			if (mine.SpouseId != theirs.Id)
				throw new Fail("只有夫妻才能生宝宝");
			if (mine.BabyTime != 0 || theirs.BabyTime != 0)
				throw new Fail("狗狗已经怀孕了");
			Alert a = AddAlert(f, 3, u.Nickname + " 的 " + mine.Name + " 想和你的 " + theirs.Name + " 生狗宝宝，同意吗？", u);
			MatingAsks[a.Msid] = new[] { mine.Id, theirs.Id, babyOwner };
			a.Answer = opera => AcceptMating(f, a, opera);
			return Counted(u, new JObject());
		}

		// The answer to a type-3 mating alert (opera 5 yes, else no): a yes opens a mating room ({todayNum, roomId}).
		public JObject AcceptMating(User u, Alert a, int opera)
		{
			int[] ask;
			if (!MatingAsks.TryGetValue(a.Msid, out ask))
				throw new Fail("这个请求已经失效了");
			MatingAsks.Remove(a.Msid);
			User asker = UserById(a.FromId);
			Pet theirs = PetOf(asker, ask[0]), mine = PetOf(u, ask[1]);
			if (opera != 5)
			{
				AddAlert(asker, 0, u.Nickname + " 拒绝了 " + theirs.Name + " 的交配请求", u);
				return new JObject();
			}
			if (mine.BabyTime != 0 || theirs.BabyTime != 0)
				throw new Fail("狗狗已经怀孕了");
			if (u.MatingDay != DayNumber())
			{
				u.MatingDay = DayNumber();
				u.MatingsToday = 0;
			}
			u.MatingsToday++;
			MatingRoom room = new MatingRoom
			{
				Id = "R" + NewId(), Asker = asker, Answerer = u, BabyOwner = ask[2] == 0 ? asker : u,
				Female = mine.Sex == 2 ? mine : theirs, Male = mine.Sex == 2 ? theirs : mine,
			};
			MatingRooms[room.Id] = room;
			return new JObject { ["todayNum"] = u.MatingsToday, ["roomId"] = room.Id };
		}

		// The mating itself: each drug (10 gold) adds 3 % to a 10 % chance.
		[Path("/Mate/sendSuccessRate")]
		JObject SendSuccessRate(Req r)
		{
			User u = SessionUser(r);
			MatingRoom room;
			if (!MatingRooms.TryGetValue(r.S("roomId"), out room) || room.Answerer != u || room.Used)
				throw new Fail("交配房间已经失效了");
			int drugs = r.I("drugNum");
			if (drugs < 0 || drugs > 30)
				throw new Fail("bad drugNum");
			if (u.Gold < drugs * DrugGold)
				throw new Fail("金币不足");
			u.Gold -= drugs * DrugGold;
			room.Used = true;
			MatingRooms.Remove(room.Id);
			bool success = rand.Next(100) < 10 + 3 * drugs;
			Pet female = room.Female;
			if (success)
			{
				female.BabyTime = Now() + PregnancyTime;
				female.Pregnancy = room;
			}
			int askerDog = success && female.OwnerId == room.Asker.Id ? female.Id : 0;
			string result = success ? female.Name + " 怀孕了，72小时后就能生下狗宝宝" : room.Male.Name + " 和 " + room.Female.Name + " 这次没有怀上宝宝";
			AddAlert(room.Asker, 4, result, u, askerDog);
			r.Info = result; // PregnantState goes back to the Room only when the reply has an info text
			return Counted(u, new JObject { ["success"] = success ? 1 : 0, ["pid"] = female.Id, ["haveBabyTime"] = female.BabyTime });
		}

		[Path("/Mate/deliver")]
		JObject Deliver(Req r)
		{
			User u = SessionUser(r);
			Pet p = PetOf(u, r.I("pid"));
			if (p.BabyTime == 0 || p.Pregnancy == null)
				throw new Fail("狗狗没有怀孕");
			if (Now() < p.BabyTime)
				throw new Fail("还没到生宝宝的时间");
			MatingRoom room = p.Pregnancy;
			p.BabyTime = 0;
			p.Pregnancy = null;
			User owner = room.BabyOwner;
			int count = 1 + rand.Next(3);
			for (int i = 0; i < count; i++)
			{
				Pet parent = rand.Next(2) == 0 ? room.Female : room.Male;
				owner.Babies.Add(new Baby
				{
					AdoptNum = NewId().ToString(), RaceId = parent.RaceId, Veins = parent.Veins, Sex = 1 + rand.Next(2), Features = parent.Features,
					Half = room.Female.RaceId != room.Male.RaceId || room.Female.Half != 0 || room.Male.Half != 0 ? 1 : 0,
					Generation = Math.Max(room.Female.Generation, room.Male.Generation) + 1,
					FatherName = room.Male.Name, MotherName = room.Female.Name,
				});
			}
			owner.BabyNum = owner.Babies.Count;
			if (owner != u)
				AddAlert(owner, 5, p.Name + " 生下了 " + count + " 只狗宝宝，去看护室看看吧", u);
			string msg = p.Name + " 生下了 " + count + " 只狗宝宝" + (owner == u ? "" : "，狗宝宝归 " + owner.Nickname + " 所有");
			return Counted(u, new JObject { ["msg"] = msg, ["ownerId"] = owner.Id });
		}

		static JObject BabyJson(Baby b)
		{
			return new JObject { ["adoptNum"] = b.AdoptNum, ["race_id"] = b.RaceId, ["veins"] = b.Veins, ["sex"] = b.Sex, ["features"] = b.Features };
		}

		// A user's baby room (uid: a friend's, when visiting).
		[Path("/Mate/babyRoom")]
		JObject BabyRoom(Req r)
		{
			User u = SessionUser(r);
			User of = r.Has("uid") ? UserById(r.I("uid")) : u;
			return Counted(u, new JObject { ["babies"] = new JArray(of.Babies.Take(3).Select(BabyJson)) });
		}

		// Makes a baby a pet of the user.
		Pet Adopt(User u, Baby b, string name)
		{
			name = name.Trim();
			if (name.Length == 0 || name.Length > 10)
				throw new Fail("名字长度应为1-10个字");
			if (HomePets(u).Count() >= Math.Min(3, u.HomePetMax))
				throw new Fail("家里的宠物已满");
			Pet p = NewPet(u, b.RaceId, name, b.Sex, b.Veins);
			p.Features = b.Features;
			p.Half = b.Half;
			p.Generation = b.Generation;
			p.FatherName = b.FatherName;
			p.MotherName = b.MotherName;
			return p;
		}

		// What to do with a baby: 1 adopt it, 2 abandon it, 3 give it to the adoption centre.
		[Path("/Mate/operaBaby")]
		JObject OperaBaby(Req r)
		{
			User u = SessionUser(r);
			string num = r.S("adoptNum");
			int opera = r.I("opera");
			Baby b = u.Babies.FirstOrDefault(x => x.AdoptNum == num);
			if (b == null)
				throw new Fail("没有这只狗宝宝");
			JObject data = new JObject();
			if (opera == 1)
				data["pet"] = PetJson(Adopt(u, b, r.S("name")));
			else if (opera == 3)
			{
				b.Expires = Now() + AdoptionTime;
				AdoptionCentre[b.AdoptNum] = b;
			}
			else if (opera != 2)
				throw new Fail("bad opera");
			u.Babies.Remove(b);
			u.BabyNum = u.Babies.Count;
			return Counted(u, data);
		}

		Baby CentreBaby(string num)
		{
			Baby b;
			if (!AdoptionCentre.TryGetValue(num, out b) || b.Expires <= Now())
			{
				AdoptionCentre.Remove(num);
				throw new Fail("没有这个领养编号的狗宝宝");
			}
			return b;
		}

		[Path("/Mate/previewAdoptNum")]
		JObject PreviewAdoptNum(Req r)
		{
			User u = SessionUser(r);
			Baby b = CentreBaby(r.S("adoptNum").Trim());
			JObject data = BabyJson(b);
			data.Remove("adoptNum");
			return Counted(u, data);
		}

		[Path("/Mate/useAdoptNum")]
		JObject UseAdoptNum(Req r)
		{
			User u = SessionUser(r);
			Baby b = CentreBaby(r.S("adoptNum").Trim());
			Pet p = Adopt(u, b, r.S("name"));
			AdoptionCentre.Remove(b.AdoptNum);
			return Counted(u, new JObject { ["pet"] = PetJson(p) });
		}

		[Path("/Mate/divorce")]
		JObject Divorce(Req r)
		{
			User u = SessionUser(r);
			Pet p = PetOf(u, r.I("pid"));
			if (p.SpouseId == 0)
				throw new Fail("狗狗还没有结婚");
			Pet spouse = Users.Values.SelectMany(x => x.Pets).FirstOrDefault(x => x.Id == p.SpouseId);
			p.SpouseName = "";
			p.SpouseId = 0;
			if (spouse != null)
			{
				spouse.SpouseName = "";
				spouse.SpouseId = 0;
				RelationOf(p, spouse).Level = 4;
				User other = UserById(spouse.OwnerId);
				if (other != u)
					AddAlert(other, 0, u.Nickname + " 的 " + p.Name + " 和 " + spouse.Name + " 离婚了", u);
			}
			return Counted(u, new JObject());
		}
	}
}
