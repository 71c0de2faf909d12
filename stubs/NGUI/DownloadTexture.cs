// Stand-in for NGUI DownloadTexture: keeps the URL of the picture it would show; nothing is downloaded or drawn.
using UnityEngine;

public class DownloadTexture : MonoBehaviour
{
	public string url;
}
