/*
 * Drives the animations of a dog model and its optional cloth and shoes layers together, giving
 * all three the same clip, wrap mode and speed. In the contest, dog-room and mating modes, Update
 * plays a chain of action records from DogDatabase. Each record lasts its own time, then the next
 * id is loaded, and when the chain runs out, play returns to the group's first id. The three Set
 * entry methods choose that group, start the timer and play its first clip.
 */
using UnityEngine;

public class petNoAiCtrl : MonoBehaviour
{
	public GameObject petModel;	//模型
	public GameObject petCloth;	//衣服
	public GameObject petShoes;	//鞋子
	public bool bAniInBeauty;//美颜赛场景动作
	public bool bAniInBabyRoom;//狗房动作
	public bool bAniInCreate;//交配界面动作
	private float playTime_by;//持续时间
	private float startTime_by;//开始时间
	/// <summary>
	/// Id of the first action in the current group, where play wraps back to; actNum_by is the id
	/// playing now.
	/// </summary>
	private int startAct_by;
	private DogAction actions = new DogAction();
	private int actNum_by = 201;
	void awake ()
	{

	}
	// Use this for initialization
	void Start ()
	{
		if(petModel != null)
		{
			// Sampling applies each layer's current pose at once.
			petModel.animation.Sample();
		}
		if(petCloth != null)
		{
			petCloth.animation.Sample();
		}
		if(petShoes != null)
		{
			petShoes.animation.Sample();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if( bAniInBeauty || bAniInBabyRoom || bAniInCreate)
		{
			if(GetRunTime(startTime_by) > playTime_by)
			{
				
				// Ids within a group are consecutive: from 301 it tries 302, 303 and so on, and
				// goes back to 301 when one is missing.
				actNum_by ++;
				actions = DogDatabase.Instance().getDogAction(actNum_by);
				if(actions == null)
				{
					actNum_by = startAct_by;
					actions = DogDatabase.Instance().getDogAction(actNum_by);
				}
				// Looping actions run for time multiplied by a random factor between min and max;
				// others run for exactly time.
				if(actions.bLoop == 1)
					playTime_by = (float)actions.time * Random.Range(actions.min,actions.max);
				else 
					playTime_by = (float)actions.time;
				if(actions.actionList.Count > 1)
				{
					int ii = (int)actions.actionList.Count;
					// The int form of Range excludes its upper bound, so the index is always
					// within the list.
					ii = (int)Random.Range(0,ii);
					PlayAni(actions.actionList[ii].ToString());
				}
				else
				{
					PlayAni(actions.actionList[0].ToString());
				}
				SetRunTime();
			}
		}
	}
	/// <summary>
	/// Cross-fades every layer into a looping clip; cloth and shoes only follow when the model
	/// exists.
	/// </summary>
	public void PlayModelAnim( string animName ,float fadeTime)
	{
		if(petModel != null)
		{
			petModel.animation.wrapMode = WrapMode.Loop;
			petModel.animation.CrossFade(animName, fadeTime);
			if(petCloth != null)
			{
				petCloth.animation.wrapMode = WrapMode.Loop;
				petCloth.animation.CrossFade(animName, fadeTime);
			}
			if(petShoes != null)
			{
				petShoes.animation.wrapMode = WrapMode.Loop;
				petShoes.animation.CrossFade(animName, fadeTime);
			}
		}
	}
	public void SetAniSpeed(string AniName,float AniSpeed)
	{
		petModel.animation[AniName].speed = AniSpeed;
		if(petCloth != null)
		{
			petCloth.animation[AniName].speed = AniSpeed;
		}
		if(petShoes != null)
		{
			petShoes.animation[AniName].speed = AniSpeed;
		}
	}
	public void PlayAni(string AniName)
	{
		petModel.animation.Play(AniName);
		if(petCloth != null)
		{
			petCloth.animation.Play(AniName);
		}
		if(petShoes != null)
		{
			petShoes.animation.Play(AniName);
		}
	}
	public void SetAniMode (WrapMode AniMode)
	{
		petModel.animation.wrapMode = AniMode;
		if(petCloth != null)
		{
			petCloth.animation.wrapMode = AniMode;
		}
		if(petShoes != null)
		{
			petShoes.animation.wrapMode = AniMode;
		}
	}

	public float GetRunTime(float str)
	{
		return (Time.time - str);
	}
	public void SetRunTime()
	{
		startTime_by = Time.time;

	}
	public float GetRunTime()
	{
		return (Time.time - startTime_by);
	}

	/// <summary>
	/// In state 2 the group follows rank: 1 uses 301, 2 or 3 use 401, any other rank uses 501.
	/// State 1 uses 201 for every dog. In other states the flag keeps its old value, so a dog
	/// already in contest mode restarts its group.
	/// </summary>
	public void SetAniGroupNumInBeauty(int rank)
	{
		if(DogDatabase.Instance().BeautyContestState == 2)
		{
			bAniInBeauty = true;
			if(rank == 1)
			{
				actNum_by = 301;
				startAct_by = 301;
			}
			else if(rank >= 2 && rank <= 3)
			{
				actNum_by = 401;
				startAct_by = 401;
			}
			else{
				actNum_by = 501;
				startAct_by = 501;
			}
		}
		else if(DogDatabase.Instance().BeautyContestState == 1)
		{
			bAniInBeauty = true;
			actNum_by = 201;
			startAct_by = 201;
		}
		if(bAniInBeauty)
		{
			actions = DogDatabase.Instance().getDogAction(actNum_by);
			SetRunTime();
			SetAniMode(WrapMode.Loop);
			// Plays the first clip of the first action, without the random pick that Update uses.
			PlayAni(actions.actionList[0].ToString());
			if(actions.bLoop == 1)
				playTime_by = (float)actions.time * Random.Range(actions.min,actions.max);
			else 
				playTime_by = (float)actions.time;
		}
	}
	public void SetAniInBabyRoom()
	{
		bAniInBabyRoom = true;
		actNum_by = 101;
		startAct_by = 101;
		actions = DogDatabase.Instance().getDogAction(actNum_by);
		SetRunTime();
		SetAniMode(WrapMode.Loop);
		PlayAni(actions.actionList[0].ToString());
		if(actions.bLoop == 1)
			playTime_by = (float)actions.time * Random.Range(actions.min,actions.max);
		else 
			playTime_by = (float)actions.time;
	}
	public void SetAniInCreat()
	{
		bAniInCreate = true;
		actNum_by = 201;
		startAct_by = 201;
		actions = DogDatabase.Instance().getDogAction(actNum_by);
		SetRunTime();
		SetAniMode(WrapMode.Loop);
		PlayAni(actions.actionList[0].ToString());
		if(actions.bLoop == 1)
			playTime_by = (float)actions.time * Random.Range(actions.min,actions.max);
		else 
			playTime_by = (float)actions.time;
	}
}
