using UnityEngine;

// The server's reply status: COMP is done.
public class CmdID
{
	public const int COMP = 0;
}
