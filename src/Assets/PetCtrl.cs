/*
 * Drives one pet character in Unity: turning and moving its body, aiming its head, mirroring model
 * animations onto the optional cloth and shoe models, toggling effect objects, playing sounds and
 * stepping through timed action sequences read from DogDatabase. WalkTo, RunTo and MoveTo go
 * through RotateTo, which sets up petRot. LateUpdate then steps petRot, petMov and petView in that
 * order and passes each result to OnRot, OnMov or OnViw, so a finished rotation starts the move
 * toward destPosition and a finished move falls back to standing. Methods taking a Value read
 * their argument from its valData and record state through SetAction and SetPose, which also
 * update PetFeel.
 */
using System;
using System.Xml.Serialization;
using SmartTree;
using UnityEngine;

public class PetCtrl : MonoBehaviour
{
	/// <summary>
	/// Prefix joined to the sound name in PlaySound to form the Resources path.
	/// </summary>
	private const string sound_path 
		= "mp3/pet/";	// 狗叫声请式。

	/// <summary>
	/// Helper for turning in place or along an arc; stepped in LateUpdate while enable is set, with
	/// its result handled by OnRot.
	/// </summary>
	PetRotate petRot = new PetRotate();	// 狗的转动。
	/// <summary>
	/// Straight-line move helper started by OnRot once a rotation ends; stepped in LateUpdate, with
	/// its result handled by OnRot's partner OnMov.
	/// </summary>
	PetMove   petMov = new PetMove();	// 狗的移动

	PetView   petView = new PetView();	// 狗的视野
	/// <summary>
	/// Head offset in degrees, copied from petView each frame; y is added to the head's yaw and x
	/// to its z euler angle in LateUpdate.
	/// </summary>
	Vector2   curHeadLook = new Vector2(0, 0);	// 头部旋转角度。

	public GameObject petModel = null; // 狗的模型。
	public GameObject petCloth = null; // 狗的衣服。
	public GameObject petShoes = null; // 狗的鞋子。
	public GameObject petAddSpeed = null;	// 狗的加速动画特效
	public GameObject petSmoke = null;		// 狗的烟雾特效
	public GameObject petStar = null;		// 狗的星星特效
	public GameObject petBug = null;		// 狗的虫子特效
	public Material petSkin = null;	    // 狗的皮肤。

	public int petId = 0;	// 狗的标识。

	public GameObject petHead = null; // 狗的头部
	public GameObject trackItem = null;	    // 狗要跟踪的对象
	public GameObject objectPoint  = null;

	public float walkSpeed = 1.0f;	//狗的走路速度;
	public float runSpeed = 4.0f;	// 狗的跑步速度；
	public float turnHeadSpeed = 30.5f;// 狗的转头速度；
	public float turnHeadAngle = 60.0f;	// 狗转头时最大的角度

	public float defaultRadius = 1.0f;	// 狗的转弯半径
	public float runRadius = 3.0f;	// 狗的跑动半径

	public EMoveType moveType = EMoveType.MOVETYPE_ROTDIR; // 狗的当前移动方式
	public EMoveMode moveMode = EMoveMode.MOVEMODE_WALK; // 狗的当前移动模式。

	/// <summary>
	/// Target of the current walk or run; OnRot reads it when the rotation ends and hands it to
	/// petMov.
	/// </summary>
	public Vector3 destPosition = new Vector3(0, 0, 0);	// 狗顶要移动的位置

	public EPetAction action = EPetAction.PetRest;	// 狗当前的行为。

	public GameObject tempObj = null;

	/// <summary>
	/// Set when TurnTo swings the head ahead of a large turn; OnViw then brings the head back to
	/// centre in two stages, using headBack to tell them apart.
	/// </summary>
	bool headRewind = false;	// 狗的头部回转
	bool headBack = false;		// 狗的头部是否回转到了内部。

	public PetFeel feel = null;

	public STBinder bind = null;

	public EPoseType pose = EPoseType.PoseStand;

	/// <summary>
	/// A value of 1 or more means no spread rotation is running; Update eases tmpRot in over one
	/// second while this climbs from 0.
	/// </summary>
	float tmpRotTime	= 1.0f;		// 临时旋转时间记录
	float tmpRot		= 0.0f;	// 临时的旋转角度

	/// <summary>
	/// Set by ChangeToAnimation; Update starts waitAnim looping and commits destPose once the
	/// one-shot transition clip stops.
	/// </summary>
	public bool   waitPlay = false;
	public string waitAnim = string.Empty;
	public EPoseType destPose = EPoseType.PoseStand;
	AudioSource curSound = null;	// 当前播放的声音。
	AudioClip curClip = null;	// 当前的声音文件资源

	/// <summary>
	/// Time of the last food or drink spawn while feeding, used for the two-second spacing in
	/// Update.
	/// </summary>
	float runTime = 0;
	
	bool bShowFeed = false;

