/*
 * Runs one dog race. Start adds up to four racers, with the player's dog first and then opponents
 * built from the match data, and spreads them across lanes. Update then plays a countdown and
 * moves each dog at a steady pace so that it covers trackLength in its precomputed time. When
 * every dog has finished, it ranks them by time and posts the result. OnWebResult applies the
 * server's reply to the dog, the stage and the cup, fills RunResultScript and opens its window.
 * Until Start has added racers, matchNum is 0 and Update does nothing.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

// 比赛场景(Run): 倒计时, 狗狗赛跑, 按成绩排名, 全部到达后发送比赛结果, 按服务器的回复打开结算界面
public class RunMatchScript : MonoBehaviour
{
	/// <summary>
	/// Kept as an int in runState, it moves from READY to RACE to OVER and never goes back.
	/// </summary>
	private enum RunState
	{
		RUN_READY = 0,
		RUN_RACE = 1,
		RUN_OVER = 2,
	}

	public float trackLength = 10f;		//赛道长度
	public float tireRate = 0.2f;		//力量为0时的减速比例
	public float readyTime = 2f;		//倒计时(startgo1到startgo2)
	public float goShowTime = 1f;		//startgo2显示时间
	public float laneWidth = 1f;		//跑道宽度
	public Vector3 startPos = new Vector3(0, 0.07f, 0);
	public GameObject GoObj;			//倒计时图片(UITexture + ShowGo)

	//结算界面(RunResultScript)读取的数据
	public int matchNum;				//参赛狗数量
	/// <summary>
	/// These four-slot arrays are filled by SortRank in rank order; Start adds at most four racers.
	/// </summary>
	public float[] resultTime = new float[4];
	public DogInfo[] rankList = new DogInfo[4];
	public BossDog boss;
	public GameObject myDog;
	public GameObject[] resultObj = new GameObject[4];

	/// <summary>
	/// Racer slots follow the order AddRacer was called in, so slot 0 is always the player's dog.
	/// </summary>
	private DogInfo[] racerInfo = new DogInfo[4];
	private GameObject[] racerObj = new GameObject[4];
	/// <summary>
	/// The seconds each racer needs for the whole track; this is also the ranking key.
	/// </summary>
	private float[] racerTime = new float[4];
	private float[] racerDist = new float[4];
	private bool[] racerOver = new bool[4];
	/// <summary>
	/// The number of finished racers; the race ends when it reaches matchNum.
	/// </summary>
	private int overNum;
	private int runState = (int)RunState.RUN_READY;
	private bool bShowGo;
	/// <summary>
	/// Time.time when the current state began; GetRunTime measures from it.
	/// </summary>
	private float StateStartTime;

	public static RunMatchScript g_RunMatchScript = null;

	void Awake()
	{
		g_RunMatchScript = this;
	}

	public static RunMatchScript Instance() { return g_RunMatchScript; }

	// Use this for initialization
	void Start()
	{
		// Without a database, matchNum stays 0, so no race runs.
		if (DogDatabase.Instance() == null)
		{
			return;
		}
		DogDatabase db = DogDatabase.Instance();

		//自己的狗
		DogInfo myInfo = db.GetDog(db.matchDog);
		AddRacer(myInfo, db.matchDogSpeed, db.matchDogStrength);
		myDog = racerObj[0];

		//boss关卡(第5,10,15关), boss单独和自己比赛
		boss = null;
		int enemyNum = db.matchDogNum;
		// The boss key is world*10000 + cup*100 + stage; world 1, cup 2, stage 5 gives 10205. If a
		// boss is found, only one opponent runs.
		if (db.matchType == MatchType.MATCHTYPE_PVE && (db.matchNum == 5 || db.matchNum == 10 || db.matchNum == 15))
		{
			boss = db.getMatchBoss(db.matchWorld * 10000 + db.matchCup * 100 + db.matchNum);
			if (boss != null && enemyNum > 1)
			{
				enemyNum = 1;
			}
		}

		//对手
		List<DogType> npcTypes = new List<DogType>(db.DogCreateTypeList.Values);
		// At most three opponents, so together with the player's dog there are never more than
		// four racers.
		for (int i = 0; i < enemyNum && i < 3; i++)
		{
			MatchEnemyInfo enemy = db.matchEnemy[i];
			DogInfo info = new DogInfo();
			info.name = enemy.name;
			info.strength = enemy.hp;
			// In PVP and PVF every opponent takes the looks of the single matchPvpEnemy, while
			// name, speed and strength still come from matchEnemy[i].
			if (db.matchType == MatchType.MATCHTYPE_PVP || db.matchType == MatchType.MATCHTYPE_PVF)
			{
				MatchPVPEnemyInfo pvp = db.matchPvpEnemy;
				info.id = pvp.id;
				info.race_id = pvp.raceId;
				info.veins = pvp.veins;
				info.head_decoration = pvp.head_decoration;
				info.head_Lv = pvp.head_Lv;
				info.eye_decoration = pvp.eye_decoration;
				info.eye_Lv = pvp.eye_Lv;
				info.neck_decoration = pvp.neck_decoration;
				info.neck_Lv = pvp.neck_Lv;
				info.body_decoration = pvp.body_decoration;
				info.body_Lv = pvp.body_Lv;
				info.foot_decoration = pvp.foot_decoration;
				info.foot_Lv = pvp.foot_Lv;
			}
			else if (boss != null)
			{
				info.race_id = boss.race;
				info.veins = boss.veins;
				info.BodyVeinsId = boss.BodyVeinsId;
				info.ForeVeinsId = boss.ForeVeinsId;
				info.HindVeinsId = boss.HindVeinsId;
				info.head_decoration = boss.head_decoration;
				info.eye_decoration = boss.eye_decoration;
				info.neck_decoration = boss.neck_decoration;
				info.body_decoration = boss.body_decoration;
				info.foot_decoration = boss.foot_decoration;
			}
			else if (npcTypes.Count > 0)
			{
				// The integer Random.Range excludes its upper bound, so any index from 0 to
				// Count-1 can be picked.
				DogType type = npcTypes[Random.Range(0, npcTypes.Count)];
				info.race_id = type.race;
				info.veins = type.veins;
			}
			else
			{
				info.race_id = myInfo.race_id;
				info.veins = myInfo.veins;
			}
			// The speed is scaled by the AI percentage: speed 5 with AI 80 gives 4.
			AddRacer(info, enemy.speed * enemy.AI / 100f, enemy.hp);	//AI: 对手发挥出的速度(%)
		}

		//按跑道排开
		for (int i = 0; i < matchNum; i++)
		{
			Vector3 pos = startPos;
			// Lanes are centred on startPos.x. With four racers and laneWidth 1, the offsets are
			// -1.5, -0.5, 0.5 and 1.5; a single racer stays at 0.
			pos.x += (i - (matchNum - 1) * 0.5f) * laneWidth;
			racerObj[i].transform.position = pos;
		}
		SetRunTime();
	}

	// Update is called once per frame
	void Update()
	{
		if (matchNum == 0)
		{
			return;
		}
		if (runState == (int)RunState.RUN_READY)
		{
			if (!bShowGo)
			{
				ShowGoTex("changeGo1");
				bShowGo = true;
			}
			// After readyTime, the clock restarts, so goShowTime counts from the start of the run.
			if (GetRunTime() >= readyTime)
			{
				ShowGoTex("changeGo2");
				for (int i = 0; i < matchNum; i++)
				{
					PlayRacerAnim(i, "runForward");
				}
				runState = (int)RunState.RUN_RACE;
				SetRunTime();
			}
		}
		else if (runState == (int)RunState.RUN_RACE)
		{
			if (bShowGo && GetRunTime() >= goShowTime)
			{
				HideGoTex();
				bShowGo = false;
			}
			for (int i = 0; i < matchNum; i++)
			{
				if (racerOver[i])
				{
					continue;
				}
				// Each frame adds trackLength/racerTime per second of deltaTime, so a racer
				// arrives after about racerTime seconds; the last step's overshoot is clamped
				// below.
				racerDist[i] += trackLength / racerTime[i] * Time.deltaTime;
				if (racerDist[i] >= trackLength)
				{
					racerDist[i] = trackLength;
					racerOver[i] = true;
					overNum++;
					PlayRacerAnim(i, "walkForward");
				}
				Vector3 pos = racerObj[i].transform.position;
				pos.z = startPos.z + racerDist[i];
				racerObj[i].transform.position = pos;
			}
			// The Go image is hidden here too in case every racer finishes within goShowTime.
			// Setting RUN_OVER ensures SendResult runs only once.
			if (overNum >= matchNum)
			{
				if (bShowGo)
				{
					HideGoTex();
					bShowGo = false;
				}
				SortRank();
				runState = (int)RunState.RUN_OVER;
				SendResult();
			}
		}
	}

	//比赛用时: 赛道长度 / 速度, 力量越大减速越少
	public float GetMatchTime(float speed, int strength)
	{
		// The speed floor avoids dividing by zero, and negative strength counts as 0. With
		// trackLength 10, speed 2, tireRate 0.2 and strength 100, slow is 0.2*100/200 = 0.1,
		// giving 5.5 seconds; strength 0 gives 6 seconds.
		if (speed <= 0.01f)
		{
			speed = 0.01f;
		}
		if (strength < 0)
		{
			strength = 0;
		}
		float slow = tireRate * 100f / (100f + strength);
		return trackLength / speed * (1f + slow);
	}

	private void AddRacer(DogInfo info, float speed, int strength)
	{
		// If no dog model is created, an empty object named Dog plus the slot number takes the
		// slot, so positioning still works; PlayRacerAnim then finds no controller and skips it.
		GameObject dog = DogMgr.CreateNoAIDog(info, 0);
		if (dog == null)
		{
			dog = new GameObject("Dog" + matchNum);
		}
		// Fills slot matchNum and then advances it.
		racerInfo[matchNum] = info;
		racerObj[matchNum] = dog;
		racerTime[matchNum] = GetMatchTime(speed, strength);
		racerDist[matchNum] = 0;
		racerOver[matchNum] = false;
		matchNum++;
	}

	private void PlayRacerAnim(int index, string animName)
	{
		petNoAiCtrl petCtrl = racerObj[index].GetComponent<petNoAiCtrl>();
		if (petCtrl != null && petCtrl.petModel != null && petCtrl.petModel.animation != null)
		{
			petCtrl.PlayModelAnim(animName, 0.3f);
		}
	}

	//按用时排名
	private void SortRank()
	{
		// Insertion sort of the slot indices by racerTime, ascending. Times [6, 5, 7] give the
		// order [1, 0, 2]. The strict > keeps tied racers in slot order, so on a tie the player's
		// dog ranks ahead.
		int[] order = new int[matchNum];
		for (int i = 0; i < matchNum; i++)
		{
			order[i] = i;
		}
		for (int i = 1; i < matchNum; i++)
		{
			int cur = order[i];
			int j = i - 1;
			while (j >= 0 && racerTime[order[j]] > racerTime[cur])
			{
				order[j + 1] = order[j];
				j--;
			}
			order[j + 1] = cur;
		}
		for (int i = 0; i < matchNum; i++)
		{
			resultTime[i] = racerTime[order[i]];
			rankList[i] = racerInfo[order[i]];
			resultObj[i] = racerObj[order[i]];
		}
	}

	/// <summary>
	/// Returns the 1-based position of myDog in resultObj, or 0 if it is not there, as happens
	/// before SortRank has run.
	/// </summary>
	public int GetMyRank()
	{
		for (int i = 0; i < matchNum; i++)
		{
			if (resultObj[i] == myDog)
			{
				return i + 1;
			}
		}
		return 0;
	}

	//发送比赛结果: 闯关(名次), 宠物竞技和好友PK(胜负)
	private void SendResult()
	{
		DogDatabase db = DogDatabase.Instance();
		WWWForm form = new WWWForm();
		string url = "/Game/sendResult";
		// PVE sends the rank and PVP sends a win flag. Every other match type, PVF included, goes
		// to the friend PK path, where win is 1 only for first place.
		if (db.matchType == MatchType.MATCHTYPE_PVE)
		{
			form.AddField("worldId", db.matchWorld);
			form.AddField("gateId", db.matchCup);
			form.AddField("subId", db.matchNum);
			form.AddField("petId", db.matchDog);
			form.AddField("rank", GetMyRank());
		}
		else if (db.matchType == MatchType.MATCHTYPE_PVP)
		{
			url = "/Rank/sendResult";
			form.AddField("petId", db.matchPvpEnemy.id);
			form.AddField("myPetId", db.matchDog);
			form.AddField("win", GetMyRank() == 1 ? 1 : 0);
		}
		else
		{
			url = "/FriendPet/pkResult";
			form.AddField("pid", db.matchDog);
			form.AddField("fid", db.lookUser.id);
			form.AddField("fpid", db.matchPvpEnemy.id);
			form.AddField("win", GetMyRank() == 1 ? 1 : 0);
		}
		form.AddField("session_id", db.accInfo.session_id);
		WebNetwork.Instance().Request(url, form, new ProtoCallback(OnWebResult));
		// The wait indicator is cleared at the end of OnWebResult on every path.
		UIManager.Instance().setSendWait(true);
	}

	private void OnWebResult(bool ok, string text)
	{
		if (ok)
		{
			CmdBase cmd = DogProtocol.GetCommand(text);
			if (cmd.status == 0)
			{
				DogDatabase db = DogDatabase.Instance();
				RunResultScript result = RunResultScript.Instance();
				DogInfo myInfo = db.GetDog(db.matchDog);
				JsonData pet = cmd.data["pet"];
				result.nowLv = myInfo.level;
				// Experience is scaled to a 94-unit bar: 50 of 200 gives 23.5. These values are
				// read before the server's values overwrite level and exp, so nowLv and nowExp
				// describe the dog before the race.
				result.nowExp = 94f * myInfo.exp / myInfo.lvupExp;
				myInfo.level = (int)pet["level"];
				myInfo.exp = (int)pet["exp"];
				myInfo.lvupExp = (int)pet["lvupExp"];
				result.newLv = myInfo.level;
				result.newExp = 94f * myInfo.exp / myInfo.lvupExp;
				result.LabLv.text = result.nowLv.ToString();
				result.GetExp.text = "+" + (int)pet["addExp"];
				result.PVPResultLab.text = GetMyRank() == 1 ? "\u80dc\u5229" : "\u5931\u8d25";
				if (db.matchType == MatchType.MATCHTYPE_PVE)
				{
					JsonData items = cmd.data["items"];
					// Expects at least three entries in items.
					for (int i = 0; i < 3; i++)
					{
						result.getItemInfo[i].itemID = (int)items[i]["id"];
						result.getItemInfo[i].itemNum = (int)items[i]["num"];
					}
					//本关星数, 奖杯积分, 开启的下一关
					MatchStageInfo stage = db.getMatchStage(db.matchWorld * 10000 + db.matchCup * 100 + db.matchNum);
					db.newScore = (int)cmd.data["score"];
					db.newScoreMatchNum = db.matchNum;
					// The stage's lockState holds its previous score, and the cup gains the
					// difference: an old 1 and a new 3 add 2, while a lower new score lowers the
					// cup.
					db.getMatchCup(db.matchWorld * 100 + db.matchCup).score += db.newScore - stage.lockState;
					stage.lockState = db.newScore;
					// open uses the stage-key form, so open/100 is the cup key: 10206 gives cup
					// 102. Setting lockState to 0 opens both the stage and the cup.
					int open = (int)cmd.data["open"];
					if (db.getMatchStage(open) != null)
					{
						db.getMatchStage(open).lockState = 0;
						db.getMatchCup(open / 100).lockState = 0;
					}
				}
				else if (db.matchType == MatchType.MATCHTYPE_PVP)
				{
					result.PVPRankLab.text = "\u6392\u540d: " + (int)cmd.data["rank"];
					db.reqPVP = true;
				}
				db.setTaskOver(cmd.data["compMission"]);
				db.setGift(cmd.data["activeGift"]);
				result.openResultWindows();
			}
			else
			{
				// A non-zero status shows the server's info text and opens no result window.
				UIManager.Instance().MsgBoxOK(cmd.info, null);
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK(text, null);
		}
		UIManager.Instance().setSendWait(false);
	}

	/// <summary>
	/// Enables GoObj's texture and sends it the named message; it does nothing if GoObj or its
	/// UITexture is missing.
	/// </summary>
	private void ShowGoTex(string func)
	{
		if (GoObj == null)
		{
			return;
		}
		UITexture tex = GoObj.GetComponent<UITexture>();
		if (tex != null)
		{
			tex.enabled = true;
			GoObj.SendMessage(func, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void HideGoTex()
	{
		if (GoObj == null)
		{
			return;
		}
		UITexture tex = GoObj.GetComponent<UITexture>();
		if (tex != null)
		{
			tex.enabled = false;
		}
	}

	private float GetRunTime()
	{
		return (Time.time - StateStartTime);
	}

	private void SetRunTime()
	{
		StateStartTime = Time.time;
	}
}
