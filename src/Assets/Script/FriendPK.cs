/*
 * Shows the player's three pets next to the pets of the friend being viewed, lets one pet from
 * each side be picked, and starts a match between them. setPet fills both columns from
 * DogDatabase, and the OnCheck handlers record the picked slot indexes. StartPk sends those
 * indexes to the server. On success GetPVF writes the returned stats into the local dog, builds a
 * single enemy from the friend's pet, and fades into loading the Run scene. GetPVF reads the
 * selection indexes again instead of keeping copies, so a pick changed while the request is
 * waiting changes which dogs are used.
 */
using UnityEngine;
using LitJson;

public class FriendPK : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Instance() returns null until this component has awoken.
	/// </summary>
	public static FriendPK m_FriendPK;

	/// <summary>
	/// Each widget array is indexed by slot 0 to 2, so it needs at least three entries.
	/// </summary>
	public UICheckButton[] myCheckBack;
	public UITexture[] myDogTex;
	public UILabel[] MySpeedLab;
	public UILabel[] MyStrengthLab;
	public UILabel[] MySpellLab;
	public UILabel[] MyEnergyLab;
	public UISlicedSprite[] MySliEnergy;
	public UILabel[] MyDogNameLab;
	
	public UICheckButton[] friendCheckBack;
	public UITexture[] friendDogTex;
	public UILabel[] FrdSpeedLab;
	public UILabel[] FrdStrengthLab;
	public UILabel[] FrdSpellLab;
	public UILabel[] FrdDogNameLab;

	/// <summary>
	/// Slot index into mainUser.dogs. It starts at 0, so the first slot counts as picked until a
	/// check handler runs.
	/// </summary>
	private int selMyPet;
	/// <summary>
	/// Index into DogDatabase.frdPetList. It starts at 0 in the same way.
	/// </summary>
	private int selFriendPet;
	
	private void Awake()
	{
		m_FriendPK = this;
	}

	public static FriendPK Instance()
	{
		return m_FriendPK;
	}

	// Use this for initialization
	void Start ()
	{
		for ( int i=0;i<3;i++ )
		{
			//每一个UITexture的材质都是个复用的材质,需要被自己的图片替换掉
			Material change = UnityEngine.Object.Instantiate(myDogTex[i].material) as Material;
			myDogTex[i].material = change;

			Material changeFriend = UnityEngine.Object.Instantiate(friendDogTex[i].material) as Material;
			friendDogTex[i].material = changeFriend;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnCheckMyHead( UICheckButton button )
	{
		// Dog1, Dog2 and Dog3 map to slots 0, 1 and 2. Any other button name keeps the previous
		// selection.
		if( button.name == "Dog1" )
		{
			selMyPet = 0;
		}
		if( button.name == "Dog2" )
		{
			selMyPet = 1;
		}
		if( button.name == "Dog3" )
		{
			selMyPet = 2;
		}
	}
	
	void OnCheckFriendHead( UICheckButton button )
	{
		if( button.name == "Dog1" )
		{
			selFriendPet = 0;
		}
		if( button.name == "Dog2" )
		{
			selFriendPet = 1;
		}
		if( button.name == "Dog3" )
		{
			selFriendPet = 2;
		}
	}
	
	void closePK()
	{
		UIManager.Instance().Switch( "Panel_newfriendinfo" );
	}

	public void setPet()
	{
		//我的三只宠物
		if( DogDatabase.Instance() != null )
		{
			for ( int i=0;i<3;i++ )
			{

				// A value above zero is treated as a dog id. Zero or less marks an empty slot,
				// which is hidden and has its labels cleared.
				if(DogDatabase.Instance().mainUser.dogs[i] > 0)
				{
					myCheckBack[i].gameObject.SetActiveRecursively(true);
					// If the id has no dog record, the slot is hidden.
					DogInfo dog = DogDatabase.Instance().GetDog( DogDatabase.Instance().mainUser.dogs[i] );
					if( dog != null )
					{
						//材质上已经有了一个不同的TEXTURE,所以这里可以直接给noise也就是替换
						Texture tex =  Resources.Load( "Texture/MainHead/mainhead_" + dog.veins, typeof( Texture2D )) as Texture;

						myDogTex[i].material.SetTexture("_MainTex", tex);
						MySpeedLab[i].text = "" + dog.speed;
						MyStrengthLab[i].text = "" + dog.strength;
						MySpellLab[i].text = "" + dog.charm;
						MyEnergyLab[i].text = "" + dog.energy + "/" + dog.energyMax;
						MyDogNameLab[i].text = dog.name;
						// Scales the bar to 104 units. For example, energy 30 of 60 gives
						// 104*30/60 = 52. Energy above its maximum would go past 104, so the width
						// is clamped.
						float energy = 104 * dog.energy / dog.energyMax;
						if(energy > 104)
						{
							energy = 104;
						}
						// The x scale is the bar's length; the height stays 22.
						MySliEnergy[i].transform.localScale = new Vector3( energy, 22, 1 );
					}	
					else
					{
						myCheckBack[i].gameObject.SetActiveRecursively(false);
					}
				}
				else
				{
					myCheckBack[i].gameObject.SetActiveRecursively(false);
					MySpeedLab[i].text = string.Empty; 
					MyStrengthLab[i].text = string.Empty;
					MySpellLab[i].text = string.Empty;
					MyEnergyLab[i].text = string.Empty;
					MyDogNameLab[i].text = string.Empty;
										
					MySliEnergy[i].transform.localScale = new Vector3( 0, 22, 1 );
				}
				
				// Friend slots are filled from frdPetList in order. Slots past its count are
				// hidden and blanked, so a friend with one pet shows only slot 0.
				if( i < DogDatabase.Instance().frdPetList.Count )
				{
					friendCheckBack[i].gameObject.SetActiveRecursively(true);
					DogInfo fdog = (DogInfo)DogDatabase.Instance().frdPetList[i];
					if( fdog != null )
					{
						Texture tex =  Resources.Load( "Texture/MainHead/mainhead_" + fdog.veins, typeof( Texture2D )) as Texture;
						
						friendDogTex[i].material.SetTexture("_MainTex", tex);
						FrdSpeedLab[i].text = "" + fdog.speed;
						FrdStrengthLab[i].text = "" + fdog.strength;
						FrdSpellLab[i].text = "" + fdog.charm;
						FrdDogNameLab[i].text = fdog.name;
					}
					else
					{
						friendCheckBack[i].gameObject.SetActive(false);
					}
				}
				else
				{
					friendCheckBack[i].gameObject.SetActiveRecursively(false);
					FrdSpeedLab[i].text = string.Empty;
					FrdStrengthLab[i].text = string.Empty;
					FrdSpellLab[i].text = string.Empty;
					FrdDogNameLab[i].text = string.Empty;
				}
			}
		}
	}

	void StartPk()
	{
		// Nothing is sent when the picked friend slot is not in the list. The player's own slot is
		// not checked here.
		if( selFriendPet >= DogDatabase.Instance().frdPetList.Count )
		{
			return;
		}
		// matchDog is set before the request, without waiting for the reply.
		DogDatabase.Instance().matchDog = DogDatabase.Instance().mainUser.dogs[selMyPet];
		
		DogInfo fDog = (DogInfo)DogDatabase.Instance().frdPetList[selFriendPet];
		
		WWWForm form = new WWWForm();
		form.AddField("pid", DogDatabase.Instance().mainUser.dogs[selMyPet]);
		form.AddField("fid", DogDatabase.Instance().lookUser.id);
		form.AddField("fpid", fDog.id);
		form.AddField("session_id", DogDatabase.Instance().accInfo.session_id);
		WebNetwork.Instance().Request("/FriendPet/pk", form, new ProtoCallback( GetPVF));
		// The wait indicator stays on until GetPVF turns it off.
		UIManager.Instance().setSendWait(true);
	}

	void GetPVF( bool ok, string text )
	{
		if( ok )
		{
			CmdBase rt = DogProtocol.GetCommand( text );
			if( rt.status == 0 )
			{
				DogDatabase.Instance().matchType = MatchType.MATCHTYPE_PVF;
				
				DogInfo dog = DogDatabase.Instance().GetDog( DogDatabase.Instance().mainUser.dogs[selMyPet] );
				DogInfo fDog = (DogInfo)DogDatabase.Instance().frdPetList[selFriendPet];
				
				// The server returns the dog's condition values, and they overwrite the local
				// record.
				dog.energy = (int)rt.data["energy"];
				dog.hungry = (int)rt.data["hungry"];
				dog.thirsty = (int)rt.data["thirsty"];
				dog.clean = (int)rt.data["clean"];
				dog.happy = (int)rt.data["happy"];
				
				//把对方数据套到npc中去
				DogDatabase.Instance().matchDogNum = 1;
				DogDatabase.Instance().matchEnemy[0].speed = 1.2f+(fDog.speed-40)*0.001f;
				
				int dogLevel = dog.level;
				//对方的宠物
				int EnemyAI = 100;
				int EnemyMap = 20;
				
				// Random.Range with ints excludes its upper bound. A level-20 dog gets AI 85 and a
				// map from 5 to 14.
				if ((dogLevel >= 0)&&(dogLevel <= 15))
				{
					EnemyAI = 80;
					EnemyMap = Random.Range (0, 5);
				}
				else if ((dogLevel >= 16)&&(dogLevel <= 25))
				{
					EnemyAI = 85;
					EnemyMap = Random.Range (5, 15);
				}
				else if ((dogLevel >= 26)&&(dogLevel <= 35))
				{
					EnemyAI = 90;
					EnemyMap = Random.Range (15, 25);
				}
				else if ((dogLevel >= 36)&&(dogLevel <= 55))
				{
					EnemyAI = 95;
					EnemyMap = Random.Range (25, 35);
				}
				else if (dogLevel >= 56 )
				{
					EnemyAI = 99;
					EnemyMap = Random.Range (35, 45);
				}
				
				DogDatabase.Instance().matchEnemy[0].AI = EnemyAI;
				// The enemy's hp is the friend pet's strength.
				DogDatabase.Instance().matchEnemy[0].hp = fDog.strength;
				DogDatabase.Instance().matchEnemy[0].name = fDog.name;
				
				//记录对方的信息
				DogDatabase.Instance().matchPvpEnemy.id = fDog.id;
				DogDatabase.Instance().matchPvpEnemy.raceId = fDog.race_id;
				DogDatabase.Instance().matchPvpEnemy.veins = fDog.veins;
				DogDatabase.Instance().matchPvpEnemy.head_decoration = fDog.head_decoration;
				DogDatabase.Instance().matchPvpEnemy.eye_decoration = fDog.eye_decoration;
				DogDatabase.Instance().matchPvpEnemy.neck_decoration = fDog.neck_decoration;
				DogDatabase.Instance().matchPvpEnemy.body_decoration = fDog.body_decoration;
				DogDatabase.Instance().matchPvpEnemy.foot_decoration = fDog.foot_decoration;

				DogDatabase.Instance().PVPMap = EnemyMap;

				int myStrength = dog.strength;
				int myspeed = dog.speed;
				
				// Uses the same speed formula as the enemy, so equal speed stats give equal match
				// speeds.
				DogDatabase.Instance().matchDogSpeed = 1.2f + (myspeed - 40) * 0.001f;
				DogDatabase.Instance().matchDogStrength = myStrength;

				DogDatabase.Instance().setTaskOver(rt.data["compMission"]);
				DogDatabase.Instance().setGift(rt.data["activeGift"]);

				DogDatabase.Instance().gameState = GameState.GAMESTATE_MATCH;
				DogDatabase.Instance().LoadingScene = "Run";
				// LoadingScene and the EnterLoading callback are both set before FadeOut starts.
				ClipAlphaCtrl.Instance().SetCallback(new FadeCallback(DogDatabase.Instance().EnterLoading));
				ClipAlphaCtrl.Instance().FadeOut();
			}
			else
			{
				UIManager.Instance().MsgBoxOK( rt.info, null );
			}
		}
		else
		{
			UIManager.Instance().MsgBoxOK( text, null );
		}
		// Runs after success, after a server error and after a network failure, so the wait
		// indicator is turned off on every path.
		UIManager.Instance().setSendWait(false);
	}
}