	// Use this for initialization
	void Start ()
	{
		// Components are only looked up when not assigned in the inspector; petId reaches PetFeel
		// only on this path.
		if (feel == null) 
		{
			feel = gameObject.GetComponent<PetFeel>();
			feel.petId = petId;
		}

		if (bind == null)
		{
			bind = gameObject.GetComponent<STBinder>();
		}

		// PlaySound needs this AudioSource, so Start must have run before any sound is played.
		curSound = gameObject.GetComponent<AudioSource>();
		
		if (petModel != null)
		{
			// Sample applies the current animation state at once, so model, cloth and shoes start
			// from the same pose.
			petModel.animation.Sample();
		}

		if (petCloth != null)
		{
			petCloth.animation.Sample();
		}

		if (petShoes != null)
		{
			petShoes.animation.Sample();
		}
		
	}

	/// <summary>
	/// Clamps each axis to plus or minus turnHeadAngle before handing petView the start and goal.
	/// With turnHeadAngle 60, a request of (75, -80) becomes (60, -60).
	/// </summary>
	public void HeadLook(Vector2 rot)
	{
		if( rot.y > turnHeadAngle )
		{
			rot.y = turnHeadAngle;
		}
		else if(rot.y < -turnHeadAngle )
		{
			rot.y = -turnHeadAngle;
		}

		if( rot.x > turnHeadAngle )
		{
			rot.x = turnHeadAngle;
		}
		else if(rot.x < -turnHeadAngle )
		{
			rot.x = -turnHeadAngle;
		}

		// 计算叫的头部应有的转动；
		petView.Setup(curHeadLook, rot, turnHeadSpeed);
	}

	/// <summary>
	/// True once the head animation has finished and no return to centre is still pending.
	/// </summary>
	public bool IsLooked()
	{
		return (petView.enable == false && headRewind == false);
	}

	/**
	 * 播放动画
	 * 参数:	- animName 动画名称
	 *			- fadeTime 动画切换时间
	 */
	public void PlayModelAnim(string animName, float fadeTime)
	{
		if (petModel != null)
		{
			petModel.animation.wrapMode = WrapMode.Loop;
			petModel.animation.CrossFade(animName, fadeTime);

			if (petCloth != null)
			{
				petCloth.animation.wrapMode = WrapMode.Loop;
				petCloth.animation.CrossFade(animName, fadeTime);
			}

			if (petShoes != null)
			{
				petShoes.animation.wrapMode = WrapMode.Loop;
				petShoes.animation.CrossFade(animName, fadeTime);
			}
		}
	}

	/**
	 * 完成当前动画后，切换到指定动画
	 * 参数:	- crossed 当前播放一次的动画名称
	 *			- looped 之后循环播放的动画名称
	 */
	public void ChangeToAnimation(string crossed, string looped)
	{
		waitPlay = true;
		waitAnim = looped;

		if (petModel != null)
		{
			petModel.animation.wrapMode = WrapMode.Once;
			petModel.animation.CrossFade(crossed, 0.5f);

			if (petCloth != null)
			{
				petCloth.animation.wrapMode = WrapMode.Once;
				petCloth.animation.CrossFade(crossed, 0.5f);
			}

			if (petShoes != null)
			{
				petShoes.animation.wrapMode = WrapMode.Once;
				petShoes.animation.CrossFade(crossed, 0.5f);
			}
		}
	}

