/*
 * Pairs an id and a count with one item reference.
 */
using UnityEngine;

public class ChouJiangInfo 
{
	public int id = 0;
	public int num = 0;
	public ItemBase itemBase;
	
}
