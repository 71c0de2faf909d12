using System.Collections;

public class DogAction{
	public float time = 0; //0为不进入倒计时周期所用  大于0为进入倒计时周期所用
	public int bLoop=0; //0为不循环至组中除本身第一个动作外的任意动作  1为可以
	//动作组，每doganim首位永远表示idle动作
	//	1-100,懒狗卖萌动画
	//	101-200,互动玩闹动画集
	//	201-300,特殊动画集
	//	301-500,随机集
	public int groupNum = 101; 
	/// <summary>
	/// ArrayList is untyped, so each entry must be cast when read.
	/// </summary>
	public ArrayList actionList = new ArrayList();
	//根据次数数组项数随机取用
	public int min =1;
	/// <summary>
	/// min and max both default to 1.
	/// </summary>
	public int max = 1;
}
