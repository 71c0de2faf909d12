// Stand-in for the Unity engine: built-in components (renderers, colliders, animation, audio, camera, particles) and enums.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool enabledFlag = true;
		internal Material[] mats;

		public bool enabled
		{
			get { return enabledFlag; }
			set { enabledFlag = value; }
		}

		/// <summary>
		/// Returns the stored material itself, unlike Unity, which gives each renderer its own copy
		/// of the shared material.
		/// </summary>
		public Material material
		{
			get
			{
				if (mats == null || mats.Length == 0 || !Alive(mats[0]))
				{
					mats = new Material[] { new Material(Shader.Find("Diffuse")) };
					mats[0].objName = objName;
				}
				return mats[0];
			}
		}

		public Material[] materials
		{
			get
			{
				if (mats == null || mats.Length == 0)
				{
					Material m = material;
				}
				return (Material[])mats.Clone();
			}
			set { mats = value == null ? null : (Material[])value.Clone(); }
		}

		internal override Component CloneFor(GameObject target)
		{
			Renderer r = (Renderer)base.CloneFor(target);
			r.mats = mats == null ? null : (Material[])mats.Clone();
			return r;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set { enabledFlag = value; }
		}
	}

	public class BoxCollider : Collider
	{
	}

	public class Collision
	{
	}

	public sealed class AnimationState
	{
		internal string clipName;
		internal float speedValue = 1f;

		public float speed
		{
			get { return speedValue; }
			set { speedValue = value; }
		}
	}

	public sealed class Animation : Behaviour
	{
		internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal string playing;
		internal float endTime;
		internal WrapMode mode = WrapMode.Once;

		internal override Component CloneFor(GameObject target)
		{
			Animation a = (Animation)base.CloneFor(target);
			a.states = new Dictionary<string, AnimationState>();
			a.playing = null;
			return a;
		}

		public WrapMode wrapMode
		{
			get { return mode; }
			set { mode = value; }
		}

		private bool Looping
		{
			get { return mode == WrapMode.Loop || mode == WrapMode.PingPong; }
		}

		public bool isPlaying
		{
			get { return playing != null && (Looping || Time.time < endTime); }
		}

		public bool IsPlaying(string name)
		{
			return isPlaying && playing == name;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.clipName = name;
					states[name] = s;
				}
				return s;
			}
		}

		public bool Play()
		{
			return Play(playing ?? "default");
		}

		public bool Play(string animation)
		{
			playing = animation;
			// Every clip counts as one second long and Play always returns true, unlike Unity,
			// which uses the clip's length and returns false for an unknown name.
			endTime = Time.time + 1f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			float start = isPlaying && !Looping ? endTime : Time.time;
			playing = animation;
			endTime = start + 1f;
			return this[animation];
		}

		public void Stop()
		{
			playing = null;
		}

		public void Sample()
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		internal bool playingFlag;

		public AudioClip clip { get; set; }

		public bool isPlaying { get { return playingFlag; } }

		public void Play()
		{
			playingFlag = true;
		}

		public void Stop()
		{
			playingFlag = false;
		}

		/// <summary>
		/// Does nothing here; Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public sealed class AudioListener : Behaviour
	{
		internal static float volumeValue = 1f;

		public static float volume
		{
			get { return volumeValue; }
			set { volumeValue = value; }
		}
	}

	public sealed class Camera : Behaviour
	{
		internal const float PixelsPerUnit = 100f;

		/// <summary>
		/// Finds the first enabled camera in the world, unlike Unity, which looks for the camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Host.Objects)
				{
					if (!g.InWorld)
					{
						continue;
					}
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public float farClipPlane { get { return 1000f; } }

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		private Vector3 Eye { get { return transform.position; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - Eye;
			// A flat 100 pixels per unit from the camera position, ignoring its rotation and
			// perspective, unlike Unity.
			return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 e = Eye;
			return new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit + e.x, (position.y - Screen.height / 2f) / PixelsPerUnit + e.y, position.z + e.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(position);
			return new Ray(new Vector3(p.x, p.y, Eye.z), new Vector3(0f, 0f, 1f));
		}
	}

	public sealed class ParticleSystem : Component
	{
		internal Color color = Color.white;

		public bool isPlaying { get { return false; } }

		public Color startColor
		{
			get { return color; }
			set { color = value; }
		}
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum SendMessageOptions
	{
		DontRequireReceiver = 1
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public enum FullScreenMovieControlMode
	{
		Hidden = 3
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}
}
