// Stand-in for NGUI UITextList: a scrolling list of text lines, kept in a public list so the host can print them.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	// The lines added since the last Clear, oldest first.
	public readonly List<string> lines = new List<string>();

	public void Add(string text)
	{
		lines.Add(text);
	}

	public void Clear()
	{
		lines.Clear();
	}
}
