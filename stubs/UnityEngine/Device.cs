// Stand-in for the Unity engine: Input, location, Physics and the device calls (Android, movies).
namespace UnityEngine
{
	public static class Input
	{
		internal static readonly LocationService service = new LocationService();

		public static LocationService location { get { return service; } }

		public static Vector3 mousePosition { get { return Host.MousePosition; } }

		public static bool GetMouseButton(int button)
		{
			return button == 0 && Host.ButtonHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && Host.ButtonDown;
		}

		public static bool GetKey(KeyCode key)
		{
			return Host.KeyDown(key);
		}
	}

	public struct LocationInfo
	{
		internal float lat;
		internal float lon;

		public float latitude { get { return lat; } }

		public float longitude { get { return lon; } }
	}

	public sealed class LocationService
	{
		internal bool running;
		internal int startFrame;

		internal LocationService()
		{
		}

		/// <summary>
		/// Always true, unlike Unity, where this reflects the user's location setting.
		/// </summary>
		public bool isEnabledByUser { get { return true; } }

		public LocationServiceStatus status
		{
			get
			{
				if (!running)
				{
					return LocationServiceStatus.Stopped;
				}
				return Time.frameCount > startFrame ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
			}
		}

		public LocationInfo lastData
		{
			get
			{
				LocationInfo info = new LocationInfo();
				info.lat = Host.Latitude;
				info.lon = Host.Longitude;
				return info;
			}
		}

		public void Start()
		{
			Debug.Log("LocationService.Start()");
			running = true;
			startFrame = Time.frameCount;
		}

		public void Stop()
		{
			Debug.Log("LocationService.Stop()");
			running = false;
		}
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
	}

	public static class Physics
	{
		/// <summary>
		/// Ignores the ray and returns the collider the host queued for a tap; Unity tests the ray
		/// against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Collider c = Host.TakeTapTarget();
			if (c == null)
			{
				return false;
			}
			hitInfo.hitCollider = c;
			return true;
		}
	}

	public class AndroidJavaObject
	{
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		internal string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			// Only logs the call, where Unity invokes the Java method.
			Debug.Log("AndroidJavaClass(" + className + ").CallStatic(" + methodName + (args.Length > 0 ? ", " + string.Join(", ", args) : "") + ")");
		}
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie(" + path + ", " + controlMode + ")");
			return true;
		}
	}
}
