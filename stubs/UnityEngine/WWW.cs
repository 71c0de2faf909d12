// Stand-in for the Unity engine: WWW (real HTTP requests, run asynchronously) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public WWWForm()
		{
		}

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
		}

		internal HttpContent ToContent()
		{
			if (files.Count == 0)
			{
				return new FormUrlEncodedContent(fields);
			}
			MultipartFormDataContent multi = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields)
			{
				multi.Add(new StringContent(f.Value, Encoding.UTF8), "\"" + f.Key + "\"");
			}
			foreach (KeyValuePair<string, byte[]> f in files)
			{
				ByteArrayContent part = new ByteArrayContent(f.Value);
				// In this stub every binary part is labelled image/png with the file name
				// file.png, unlike Unity, which uses application/octet-stream when no mime type is
				// given.
				part.Headers.ContentType = new MediaTypeHeaderValue("image/png");
				ContentDispositionHeaderValue disposition = new ContentDispositionHeaderValue("form-data");
				disposition.Name = "\"" + f.Key + "\"";
				disposition.FileName = "\"file.png\"";
				part.Headers.ContentDisposition = disposition;
				multi.Add(part);
			}
			return multi;
		}
	}

	public sealed class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		internal static int pending;

		private volatile bool done;
		private byte[] bytes = new byte[0];
		private string errorText;
		private Texture2D tex;
		private AudioClip clip;
		private readonly string url;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url.Substring("file://".Length));
				return;
			}
			Interlocked.Increment(ref pending);
			Task.Run(() => Fetch(url, form));
		}

		private void ReadFile(string path)
		{
			try
			{
				if (path.StartsWith("//"))
				{
					path = path.Substring(1);
				}
				bytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
			done = true;
		}

		private async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response;
				if (form == null)
				{
					response = await client.GetAsync(url).ConfigureAwait(false);
				}
				else
				{
					response = await client.PostAsync(url, form.ToContent()).ConfigureAwait(false);
				}
				bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
				{
					errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				errorText = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
			}
			finally
			{
				done = true;
				Interlocked.Decrement(ref pending);
			}
		}

		public bool isDone { get { return done; } }

		public string error { get { return done ? errorText : null; } }

		public string text { get { return done ? Encoding.UTF8.GetString(bytes) : ""; } }

		public Texture2D texture
		{
			get
			{
				if (!done || errorText != null)
				{
					return null;
				}
				if (tex == null)
				{
					tex = Texture2D.FromImageBytes(bytes);
					tex.objName = url;
				}
				return tex;
			}
		}

		public AudioClip audioClip
		{
			get
			{
				if (clip == null)
				{
					clip = new AudioClip(url);
				}
				return clip;
			}
		}
	}
}
