// Stand-in for the game's web server: the pet hotel and the number of pets a home and the hotel hold.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	public partial class Server
	{
		public const int DepositGold = 100, AbandonGold = 200; // as OpenHotelScript asks
		static readonly int[] HomeSlotGold = { 0, 0, 100, 500 }, HotelSlotGold = { 0, 0, 200, 400 }; // gold to open the n-th place

		[Path("/Hotel/listPets")]
		JObject ListHotelPets(Req r)
		{
			User u = Me(r);
			return Reply(u, new JObject
			{
				["pets"] = new JArray(u.Pets.Where(p => p.InHotel).Select(p => new JObject { ["petId"] = p.Id, ["raceId"] = p.RaceId, ["name"] = p.Name,
					["sex"] = p.Sex, ["veins"] = p.Veins, ["strength"] = p.Strength, ["speed"] = p.Speed, ["charm"] = p.Charm })),
			});
		}

		[Path("/Hotel/deposit")]
		JObject Deposit(Req r)
		{
			User u = Me(r);
			Pet p = MyPet(r);
			if (p.InHotel)
				throw new Fail("这只宠物已经在寄养");
			if (HomePets(u).Count() <= 1)
				throw new Fail("不能寄养，家中至少要有一只宠物");
			if (u.Pets.Count(x => x.InHotel) >= u.HotelPetMax)
				throw new Fail("你没有寄养宠物的位置了");
			Pay(u, 0, DepositGold);
			p.InHotel = true;
			return Reply(u, new JObject { ["currentMoney"] = u.Money, ["currentGold"] = u.Gold, ["petId"] = p.Id });
		}

		[Path("/Hotel/getBack")]
		JObject GetBack(Req r)
		{
			User u = Me(r);
			Pet p = PetOf(u, r.I("petId"));
			if (!p.InHotel)
				throw new Fail("这只宠物不在寄养");
			if (HomePets(u).Count() >= Math.Min(3, u.HomePetMax))
				throw new Fail("家里的宠物已满");
			p.InHotel = false;
			p.Tick = p.EnergyTick = Now();
			return Reply(u, new JObject { ["pet"] = PetJson(p) });
		}

		// Gives a pet up for good.
		[Path("/Hotel/foreverDeposit")]
		JObject ForeverDeposit(Req r)
		{
			User u = Me(r);
			Pet p = PetOf(u, r.I("petId"));
			if (!p.InHotel && HomePets(u).Count() <= 1)
				throw new Fail("家中至少要有一只宠物");
			Pay(u, 0, AbandonGold);
			foreach (Item it in p.Worn.Values)
				it.WornBy = 0;
			u.Pets.Remove(p);
			return Reply(u, new JObject { ["currentMoney"] = u.Money, ["currentGold"] = u.Gold, ["petId"] = p.Id });
		}

		[Path("/User/addHotelPet")]
		JObject AddHotelPet(Req r)
		{
			User u = Me(r);
			if (u.HotelPetMax >= 3)
				throw new Fail("寄养位置已满");
			Pay(u, 0, HotelSlotGold[u.HotelPetMax + 1]);
			u.HotelPetMax++;
			return Reply(u, new JObject { ["currentGold"] = u.Gold, ["hotelPetMax"] = u.HotelPetMax });
		}

		[Path("/User/addHomePet")]
		JObject AddHomePet(Req r)
		{
			User u = Me(r);
			if (u.HomePetMax >= 3)
				throw new Fail("家里的位置已满");
			Pay(u, 0, HomeSlotGold[u.HomePetMax + 1]);
			u.HomePetMax++;
			return Reply(u, new JObject { ["currentGold"] = u.Gold, ["homePetMax"] = u.HomePetMax });
		}
	}
}
