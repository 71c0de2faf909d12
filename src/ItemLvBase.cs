/// <summary>
/// Plain record whose numeric fields all start at zero.
/// </summary>
public class ItemLvBase
{
	public int type;		//物品类型0 装备 1食物 2材料
	public int tarLevel;	//强化后的等级
	public int prob;		//成功概率
	public int addStrength;	//增加属性值，强化时无用
	public int addSpeed;	//增加属性值，强化时无用
	public int money;		//消耗金币
	public int needGemID;
	public int needGemNum;
	public int protectGold;
	public ItemLvBase() {}
}
