// Stand-in for the game's web server: furniture in the home, its output, stealing it, and sweeping garbage.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	// A bag item placed at a home position (0-19 the room, 20 wallpaper, 21 carpet, 22 floor), with its output under way.
	public class Furn
	{
		public int Pid;
		public Item Item;
		public int OutputEnd, OutputMoney, OutputExp, OutputPetExp; // OutputEnd: the server time the output is ready, 0 when none is set
		public List<int> Stealers = new List<int>();
	}

	public partial class User
	{
		public List<Furn> Furns = new List<Furn>();
	}

	public partial class Server
	{
		static readonly int[] OutputMins = { 10, 30, 60, 120, 240, 480 }; // SetFurTime.nSetTime

		public JObject FurnJson(Furn f)
		{
			return new JObject
			{
				["pid"] = f.Pid, ["sid"] = f.Item.Sid, ["itemId"] = f.Item.ItemId, ["outputTime"] = f.OutputEnd,
				["outputMoney"] = f.OutputMoney, ["outputExp"] = f.OutputExp, ["outputPetExp"] = f.OutputPetExp,
				["remTime"] = Math.Max(0, f.Item.Expiry - Now()),
			};
		}

		void SeedFurniture(User u)
		{
			int pid = 0;
			foreach (int type in new[] { 20, 17, 19 })
			{
				ItemRow row = Tables.Items.Values.Where(x => x.Type == type).OrderBy(x => x.Id).FirstOrDefault();
				if (row == null)
					continue;
				Item it = Give(u, row.Id);
				Place(u, it, type == 17 ? 20 : type == 19 ? 22 : pid++);
			}
			Furn out1 = u.Furns.FirstOrDefault(f => f.Pid < 20);
			if (out1 != null)
				StartOutput(out1, 10);
		}

		void Place(User u, Item it, int pid)
		{
			it.PlacedAt = pid;
			u.Furns.Add(new Furn { Pid = pid, Item = it });
		}

		void Unplace(User u, Furn f)
		{
			f.Item.PlacedAt = -1;
			u.Furns.Remove(f);
		}

		Furn FurnOf(User u, int sid)
		{
			Furn f = u.Furns.FirstOrDefault(x => x.Item.Sid == sid);
			if (f == null)
				throw new Fail("这件家具没有摆放");
			return f;
		}

		void StartOutput(Furn f, int mins)
		{
			ItemRow row = f.Item.Row;
			int worth = Math.Max(row.Price, row.Gold * 100);
			f.OutputEnd = Now() + mins * 60;
			f.OutputMoney = mins / 2 + worth * mins / 6000;
			f.OutputExp = mins / 30 + 1;
			f.OutputPetExp = mins / 60 + 1;
			f.Stealers.Clear();
		}

		// psnId 20/21/22 take wallpaper, carpet, floor; 0-19 other furniture. operation 1 places (replacing what was there), 0 takes away.
		[Path("/Home/changeFurniture")]
		JObject ChangeFurniture(Req r)
		{
			User u = Me(r);
			Item it = ItemOf(u, r.I("itemSid"));
			int pid = r.I("psnId"), op = r.I("operation"), type = it.Row.Type;
			if (Category(it.Row) != "furns" || pid < 0 || pid > 22)
				throw new Fail("不能摆放");
			int replaced = 0;
			if (op == 1)
			{
				int want = type == 17 ? 20 : type == 18 ? 21 : type == 19 ? 22 : -1;
				if (want >= 0 ? pid != want : pid >= 20)
					throw new Fail("不能摆放在这里");
				if (it.PlacedAt >= 0)
					throw new Fail("这件家具已经摆放");
				if (it.Expiry < Now())
					throw new Fail("这件家具已经过期");
				Furn old = u.Furns.FirstOrDefault(f => f.Pid == pid);
				if (old != null)
				{
					if (pid < 20)
						throw new Fail("这个位置已经有家具");
					replaced = old.Item.Sid;
					Unplace(u, old);
				}
				Place(u, it, pid);
			}
			else
			{
				Furn f = FurnOf(u, it.Sid);
				if (f.Pid != pid)
					throw new Fail("位置不符");
				Unplace(u, f);
			}
			return Reply(u, new JObject { ["itemSid"] = it.Sid, ["itemId"] = it.ItemId, ["psnId"] = pid, ["operation"] = op, ["replaceId"] = replaced });
		}

		[Path("/Home/moveFurniture")]
		JObject MoveFurniture(Req r)
		{
			User u = Me(r);
			int from = r.I("oldPsn"), to = r.I("newPsn");
			Furn f = u.Furns.FirstOrDefault(x => x.Pid == from);
			if (f == null || from >= 20)
				throw new Fail("这个位置没有家具");
			if (to < 0 || to >= 20 || u.Furns.Any(x => x.Pid == to))
				throw new Fail("不能摆放在这里");
			f.Pid = to;
			f.Item.PlacedAt = to;
			return Reply(u, new JObject { ["sid"] = f.Item.Sid, ["itemId"] = f.Item.ItemId });
		}

		[Path("/Home/setOutputTime")]
		JObject SetOutputTime(Req r)
		{
			User u = Me(r);
			Furn f = FurnOf(u, r.I("itemSid"));
			int mins = r.I("mins");
			if (!OutputMins.Contains(mins))
				throw new Fail("bad mins");
			if (f.Pid >= 20)
				throw new Fail("这件家具没有产出");
			if (f.OutputEnd != 0)
				throw new Fail("产出还没有收取");
			if (f.Item.Expiry < Now())
				throw new Fail("这件家具已经过期");
			StartOutput(f, mins);
			return Reply(u, new JObject { ["outputMoney"] = f.OutputMoney, ["outputExp"] = f.OutputExp, ["outputPetExp"] = f.OutputPetExp });
		}

		[Path("/Home/speedUpOut")]
		JObject SpeedUpOut(Req r)
		{
			User u = Me(r);
			Furn f = FurnOf(u, r.I("itemSid"));
			if (f.OutputEnd == 0 || f.OutputEnd <= Now())
				throw new Fail("没有需要加速的产出");
			Pay(u, 0, (f.OutputEnd - Now()) / 3000 + 1); // as FurState shows the price
			f.OutputEnd = Now();
			return Reply(u, new JObject { ["currentGold"] = u.Gold });
		}

		[Path("/Home/getOutput")]
		JObject GetOutput(Req r)
		{
			User u = Me(r);
			Furn f = FurnOf(u, r.I("itemSid"));
			if (f.OutputEnd == 0)
				throw new Fail("没有产出");
			if (f.OutputEnd > Now())
				throw new Fail("产出时间还没到");
			int money = f.OutputMoney;
			u.Money += money;
			AddExp(u, f.OutputExp);
			List<Pet> pets = HomePets(u).ToList();
			foreach (Pet p in pets)
				AddPetExp(p, f.OutputPetExp);
			f.OutputEnd = f.OutputMoney = f.OutputExp = f.OutputPetExp = 0;
			return Reply(u, new JObject
			{
				["outputMoney"] = money,
				["pets"] = new JArray(pets.Select(p => new JObject { ["petId"] = p.Id, ["level"] = p.Level, ["exp"] = p.Exp, ["lvupExp"] = p.LvupExp,
					["strength"] = p.Strength, ["speed"] = p.Speed, ["charm"] = p.Charm })),
			});
		}

		public void AddPetExp(Pet p, int exp)
		{
			p.Exp += exp;
			while (p.Exp >= p.LvupExp)
			{
				p.Exp -= p.LvupExp;
				p.Level++;
				p.BaseStrength++;
				p.BaseSpeed++;
			}
		}

		// A visitor takes a tenth of a ready output, once per output.
		[Path("/Friend/stealingOutput")]
		JObject StealingOutput(Req r)
		{
			User u = Me(r);
			User f = UserById(r.I("fid"));
			Furn furn = FurnOf(f, r.I("furnId"));
			if (f == u)
				throw new Fail("不能偷自己的");
			if (furn.OutputEnd == 0 || furn.OutputEnd > Now())
				throw new Fail("产出时间还没到");
			if (furn.Stealers.Contains(u.Id))
				throw new Fail("你已经翻过这件家具了");
			int money = Math.Max(1, furn.OutputMoney / 10);
			money = Math.Min(money, furn.OutputMoney);
			if (money <= 0)
				throw new Fail("已经没有银币了");
			furn.OutputMoney -= money;
			furn.Stealers.Add(u.Id);
			u.Money += money;
			AddExp(u, 1);
			return Reply(u, new JObject { ["money"] = money });
		}

		[Path("/Home/sweep")]
		JObject Sweep(Req r)
		{
			User u = Me(r);
			Litter(u);
			JObject data = SweepOf(u, u, r.I("gid"));
			MissionStep(u, 10070);
			return Reply(u, data);
		}

		[Path("/Friend/sweep")]
		JObject FriendSweep(Req r)
		{
			User u = Me(r);
			User f = UserById(r.I("fid"));
			if (f == u)
				throw new Fail("不能打扫自己的家");
			Litter(f);
			JObject data = SweepOf(u, f, r.I("gid"));
			data["flv"] = new JObject();
			FriendSwept(u, f, data);
			return Reply(u, data);
		}

		// The friends part may fill data["flv"] (friend level, as setFriendLevel reads it) here.
		partial void FriendSwept(User u, User f, JObject data);

		// Removes one garbage piece of that type from the home and pays the sweeper; now and then it holds an item.
		JObject SweepOf(User u, User home, int gid)
		{
			if (!home.Garbs.Remove(gid))
				throw new Fail("这里没有垃圾");
			u.Money += 10;
			AddExp(u, 1);
			JObject got = new JObject();
			if (rand.Next(4) == 0)
			{
				ItemRow row = Tables.Items.Values.Where(x => x.Type == 1 || x.Type == 2).OrderBy(x => x.Id).FirstOrDefault();
				if (row != null)
				{
					Give(u, row.Id);
					got = new JObject { ["id"] = row.Id, ["num"] = 1 };
				}
			}
			return new JObject { ["currentMoney"] = u.Money, ["getItems"] = got };
		}
	}
}
