/*
 * Slides a one-line system notice into view, holds it, then slides it away, all driven from Update
 * by moveState. SysMsgIn starts a cycle only when the notice is idle, so notices sent during a
 * cycle are dropped. At 150 units per second, the drop from y 50 to 0 takes about a third of a
 * second. The hold then lasts just over 7 seconds, and the rise to y 100 takes about two thirds of
 * a second before the object is parked at y 1000.
 */
using UnityEngine;

public class SysMsg : MonoBehaviour {

	public	enum	SysMsgMoveState
	{
		MoveNone	=	0 ,
		MoveIn			,
		MoveInOver		,
		MoveOut			,
	}


	public static SysMsg g_SysMsg = null;
	
	public UILabel LabSys;
	
	private int  moveState = 0;
	private float moveSpeed = 150f;
	
	private float StateStartTime = 0f;

	// Use this for initialization
	void Awake(){
		g_SysMsg = this;
	}
	void Start () {
	}
	public static SysMsg Instance()
	{
		return g_SysMsg;
	}
	
	// Update is called once per frame
	void Update () {
		if( moveState == (int)SysMsgMoveState.MoveIn )
		{
			Vector3 pos = gameObject.transform.localPosition;
			pos.y -= Time.deltaTime * moveSpeed;
			gameObject.transform.localPosition = pos;
			
			if( pos.y <= 0f )
			{
				// Snaps to exactly y 0 because the last step can overshoot below it.
				gameObject.transform.localPosition = new Vector3(0,0,-80);
				moveState = (int)SysMsgMoveState.MoveInOver;
				//开始计时
				SetRunTime();
			}
		}
		if( moveState == (int)SysMsgMoveState.MoveInOver )
		{
			//7秒后切换
			if( GetRunTime() > 7f )
			{
				moveState = (int)SysMsgMoveState.MoveOut;
			}
		}
		if( moveState == (int)SysMsgMoveState.MoveOut )
		{
			Vector3 pos = gameObject.transform.localPosition;
			pos.y += Time.deltaTime * moveSpeed;
			gameObject.transform.localPosition = pos;
			
			if( pos.y >= 100 )
			{
				gameObject.transform.localPosition = new Vector3(0,1000,-80);
				moveState = (int)SysMsgMoveState.MoveNone;
			}
		}
	
	}
	
	private float GetRunTime()
	{
		return Time.time - StateStartTime;
	}
	private void SetRunTime()
	{
		StateStartTime = Time.time;
	}
	
	public void SysMsgIn(string s)
	{
		if( moveState == (int)SysMsgMoveState.MoveNone )
		{
			LabSys.text = s;
			gameObject.transform.localPosition = new Vector3(0,50,-80);
			moveState = (int)SysMsgMoveState.MoveIn;
		}
	}
}
