using UnityEngine;

/// <summary>
/// One friendship link between a player's pet and a friend's pet.
/// </summary>
public class FriendlyInfo
{
    public int myPetId;//己方宠物ID
    public int friendPetId;//好友的宠物ID
    public int fLevel;//此关系中双方宠物的当前等级
    public int fExp;//此关系中的双方宠物的亲密度经验
    public int fUpExp;//此关系中双方宠物的升级需要亲密度经验
}
