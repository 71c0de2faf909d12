/*
 * Sends HTTP requests through Unity's WWW class as coroutines on one scene instance and returns
 * the results through callbacks. The Request overloads put site_url in front of a relative path,
 * while RequestHead and UpLoad use the URL exactly as given. Each call starts one of three
 * coroutines. The coroutine waits for the download, stores any error in err_msg, then calls the
 * text, texture or audio callback with a success flag. Callers reach the component through
 * Instance, which returns the instance that most recently ran Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("Dog Game/Framework/Network")]
public class WebNetwork : MonoBehaviour
{
	/// <summary>
	/// Prepended verbatim to paths given to Request, so "/BeautyContest/vote" becomes site_url +
	/// "/BeautyContest/vote"; no separator is inserted.
	/// </summary>
	public string site_url; 
	
	/// <summary>
	/// Holds the most recent failure; successful requests leave it as it was.
	/// </summary>
	private	string	err_msg = string.Empty;
	
    public static WebNetwork g_me = null;
	
	public string ErrorMessage{ get { return err_msg;}}

    void Awake() {
        g_me = this;
    }

    void Start() {
 
    }

    void Update() {

    }

    public static WebNetwork Instance()
    {
        return g_me;
    }

	/// <summary>
	/// With a null form WWW sends a GET, with a form a POST. On failure the callback gets false and
	/// the error text in place of the body.
	/// </summary>
	IEnumerator WebAccess(string url, WWWForm form, ProtoCallback callback)
	{
		WWW www = null;
		if (form == null)
			www = new WWW(url); 
		else
			www = new WWW(url,form);
		
		yield return www;  
		if (www.error != null) 
        { 
			err_msg = www.error; 
		} 
		if (callback != null)
		{
			if (www.error == null)
			{
				callback(true,www.text);
			}
			else
			{
				callback(false,www.error);
			}
		}
	}
	
	/// <summary>
	/// Same flow as WebAccess but hands back the texture; a failed download passes null.
	/// </summary>
	IEnumerator DownloadImage(string url, WWWForm form, ImageCallback callback)
	{
		WWW www = null;
		if (form == null)
			www = new WWW(url); 
		else
			www = new WWW(url,form);
		yield return www;
		
		if (www.error != null) 
        { 
			err_msg = www.error; 
		} 
		if (callback != null)
		{
			if (www.error == null)
				callback(true,www.texture);
			else
			{
				callback(false,null);
			}
		}
	}
	
	/// <summary>
	/// Same flow again for an audio clip, with null on failure.
	/// </summary>
	IEnumerator DownloadAudio(string url, WWWForm form, AudioCallback callback)
	{
		WWW www = null;
		if (form == null)
			www = new WWW(url); 
		else
			www = new WWW(url,form);
		yield return www;
		
		if (www.error != null) 
        { 
			err_msg = www.error; 
		} 
		if (callback != null)
		{
			if (www.error == null)
				callback(true,www.audioClip);
			else
			{
				callback(false,null);
			}
		}
	}
	
	public void Request(string url, WWWForm form, ProtoCallback callback)
	{
		StartCoroutine(WebAccess(site_url+url, form, callback));
	}
	
	public void Request(string url, ProtoCallback callback)
	{
		WWWForm form = null;
		StartCoroutine(WebAccess(site_url+url, form, callback));
	}
	
	public void Request(string url, WWWForm form, ImageCallback callback)
	{
		StartCoroutine(DownloadImage(site_url+url,form,callback));
	}
	
	public void Request(string url, ImageCallback callback)
	{
		WWWForm form = null;
		StartCoroutine(DownloadImage(site_url+url,form,callback));
	}
	
	public void Request(string url, WWWForm form, AudioCallback callback)
	{
		StartCoroutine(DownloadAudio(site_url+url,form,callback));
	}
	
	public void Request(string url, AudioCallback callback)
	{
		WWWForm form = null;
		StartCoroutine(DownloadAudio(site_url+url,form,callback));
	}
	
	public void RequestHead(string url, WWWForm form, ImageCallback callback)
	{
		StartCoroutine(DownloadImage(url,form,callback));
	}
	
	public void RequestHead(string url, ImageCallback callback)
	{
		WWWForm form = null;
		StartCoroutine(DownloadImage(url,form,callback));
	}
	
	public void UpLoad(string url,WWWForm form, ProtoCallback callback)
	{
		StartCoroutine(WebAccess(url,form,callback));
	}
}