	/**
	 * 狗转向对应位置
	 */
	public void RotateTo(Vector3 pos, bool hasRadius)
	{
		Vector2 srcPos   = new Vector2(0, 0);
		srcPos.x = gameObject.transform.position.x;
		srcPos.y = gameObject.transform.position.z;

		Vector2 dstPos   = new Vector2(0, 0);
		dstPos.x = pos.x;
		dstPos.y = pos.z;

		Vector2 srcDir   = new Vector2(0, 0);
		srcDir.x = gameObject.transform.forward.x;
		srcDir.y = gameObject.transform.forward.z;

		Vector2 dstDir   = dstPos - srcPos;

		float ang = Vector2.Angle(srcDir, dstDir);		//计算向量间的夹角。
		
		bool  left = false;

		Vector2 srcRight;
		srcRight.x = gameObject.transform.right.x;
		srcRight.y = gameObject.transform.right.z;

		// The target counts as left when it lies more than 90 degrees from the pet's right vector.
		float dan = Vector2.Angle( dstDir, srcRight );

		if (dan > 90)
		{
			left = true;
		}

		if ((hasRadius == true) && dstDir.magnitude > (defaultRadius * 2))
		{
			TurnTo(srcPos, dstPos, srcDir, dstDir, ang, left);
		}
		else
		{
			// Vector2.Angle returns degrees from 0 to 180, and petRot takes radians with the sign
			// giving the direction.
			ang *= Mathf.Deg2Rad;

			if (left == true)
				ang = -ang;

			petRot.Setup(srcPos, gameObject.transform.eulerAngles.y * Mathf.Deg2Rad, ang, 0, 0);

			if (petModel != null)
			{
				petModel.animation.wrapMode = WrapMode.Loop;

				if (moveMode == EMoveMode.MOVEMODE_RUN)
				{
					if (left == true)
					{
						PlayModelAnim("runLeft", 1.5f);
					}
					else
					{
						PlayModelAnim("runRight", 1.5f);
					}
				}
				else if (moveMode == EMoveMode.MOVEMODE_WALK)
				{
					if (left == true)
					{
						PlayModelAnim("walkLeft", 1.5f);
					}
					else
					{
						PlayModelAnim("walkRight", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the turning circle's centre defaultRadius to the side of the turn. beLength is the
	/// distance from that centre to the target and alLength the distance from the pet to the
	/// target. The callers only come here when alLength exceeds twice the radius, so beLength is
	/// greater than the radius and the Asin argument stays below 1.
	/// </summary>
	public void TurnTo(Vector2 srcPos,  Vector2 dstPos, 
					   Vector2 srcDir, Vector2 dstDir,
					   float ang, bool left)
	{
		Vector2 centerDir = new Vector2(0, 0);
		
		if (left)
		{
			centerDir.x = -gameObject.transform.right.x;
			centerDir.y = -gameObject.transform.right.z;
		}
		else
		{
			centerDir.x = gameObject.transform.right.x;
			centerDir.y = gameObject.transform.right.z;
		}

		Vector2 centerPos = centerDir.normalized * defaultRadius + srcPos;

		float beLength = Vector2.Distance(dstPos, centerPos);
		float alLength = Vector2.Distance(srcPos, dstPos);

		float agl0 = Mathf.Asin(defaultRadius / beLength);
		
		// Law of cosines for the angle at the target between the lines to the circle centre and to
		// the pet.
		float agln = (beLength* beLength + alLength * alLength - defaultRadius * defaultRadius) / (2 * beLength * alLength);
		
		float agl1 = Mathf.Acos(agln);

		// ang is still in degrees here, so a target behind the pet (over 90 degrees) adds both
		// correction angles, while one in front subtracts agl1.
		if (Mathf.Abs(ang) > 90)
		{
			ang *= Mathf.Deg2Rad;
			ang += (agl0 + agl1);
		}
		else
		{
			ang *= Mathf.Deg2Rad;
			ang += (agl0 - agl1);
		}

		if (left == true)
		{
			ang = -ang;
		}

		float speed = 0;

		if (moveMode == EMoveMode.MOVEMODE_WALK)
		{
			speed = walkSpeed;
		}
		else
		{
			speed = runSpeed;
		}

		petRot.Setup(srcPos, gameObject.transform.eulerAngles.y * Mathf.Deg2Rad, ang, speed, defaultRadius);

		// Without a tracked object, a turn wider than the head limit turns the head half the limit
		// toward the turn first, and OnViw later brings it back.
		if (trackItem == null)
		{
		// 设置头部的旋转
			if (Mathf.Abs(ang) > turnHeadAngle * Mathf.Deg2Rad)
			{
				headRewind = true;
				headBack = false;
				if (left == false)
				{
					HeadLook(new Vector2(0, turnHeadAngle * 0.5f));
				}
				else
				{
					HeadLook(new Vector2(0, -turnHeadAngle * 0.5f));
				}
			}
		}
        
		if (petModel != null)
		{
		petModel.animation.wrapMode = WrapMode.Loop;

		if (moveMode == EMoveMode.MOVEMODE_RUN)
		{
			petModel.animation.CrossFade("runForward", 0.5f);

			if (petCloth != null)
			{
				petCloth.animation.CrossFade("runForward", 0.5f);
			}

			if (petShoes != null)
			{
				petShoes.animation.CrossFade("runForward", 0.5f);
			}
		}
		else if (moveMode == EMoveMode.MOVEMODE_WALK)
		{
			petModel.animation.CrossFade("walkForward", 0.5f);

			if (petCloth != null)
			{
				petCloth.animation.CrossFade("walkForward", 0.5f);
			}
	
			if (petShoes != null)
			{
				petShoes.animation.CrossFade("walkForward", 0.5f);
			}
		}
		}
	}

	public void BreakLook()
	{
		HeadLook(new Vector2(0, 0));
	}

	/**
	 * 仅仅头部的向对应地方看
	 */
	public void LookTo(Vector3 pos, bool turnTo)
	{
		Vector3 curHeadPos = petHead.transform.position;
		Vector3 curHeadForward = gameObject.transform.forward;
		Vector3 curHeadRight = gameObject.transform.right;
		Vector3 curHeadUp    = gameObject.transform.up;

		Vector3 destDir = pos - curHeadPos;
		
		float r = Vector3.Angle(curHeadRight, destDir);
		float u = Vector3.Angle(curHeadUp, destDir);
		float l = Vector3.Distance(pos, curHeadPos);
		
		Vector2 tmpVec = new Vector2(0,0);
		
		Vector2 headFwd = new Vector2(curHeadForward.x, curHeadForward.z);
		Vector2 dstDir  = new Vector2(destDir.x, destDir.z);
		
		tmpVec.y = Vector2.Angle(headFwd, dstDir);
		
		if (r > 90)
		{
			tmpVec.y = -tmpVec.y;
		}

		tmpVec.x = 90 - Mathf.Acos(Mathf.Abs(destDir.y) / Mathf.Abs(l)) * Mathf.Rad2Deg;

		if (u > 90)
		{
			tmpVec.x = -tmpVec.x;
		}

		// 狗自身想要转动
		if (tmpVec.y > turnHeadAngle && turnTo)
		{
			moveMode = EMoveMode.MOVEMODE_WALK;
			RotateTo(pos, false);
		}
		else
		{
			headRewind = false;
			HeadLook(tmpVec);
		}
	}

	/**
	 * Walk到对应的位置
	 */
	public void WalkTo(Vector3 pos, bool hasRadius)
	{
		moveType = EMoveType.MOVETYPE_ROTDIR;
		moveMode = EMoveMode.MOVEMODE_WALK;
		RotateTo(pos, hasRadius);
		// Set after RotateTo; it is read once the rotation reports an end in OnRot.
		destPosition = pos;
	}

	public void RunTo(Vector3 pos, bool hasRadius)
	{
		moveType = EMoveType.MOVETYPE_ROTDIR;
		moveMode = EMoveMode.MOVEMODE_RUN;
		RotateTo(pos, hasRadius);
		destPosition = pos;
	}

	/// <summary>
	/// Picks the gait by flat distance: with runRadius 3, a target 2.5 away is walked to and one 4
	/// away is run to.
	/// </summary>
	public void MoveTo(Vector3 pos, bool hasRadius)
	{
		Vector2 srcPos   = new Vector2(0, 0);
		srcPos.x = gameObject.transform.position.x;
		srcPos.y = gameObject.transform.position.z;

		Vector2 dstPos   = new Vector2(0, 0);
		dstPos.x = pos.x;
		dstPos.y = pos.z;

		float dis = Vector2.Distance(srcPos, dstPos);

		if (dis < runRadius)
		{
			WalkTo(pos, hasRadius);
		}
		else
		{
			RunTo(pos, hasRadius);
		}
	}

	public void WalkTo(Vector3 pos)
	{
		WalkTo(pos, true);
	}

	public void RunTo(Vector3 pos)
	{
		RunTo(pos, true);
	}

	public void MoveTo(Vector3 pos)
	{
		MoveTo(pos, true);
	}

	/**
	 * 跟踪指定对象
	 */
	public void TrackTo(GameObject go)
	{
	}

	/// <summary>
	/// PetPrepare also moves the pet forward in Update but does not count as moving here.
	/// </summary>
	public bool IsMoving()
	{
		return (action == EPetAction.PetRun || action == EPetAction.PetWalk);
	}

	public void BreakToStand()
	{
		// Disabling both helpers stops LateUpdate from driving position or rotation further.
		petRot.enable = false;
		petMov.enable = false;

		if (petModel != null)
		{
			petModel.animation.wrapMode = WrapMode.Loop;
			petModel.animation.CrossFade("stand", 0.5f);

			if (petCloth != null)
			{
				petCloth.animation.CrossFade("stand", 0.5f);
			}

			if (petShoes != null)
			{
				petShoes.animation.CrossFade("stand", 0.5f);
			}
		}
	}

	/**
	 * 闻一下对象
	 */
	public void SmellTo()
	{
	}
    #region 播放动画
    /// <summary>
    /// 设置播放动画速度
    /// </summary>
    public void SetAniSpeed(string AniName, float AniSpeed)
    {
        // petModel must be assigned here and in the other methods of this region; cloth and shoes
        // are optional.
        petModel.animation[AniName].speed = AniSpeed;

        if (petCloth != null)
            petCloth.animation[AniName].speed = AniSpeed;

        if (petShoes != null)
            petShoes.animation[AniName].speed = AniSpeed;
    }
    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAni(string AniName)
    {
        petModel.animation.Play(AniName);

        //装备一起播放动画
        if (petCloth != null)
            petCloth.animation.Play(AniName);

        if (petShoes != null)
            petShoes.animation.Play(AniName);
    }
    /// <summary>
    /// 无间断播放动画
    /// </summary>
    public void PlayQueued(string AniName)
    { 
        // With CompleteOthers, Unity starts the queued clip only after the clips already playing
        // have finished.
        petModel.animation.PlayQueued(AniName, QueueMode.CompleteOthers);

        //装备一起播放无间断动画
        if (petCloth != null)
            petCloth.animation.PlayQueued(AniName, QueueMode.CompleteOthers);

        if (petShoes != null)
            petShoes.animation.PlayQueued(AniName, QueueMode.CompleteOthers);
    }
    /// <summary>
    /// 设置动画模式
    /// </summary>
    public void SetAniMode(WrapMode AniMode)
    { 
        petModel.animation.wrapMode = AniMode;

        if (petCloth != null)
            petCloth.animation.wrapMode = AniMode;

        if (petShoes != null)
            petShoes.animation.wrapMode = AniMode;
    }

    /// <summary>
    /// 狗是否正在播放动画
    /// </summary>
    public bool IsDogPlayAni()
    {
        return petModel.animation.isPlaying;
    }

#endregion

	// 显示加速动画
	public void showAddSpeed()
	{
		if (petAddSpeed != null)
		{
			petAddSpeed.SetActiveRecursively(true);
		}
    }
	// 隐藏加速动画
	public void hideAddSpeed()
	{
		if (petAddSpeed != null)
		{
			petAddSpeed.SetActiveRecursively(false);
		}
    }

	// 显示烟雾动画
	public void showSmoke()
    {
		if (petSmoke != null)
		{
			petSmoke.SetActiveRecursively(true);
		}
    }
	// 隐藏烟雾动画
	public void hideSmoke()
	{
		if (petSmoke != null)
		{
			petSmoke.SetActiveRecursively(false);
		}
    }

	// 显示星星动画
	public void showStar()
	{
		if (petStar != null)
		{
			petStar.SetActiveRecursively(true);
		}	
	}

	public void setStarColor(Color setColor)
	{
		if(petStar != null)
		{
			ParticleSystem starParticle = petStar.GetComponent<ParticleSystem>();
			// Changes only the colour of particles emitted from now on.
			starParticle.startColor = setColor;
		}
	}

	// 隐藏星星动画
	public void hideStar()
	{
		if (petStar != null)
		{
			petStar.SetActiveRecursively(false);
		}
    }
	
	// 换皮肤
	public void changeSkin(string skinName)
	{
		SkinnedMeshRenderer skinRender = petModel.GetComponentInChildren<SkinnedMeshRenderer>();
		Texture img = Resources.Load(skinName, typeof(Texture2D)) as Texture;
		// Reading material gives this renderer its own copy, so the new texture does not touch
		// other users of the shared material.
		skinRender.material.SetTexture("_MainTex", img);
	}

	/**
	 * 转动状态切换时的回调函数 
	 */
	void OnRot(bool rt)
	{
		if (rt == true)
		{
			gameObject.transform.position = petRot.GetPos(gameObject.transform.position);
			gameObject.transform.Rotate(0, petRot.deltaRot * Mathf.Rad2Deg, 0, Space.World);

			if (petRot.rewind == true)
			{
				if (petRot.saveTime > 0.5f)
				{
					PlayModelAnim("stand", petRot.destTime - petRot.saveTime);
					petRot.rewind = false;
				}
			}
		}
		else
		{
			switch(moveType)
			{
				case EMoveType.MOVETYPE_ROTDIR:
				{
					float speed = 0;

					if (moveMode == EMoveMode.MOVEMODE_WALK)
					{
						speed = walkSpeed;
					}
					else
					{
						speed = runSpeed;
					}

					petMov.Setup(gameObject.transform.position, destPosition, speed);	// 走到目的地

					if( moveMode == EMoveMode.MOVEMODE_WALK && 
						petModel.animation.IsPlaying("walkForward") == false)
					{
						PlayModelAnim("walkForward", 0.5f);
					}
					else if(moveMode == EMoveMode.MOVEMODE_RUN &&
							petModel.animation.IsPlaying("runForward") == false)
					{
						PlayModelAnim("runForward", 0.5f);
					}
				}
				break;

				default:
					break;
			}
		}
    }

	/**
	 * 移动状态切换时的回调函数 
	 */
	void OnMov(bool rt)
	{
		if (rt == true)
		{
			gameObject.transform.position = petMov.GetPos(gameObject.transform.position);
		}
		else
		{
			BreakToStand();
		}
	}

	/**
	 * 视线状态改变的回调函数
	 */
	void OnViw(bool rt)
	{
		// Without a head object, neither the angle nor the rewind flags are updated.
		if (petHead == null)	
			return;
        
		if (rt == true)
		{
			// 转到指定的位置
			curHeadLook = petView.curRot;
		}
		else
		{
			curHeadLook = petView.curRot;

			// The first end after a wide turn starts a return to (0, 0); the end of that return
			// clears both flags.
			if( headRewind == true)
			{
				if( headBack == true)
				{// 头已经回到了中心位置
					// 恢复标志
					headRewind = false;
					headBack = false;
				}
				else
				{
					// 回到中心
					HeadLook(new Vector2(0, 0));
					headBack = true;	
				}
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		float deltaTime = Time.deltaTime;

		// While feeding, a food or drink item is added at the pet's position at most every two
		// seconds, starting from the time BeginFeed set.
		if (action == EPetAction.PetFeed && bShowFeed)
		{
			if (feel.feed == EPetFeed.FeedEat)
			{
				if((Time.time - runTime) > 2.0f)
				{
					DogNeed.Instance().addFeed(gameObject.transform.position);
					runTime = Time.time;
				}
			}
			else if (feel.feed == EPetFeed.FeedDrink)
			{
				if((Time.time - runTime) > 2.0f)
				{
					DogNeed.Instance().addDrink(gameObject.transform.position);
					runTime = Time.time;
				}
			}
		}
			
		if (action == EPetAction.PetWalk)
		{
			gameObject.transform.Translate(0, 0, walkSpeed * deltaTime, Space.Self);
		}
		else if (action == EPetAction.PetRun || action == EPetAction.PetPrepare)
		{
			gameObject.transform.Translate(0, 0, runSpeed * deltaTime, Space.Self);
		}

		// Spreads tmpRot degrees over one second of moving; the last frame takes only what is
		// left. For tmpRot 60 at tmpRotTime 0.9 with a frame of 0.3 seconds, it turns 60 * 0.1 = 6
		// degrees, so the total is exactly 60.
		if (action == EPetAction.PetRun || action == EPetAction.PetWalk || action == EPetAction.PetPrepare)
		{
			if (tmpRotTime < 1.0f)
			{
				float rot = tmpRot * deltaTime;
			
				if ((tmpRotTime + deltaTime) > 1.0f)
				{
					rot = tmpRot * (1.0f - tmpRotTime);
				}

				gameObject.transform.Rotate(0, rot, 0);
				tmpRotTime += (deltaTime);
			}
		}

		// isPlaying turns false once the WrapMode.Once transition from ChangeToAnimation has run
		// out.
		if (waitPlay == true && petModel != null)
		{
			if (petModel.animation.isPlaying == false)
			{
				waitPlay = false;

				PlayModelAnim(waitAnim, 0.1f);
				SetPose(destPose);
			}
		}
		//匹配时狗狗阶段动作
		if (bAniInMatch || bAniInWeak)
		{
			if (GetRunTime() > playTime)
			{
				actNum++;
				actions = DogDatabase.Instance().getDogAction(actNum);
				if (actions == null)
				{
					if (bAniInMatch)
					{
						actNum = startAct;
					}
					else if (bAniInWeak)
					{
						actNum = UnityEngine.Random.Range(6, 6) * 100 + 1;
					}
					actions = DogDatabase.Instance().getDogAction(actNum);
				}
				if (actions.bLoop == 1)
				{
					playTime = actions.time * UnityEngine.Random.Range(actions.min, actions.max);
				}
				else
				{
					playTime = actions.time;
				}
				if (actions.actionList.Count > 1)
				{
					int n = actions.actionList.Count;
					n = UnityEngine.Random.Range(0, n);
					PlayAni(actions.actionList[n].ToString());
				}
				else
				{
					PlayAni(actions.actionList[0].ToString());
				}
				SetRunTime();
			}
		}
		if (bOnTouch)
		{
			if (GetRunTime2() > playTime2)
			{
				actNum2++;
				actions2 = DogDatabase.Instance().getDogAction(actNum2);
				// The touch sequence runs from id 701 upward; when an id is missing, it hands back
				// to the weak sequence and ends.
				if (actions2 == null)
				{
					SetAniInWeak();
					bOnTouch = false;
				}
				else
				{
					if (actions2.bLoop == 1)
					{
						playTime2 = actions2.time * UnityEngine.Random.Range(actions2.min, actions2.max);
					}
					else
					{
						playTime2 = actions2.time;
					}
					if (actions2.actionList.Count > 1)
					{
						int n = actions2.actionList.Count;
						n = UnityEngine.Random.Range(0, n);
						PlayAni(actions2.actionList[n].ToString());
					}
					else
					{
						PlayAni(actions2.actionList[0].ToString());
					}
					SetRunTime2();
				}
			}
		}
	}

	/**
	 * 帧刷新的回调函数 
	 */
	void LateUpdate()
	{
		bool rt = false;

		if (petRot.enable)
		{
			rt = petRot.Update(Time.deltaTime);
			OnRot(rt);
		}

		if (petMov.enable)
		{
			rt = petMov.Update(Time.deltaTime);
			OnMov(rt);
		}

		if (petView.enable)
		{
			rt = petView.Update(Time.deltaTime);
			OnViw(rt);
		}

		// Tracking only aims the head while walking or running; otherwise the head is told to
		// return to centre each frame.
		if (action != EPetAction.PetRun && action != EPetAction.PetWalk && trackItem != null)
		{
			HeadLook(Vector2.zero);
		}
		else if (trackItem != null)
		{
			// 注视目标对象。
			LookTo(trackItem.transform.position, false);
		}
		else
		{
            HeadLook(Vector2.zero);
        }

		if (petHead == null)
			return;

		Vector3 euler = petHead.transform.eulerAngles;
		petHead.transform.eulerAngles = new Vector3(euler.x, euler.y + curHeadLook.y, euler.z + curHeadLook.x);
	}

	void WalkForward(Value val)
	{
		PlayModelAnim("walkForward", val.valData.FltVal);

		// Gives node 260 of the bound tree a random lastTime of 5 to 10 seconds.
		Node walk = bind.tree.FindNode(260);
		walk.lastTime = UnityEngine.Random.Range(5.0f, 10.0f);

		SetAction(EPetAction.PetWalk);
	}

	void RunForward(Value val)
	{
		PlayModelAnim("runForward", val.valData.FltVal);

		Node run = bind.tree.FindNode(261);
		run.lastTime = UnityEngine.Random.Range(5.0f, 10.0f);

		SetAction(EPetAction.PetRun);
	}

	void WalkRotate(Value val)
	{
		// 计算一个随机转动
		float fTmp = val.valData.FltVal;

		// Stored for Update to spread over one second; RunRotate doubles the same input.
		tmpRot = fTmp * 1.0f;
		tmpRotTime = 0.0f;
	}

	void RunRotate(Value val)
	{
		float fTmp = val.valData.FltVal;

		tmpRot = fTmp * 2.0f;
		tmpRotTime = 0.0f;
	}

	void StopMove(Value val)
	{
		PlayModelAnim(val.valData.StrVal, 0.5f);
		SetAction(EPetAction.PetRest);
	}

	public void StopMove()
	{
		PlayModelAnim("stand", 0.5f);
		// Any value of 1 or more ends the spread rotation in Update.
		tmpRotTime = 1.1f;	// 避免外部的转弯继续播放
		SetAction(EPetAction.PetRest);
	}

	void SetDestPose(Value val)
	{
		// Enum.Parse throws if the string names no EPoseType member.
		destPose = (EPoseType)Enum.Parse(typeof(EPoseType), val.valData.StrVal);
	}

	/// <summary>
	/// Pose changes only take effect when the transition clip ends, through SetPose in Update. If
	/// the current pose has no case, destPose is still changed but no clip is queued.
	/// </summary>
	void ChangeToSit(Value val)
	{
		destPose = EPoseType.PoseSit;

		switch (pose)
		{
		case EPoseType.PoseLie:
			ChangeToAnimation("lie012sit01", "sit01");
			break;

		case EPoseType.PoseStand:
			ChangeToAnimation("stand2sit01", "sit01");
			break;

		case EPoseType.PoseSleep:
			ChangeToAnimation("lie012sit01", "sit01");
			break;

		default:
		    break;
		}
	}

	void ChangeToStand(Value val)
	{
		destPose = EPoseType.PoseStand;

		switch (pose)
		{
		case EPoseType.PoseLie:
			ChangeToAnimation("lie012stand", "stand");
			break;

		case EPoseType.PoseSit:
			ChangeToAnimation("sit012stand", "stand");
			break;

		case EPoseType.PoseSleep:
			ChangeToAnimation("lie012stand", "stand");
			break;

		default:
		    break;
		}
	}

	void ChangeToLie(Value val)
	{
		destPose = EPoseType.PoseLie;

		switch (pose)
		{
		case EPoseType.PoseSit:
			ChangeToAnimation("sit012lie01", "lie01");
			break;

		case EPoseType.PoseStand:
			ChangeToAnimation("stand2lie01", "lie01");
			break;

		case EPoseType.PoseSleep:
			ChangeToAnimation("sleep2lie01", "lie01");
			break;

		default:
			break;
		}
	}

	void ChangeToSleep(Value val)
	{
		// Sleep is reached only from lying; from other poses nothing changes.
		if (pose == EPoseType.PoseLie)
		{
			destPose = EPoseType.PoseSleep;
			ChangeToAnimation("lie012sleep", "sleep");
		}
	}

	void GoToFocus(Value val)
	{
		PlayModelAnim("runForward", val.valData.FltVal);
		SetAction(EPetAction.PetPrepare);
	}

	/// <summary>
	/// Finishes the approach when the focus is within 0.1 units for a call or 0.25 units for
	/// feeding (squared 0.01 and 0.0625), then turns toward it only if no spread rotation is
	/// running. The angle's sign follows the dot product with (y, -x) of the pet's direction.
	/// </summary>
	void TurnToFocus(Value val)
	{
		if (feel.focusObject == null)
		{
			return;
		}

		Vector3 center = feel.focusObject.transform.position;
		Vector2 focus = new Vector2(center.x, center.z);

		Vector2 focusDir = focus - feel.petPosition;

		switch (feel.hearType)
		{
		case EPetHear.HearCall:
			if (focusDir.sqrMagnitude < 0.01f)
			{
				SetAction(EPetAction.PetPlayVSMan);
				PlayModelAnim("stand", 0.5f);
			}
			break;

		case EPetHear.HearFeed:
			if (focusDir.sqrMagnitude < 0.0625f)
			{
				SetAction(EPetAction.PetFeed);
				PlayModelAnim("stand", 0.5f);
				DogMgr.Instance().OnBeginFeed();
			}
			break;

		default:
			break;
		}

		if (tmpRotTime < 1.0f)
		{
			return;
		}

		Vector2 vecLeft = new Vector2(feel.petDirection.y, -feel.petDirection.x);

		float ang = Vector2.Angle(feel.petDirection, focusDir);

		if (Vector2.Dot(vecLeft, focusDir) < 0)
		{
			ang = -ang;
		}

		tmpRot = ang;
		tmpRotTime = 0.0f;
	}

	/**
	 * 停止注视
	 */
	public void BreakFocus(Value val)
	{
		SetAction(EPetAction.PetRest);

		feel.focusObject = null;

		DogInfo dog = DogDatabase.Instance().GetDog(petId);
		if (val == null)
		{
			if (dog != null)
			{
				if (dog.health > 0)
				{
					ChangeToAnimation("lieScreen2stand", "lie01");
				}
				else
				{
					ChangeToAnimation("lieScreen2stand", "stand");
				}
			}
		}
		else
		{
			if (dog != null)
			{
				if (dog.health > 0)
				{
					PlayModelAnim("lie01", 0.5f);
				}
				else
				{
					PlayModelAnim("stand", 0.5f);
				}
			}
		}

		feel.Vision(null, EPetVision.SeeNone);
		feel.Hear(null, EPetHear.HearNone);

		DogMgr.Instance().ExitTouch();
		CamCtrl.Instance().camState = ECamState.CAMSTAT_FREE;
	}

	/// <summary>
	/// bShowFeed starts the spawns in Update only when feel.feed is eat or drink.
	/// </summary>
	void BeginFeed(Value val)
	{
		if (feel.feed == EPetFeed.FeedEat)
		{
			PlayModelAnim("eat", 0.5f);
			runTime = Time.time;
			bShowFeed = true;
		}
		else if (feel.feed == EPetFeed.FeedDrink)
		{
			PlayModelAnim("drink", 0.5f);
			runTime = Time.time;
			bShowFeed = true;
		}
	}
	
	void EndFeed(Value val)
	{
		SetAction(EPetAction.PetRest);
		
		feel.focusObject = null;
		
		PlayModelAnim("stand", 0.5f);
		
		feel.Vision(null, EPetVision.SeeNone);
		feel.Hear(null, EPetHear.HearNone);
		
		if(CamCtrl.Instance() != null)
		{
			CamCtrl.Instance().ResetCamPositionZ();
			CamCtrl.Instance().camState = ECamState.CAMSTAT_FREE;
		}
		
		DogMgr.Instance().OnEndFeed();
		bShowFeed = false;
	}

	/// <summary>
	/// Pose and action are mirrored into PetFeel, so changes should go through these setters rather
	/// than the fields.
	/// </summary>
	public void SetPose(EPoseType pt)
	{
		pose = pt;
		feel.SetPose(pt);
	}

	public void SetAction(EPetAction act)
	{
		action = act;
		feel.SetAction(act);
	}

	/// <summary>
	/// About one call in ten (a roll above 90 out of 0 to 99), with no spread rotation running,
	/// turns 60 degrees, choosing the sign from the wall readings on the left and right.
	/// </summary>
	void RandRot(Value val)
	{
		// 如果狗不是在运动中才能行动。
		int ranet = UnityEngine.Random.Range(0, 100);
		if(ranet > 90 && tmpRotTime >= 1.0f)
		{
			if (feel.wallLeft > feel.wallRight)
			{
				tmpRot = 60.0f;
			}
			else
			{
				tmpRot = -60.0f;
			}

			tmpRotTime = 0.0f;
        }
	}

	public void PlaySound(string sound)
	{
		curClip = Resources.Load(PetCtrl.sound_path + sound) as AudioClip;
		curSound.PlayOneShot(curClip);
	}

	void DoBarking(Value val)
	{
	}

	public void SetRunTime()
	{
		startTime = Time.time;
	}
	
	public float GetRunTime()
	{
	    return Time.time - startTime;
	}
	public void SetRunTime2()
	{
		startTime2 = Time.time;
	}

	public float GetRunTime2()
	{
		return Time.time - startTime2;
	}
	//设置呱呱匹配阶段动作，第1位表示是否会叫，第2为表示排名段位，第3位表示动作
	public void SetAniInMatch(int rnk)
	{
		if (rnk == 1)
		{
			//呱呱可以叫
			actNum = 301;
			startAct = 301;
		}
		else if (rnk == 2)
		{
			//呱呱40-100
			actNum = 401;
			startAct = 401;
		}
		else if (rnk == 3)
		{
			//呱呱30以下
			actNum = 501;
			startAct = 501;
		}
		actions = DogDatabase.Instance().getDogAction(actNum);
		SetRunTime();
		SetAniMode(WrapMode.Loop);
		PlayAni(actions.actionList[0].ToString());
		if (actions.bLoop == 1)
		{
			playTime = actions.time * UnityEngine.Random.Range(actions.min, actions.max);
		}
		else
		{
			playTime = actions.time;
		}
		bAniInMatch = true;
	}
	//设置呱呱失利阶段动作
	public void SetAniInWeak()
	{
		actNum = UnityEngine.Random.Range(6, 6) * 100 + 1;
		startAct = actNum;
		actions = DogDatabase.Instance().getDogAction(actNum);
		SetRunTime();
		SetAniMode(WrapMode.Loop);
		PlayAni(actions.actionList[0].ToString());
		if (actions.bLoop == 1)
		{
			playTime = actions.time * UnityEngine.Random.Range(actions.min, actions.max);
		}
		else
		{
			playTime = actions.time;
		}
		bAniInWeak = true;
	}
	//触摸头部
	public void OnTouchHead()
	{
		if (!bOnTouch)
		{
			actNum2 = 701;
			actions2 = DogDatabase.Instance().getDogAction(actNum2);
			SetRunTime2();
			SetAniMode(WrapMode.Loop);
			PlayAni(actions2.actionList[0].ToString());
			if (actions2.bLoop == 1)
			{
				playTime2 = actions2.time * UnityEngine.Random.Range(actions2.min, actions2.max);
			}
			else
			{
				playTime2 = actions2.time;
			}
			bOnTouch = true;
			bAniInWeak = false;
		}
	}
	//停止比赛动画，强制停止
	public void StopWeakAni()
	{
		if (bAniInWeak)
		{
			bAniInWeak = false;
		}
		if (bOnTouch)
		{
			bOnTouch = false;
		}
	}
	private bool testStart;
	private float testRot;
    //标示
	public bool bAniInMatch;
	private bool bAniInWeak;

	private bool bOnTouch;
    //动作间隔
	public float playTime2;
	private float startTime2;

    //动作标示
	public int actNum;
	private int actNum2;
    //起始匹配动作
	public int startAct;
    //狗狗匹配动作
	private DogAction actions;
	private DogAction actions2;
    //动作间隔
	public float playTime;
	private float startTime;
}
