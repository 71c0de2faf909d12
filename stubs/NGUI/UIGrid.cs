// Stand-in for NGUI UIGrid: lays its children out in a grid; with nothing drawn, Reposition does nothing.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// Lays out nothing in this stub, unlike NGUI, which moves the children into rows and columns.
	/// </summary>
	public void Reposition()
	{
	}
}
