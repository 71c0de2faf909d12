// Stand-in for the Unity engine: the host's part (the player loop), driven by the player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// ---- settings and host input ----

		public static string ResourcesDir { get; set; }

		public static string DataPath { get; set; }

		public static bool Reachable { get; set; } = true;

		public static Vector3 MousePosition { get; set; }

		public static float Latitude { get; set; } = 39.965277f;

		public static float Longitude { get; set; } = 116.333888f;

		public static List<string> Errors { get; } = new List<string>();

		public static bool Busy
		{
			get { return WWW.pending > 0 || pendingScene != null; }
		}

		public static bool Fetching
		{
			get { return WWW.pending > 0; }
		}

		public static IEnumerable<GameObject> Objects
		{
			get { return objects.Where(g => !g.destroyed && !g.Root.template).ToList(); }
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void RegisterPrefab(string path, Action<GameObject> build)
		{
			prefabBuilders[path] = build;
		}

		public static void Seed(int seed)
		{
			Random.rng = new System.Random(seed);
		}

		public static void Press(bool down)
		{
			if (down && !held)
			{
				pendingDown = true;
			}
			held = down;
		}

		public static void Tap(GameObject target)
		{
			tapQueued = target;
		}

		public static void PressKey(KeyCode k)
		{
			pendingKeys.Add(k);
		}

		public static void LoadScene(string name)
		{
			ProcessDestroys();
			DoLoad(name);
		}

		public static void Frame()
		{
			Time.frames++;
			Time.now += Time.deltaTime;
			downNow = pendingDown;
			pendingDown = false;
			tapFrame = false;
			tapTarget = null;
			if (tapQueued != null)
			{
				tapTarget = tapQueued;
				tapQueued = null;
				tapFrame = true;
				downNow = true;
			}
			keysNow = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
			// OnMouseDown goes straight to the tapped object through SendMessage, with no raycast
			// and no collider check, and before any Start or Update of the frame. Unity picks the
			// receiver by raycasting against colliders under the pointer.
			if (tapFrame && Object.Alive(tapTarget) && tapTarget.InWorld)
			{
				SendMessage(tapTarget, "OnMouseDown", null, false, false);
			}

			// as in Unity, scripts made by another script's Start also start before this frame's Update
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.onEnabled && !mb.started && !mb.destroyed && mb.go.InWorld)
					{
						mb.started = any = true;
						object r = Call(mb, "Start", null);
						if (r is IEnumerator)
						{
							StartRoutine(mb, (IEnumerator)r);
						}
					}
				}
			}
			RunPhase("Update");
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || mb.routines.Count == 0)
				{
					continue;
				}
				foreach (Routine r in mb.routines.ToArray())
				{
					if (!mb.destroyed && mb.routines.Contains(r) && r.Ready())
					{
						if (!Step(mb, r))
						{
							mb.routines.Remove(r);
						}
					}
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				foreach (Invocation inv in mb.invokes.ToArray())
				{
					if (mb.destroyed || Time.now < inv.next - 1e-4f)
					{
						continue;
					}
					if (inv.repeat > 0f)
					{
						inv.next += inv.repeat;
					}
					else
					{
						mb.invokes.Remove(inv);
					}
					Call(mb, inv.method, null);
				}
			}
			RunPhase("LateUpdate");
			ProcessDestroys();
			if (pendingScene != null)
			{
				DoLoad(pendingScene);
			}
		}

		public static void Reset()
		{
			building = 0;
			buildNew = null;
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && (object)g.tr.parentT == null)
				{
					DestroyTree(g);
				}
			}
			ProcessDestroys();
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			prefabBuilders.Clear();
			templates.Clear();
			Resources.cache.Clear();
			pendingScene = null;
			pendingOps.Clear();
			Time.now = 0f;
			Time.frames = 0;
			Application.levelName = "";
			held = pendingDown = downNow = tapFrame = false;
			tapQueued = tapTarget = null;
			pendingKeys.Clear();
			keysNow.Clear();
			MousePosition = Vector3.zero;
			Reachable = true;
			Latitude = 39.965277f;
			Longitude = 116.333888f;
			Input.service.running = false;
			PlayerPrefs.Forget();
			Errors.Clear();
		}

		// ---- engine state ----

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
		private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		private static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		private static string pendingScene;
		private static int building;
		private static List<Component> buildNew;
		private static readonly Dictionary<Component, int> fillDepth = new Dictionary<Component, int>(ReferenceEqualityComparer.Instance);
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private const int BlankTextureSize = 64;
		private const int FillDepthLimit = 3;

		private static bool held;
		private static bool pendingDown;
		private static bool downNow;
		private static bool tapFrame;
		private static GameObject tapQueued;
		private static GameObject tapTarget;
		private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();

		internal static bool ButtonHeld { get { return held || tapFrame; } }

		internal static bool ButtonDown { get { return downNow; } }

		internal static bool KeyDown(KeyCode k)
		{
			return keysNow.Contains(k);
		}

		/// <summary>
		/// When the tapped object has no Collider, a BoxCollider is added to it so the tap still
		/// yields a hit. In Unity, an object without a collider is never hit by a pointer raycast.
		/// </summary>
		internal static Collider TakeTapTarget()
		{
			if (!tapFrame || !Object.Alive(tapTarget))
			{
				return null;
			}
			GameObject g = tapTarget;
			tapTarget = null;
			Collider c = g.GetComponent<Collider>();
			return c ?? g.AddComponent<BoxCollider>();
		}

		internal static string DataFolder()
		{
			string path = DataPath;
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(Path.GetTempPath(), "unity-standin-data");
			}
			Directory.CreateDirectory(path);
			return path;
		}

		// ---- objects and lifecycle ----

		internal static void Register(GameObject g)
		{
			objects.Add(g);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				behaviours.Add(mb);
			}
			if (building > 0)
			{
				if (buildNew != null)
				{
					buildNew.Add(c);
				}
			}
			else if (mb != null)
			{
				Sync(mb);
			}
		}

		/// <summary>
		/// Unity refuses to add an abstract component type. This stub instead returns the first
		/// non-abstract subclass, in ordinal name order, from the same assembly, and throws only
		/// when there is none.
		/// </summary>
		internal static Type ConcreteFor(Type t)
		{
			if (!t.IsAbstract)
			{
				return t;
			}
			foreach (Type s in t.Assembly.GetTypes().OrderBy(x => x.Name, StringComparer.Ordinal))
			{
				if (!s.IsAbstract && t.IsAssignableFrom(s))
				{
					return s;
				}
			}
			throw new ArgumentException("Cannot add the abstract component " + t.Name);
		}

		// Brings a script in line with its object: Awake once when first live, OnEnable/OnDisable on changes.
		internal static void Sync(MonoBehaviour mb)
		{
			if (building > 0 || mb.destroyed)
			{
				return;
			}
			bool live = mb.go.InWorld;
			if (live && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
				if (mb.destroyed)
				{
					return;
				}
				live = mb.go.InWorld;
			}
			if (live && mb.enabledFlag && !mb.onEnabled)
			{
				mb.onEnabled = true;
				Call(mb, "OnEnable", null);
			}
			else if ((!live || !mb.enabledFlag) && mb.onEnabled)
			{
				mb.onEnabled = false;
				Call(mb, "OnDisable", null);
			}
			if (!live)
			{
				mb.routines.Clear();
			}
		}

		internal static void SyncTree(GameObject g)
		{
			if (building > 0)
			{
				return;
			}
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			g.CollectInChildren(typeof(MonoBehaviour), true, list);
			foreach (MonoBehaviour mb in list)
			{
				Sync(mb);
			}
		}

		private static void SyncAll()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				Sync(mb);
			}
		}

		private static void RunPhase(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.onEnabled && !mb.destroyed && mb.go.InWorld)
				{
					Call(mb, method, null);
				}
			}
		}

		internal static GameObject FindObject(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in objects.ToArray())
			{
				if (g.name != parts[0] || !g.InWorld || (rootOnly && (object)g.tr.parentT != null))
				{
					continue;
				}
				if (parts.Length == 1)
				{
					return g;
				}
				Transform t = g.tr.Find(parts[1]);
				if (t != null && t.go.InWorld)
				{
					return t.go;
				}
			}
			return null;
		}

		// ---- reflection calls ----

		private static MethodInfo FindMethod(Type type, string name, bool withValue)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + withValue;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				MethodInfo zero = null;
				MethodInfo one = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int n = m.GetParameters().Length;
					if (n == 0)
					{
						zero = m;
					}
					else if (n == 1)
					{
						one = m;
					}
				}
				found = withValue ? (one ?? zero) : (zero ?? one);
			}
			methodCache[key] = found;
			return found;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name)
		{
			return FindMethod(mb.GetType(), name, false) != null;
		}

		// Calls a script method by name (private too); exceptions are logged and the frame goes on.
		private static object Call(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, false);
			if (m == null)
			{
				return null;
			}
			return Invoke(mb, m, value);
		}

		private static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			object[] args = new object[0];
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			try
			{
				return m.Invoke(mb, args);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		/// <summary>
		/// Unity logs the full stack trace of an exception thrown by a script. Here the stack is
		/// cut to at most three distinct lines after reflection frames are dropped, and each text
		/// is also kept in Errors.
		/// </summary>
		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			string stack = string.Join("\n", (e.StackTrace ?? "").Split('\n').Select(s => s.TrimEnd()).Where(s => !s.Contains(" System.Reflection.") && !s.Contains(" System.RuntimeMethodHandle.") && !s.Contains(" InvokeStub_")).Distinct().Take(3));
			string text = e.GetType().Name + ": " + e.Message + "\n" + stack;
			Debug.LogError(text);
			Errors.Add(text);
		}

		internal static void SendMessage(GameObject g, string name, object value, bool hasValue, bool require)
		{
			if (!Object.Alive(g))
			{
				return;
			}
			bool received = false;
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				MethodInfo m = FindMethod(mb.GetType(), name, hasValue);
				if (m != null)
				{
					received = true;
					Invoke(mb, m, value);
				}
			}
			if (!received && require)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		// ---- coroutines and invokes ----

		internal sealed class Routine
		{
			internal IEnumerator body;
			internal object wait;
			internal float until;
			internal int lastFrame;

			internal bool Ready()
			{
				if (Time.frames <= lastFrame)
				{
					return false;
				}
				if (wait is WaitForSeconds)
				{
					return Time.now >= until - 1e-4f;
				}
				if (wait is WWW)
				{
					return ((WWW)wait).isDone;
				}
				if (wait is AsyncOperation)
				{
					return ((AsyncOperation)wait).done;
				}
				return true;
			}
		}

		internal sealed class Invocation
		{
			internal string method;
			internal float next;
			internal float repeat;

			internal Invocation(string method, float next, float repeat)
			{
				this.method = method;
				this.next = next;
				this.repeat = repeat;
			}
		}

		internal static void StartRoutine(MonoBehaviour mb, IEnumerator body)
		{
			if (body == null)
			{
				return;
			}
			if (mb.destroyed || !mb.go.ActiveChain || mb.go.Root.template)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return;
			}
			Routine r = new Routine();
			r.body = body;
			if (Step(mb, r))
			{
				mb.routines.Add(r);
			}
		}

		private static bool Step(MonoBehaviour mb, Routine r)
		{
			try
			{
				if (!r.body.MoveNext())
				{
					return false;
				}
			}
			catch (Exception e)
			{
				Report(e);
				return false;
			}
			r.wait = r.body.Current;
			r.lastFrame = Time.frames;
			if (r.wait is WaitForSeconds)
			{
				r.until = Time.now + ((WaitForSeconds)r.wait).seconds;
			}
			return !mb.destroyed;
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object o)
		{
			if (o is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
				return;
			}
			destroyQueue.Add(o);
		}

		private static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
				{
					if (o.destroyed)
					{
						continue;
					}
					if (o is GameObject)
					{
						DestroyTree((GameObject)o);
					}
					else if (o is Component)
					{
						DestroyComponent((Component)o);
					}
					else
					{
						o.destroyed = true;
					}
				}
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		private static void DestroyTree(GameObject g)
		{
			if (g.destroyed)
			{
				return;
			}
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			g.CollectInChildren(typeof(MonoBehaviour), true, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.onEnabled && !mb.destroyed)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable", null);
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (mb.awoken && !mb.destroyed)
				{
					Call(mb, "OnDestroy", null);
				}
			}
			MarkDestroyed(g);
			g.tr.SetParentRaw(null);
		}

		private static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components)
			{
				c.destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.routines.Clear();
					mb.invokes.Clear();
				}
			}
			foreach (Transform child in g.tr.children)
			{
				MarkDestroyed(child.go);
			}
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.awoken)
				{
					Call(mb, "OnDestroy", null);
				}
				mb.routines.Clear();
				mb.invokes.Clear();
			}
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		// ---- scenes ----

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			AsyncOperation op = new AsyncOperation();
			pendingOps.Add(op);
			return op;
		}

		private static void DoLoad(string name)
		{
			pendingScene = null;
			ProcessDestroys();
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && (object)g.tr.parentT == null && !g.kept && !g.template)
				{
					DestroyTree(g);
				}
			}
			ProcessDestroys();
			Application.levelName = name;
			Action build;
			if (scenes.TryGetValue(name, out build))
			{
				BuildScene(build);
			}
			else
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			}
			// Every AsyncOperation requested before the load is marked done within the same Frame
			// call that runs DoLoad. Unity's asynchronous scene loads can span several frames.
			foreach (AsyncOperation op in pendingOps)
			{
				op.done = true;
			}
			pendingOps.Clear();
		}

		private static void BuildScene(Action build)
		{
			List<Component> saved = buildNew;
			buildNew = new List<Component>();
			building++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Report(e);
			}
			try
			{
				BlankFill(buildNew, null);
			}
			catch (Exception e)
			{
				Report(e);
			}
			building--;
			buildNew = saved;
			if (building == 0)
			{
				SyncAll();
			}
		}

		private static GameObject BuildTemplate(string name, Action<GameObject> build)
		{
			List<Component> saved = buildNew;
			buildNew = new List<Component>();
			building++;
			GameObject root = new GameObject(name);
			root.template = true;
			try
			{
				build(root);
			}
			catch (Exception e)
			{
				Report(e);
			}
			try
			{
				BlankFill(buildNew, root);
			}
			catch (Exception e)
			{
				Report(e);
			}
			building--;
			buildNew = saved;
			return root;
		}

		internal static GameObject Template(string path)
		{
			Action<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build))
			{
				return null;
			}
			GameObject t;
			if (templates.TryGetValue(path, out t) && Object.Alive(t))
			{
				return t;
			}
			t = BuildTemplate(path.Substring(path.LastIndexOf('/') + 1), build);
			templates[path] = t;
			return t;
		}

		internal static GameObject BlankPrefab(string path, string name)
		{
			return BuildTemplate(name, root =>
			{
				root.AddComponent<MeshRenderer>();
				root.AddComponent<Animation>();
				root.AddComponent<AudioSource>();
				root.AddComponent<BoxCollider>();
			});
		}

		/// <summary>
		/// Makes an empty asset for the asked type (a 64-pixel square texture, a material on the
		/// Diffuse shader, or an empty clip, text asset, shader or animation clip) named after the
		/// given name. Any other type gives null.
		/// </summary>
		internal static Object BlankAsset(Type type, string name)
		{
			Object o = null;
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				o = new Texture2D(BlankTextureSize, BlankTextureSize);
			}
			else if (type == typeof(Material))
			{
				o = new Material(Shader.Find("Diffuse"));
			}
			else if (type == typeof(AudioClip))
			{
				o = new AudioClip(name);
			}
			else if (type == typeof(TextAsset))
			{
				o = new TextAsset(name, "");
			}
			else if (type == typeof(Shader))
			{
				o = new Shader(name);
			}
			else if (type == typeof(AnimationClip))
			{
				o = new AnimationClip(name);
			}
			if (o != null)
			{
				o.objName = name;
			}
			return o;
		}

		// ---- blank fill: what the scene file would have held ----

		private static void BlankFill(List<Component> created, GameObject templateRoot)
		{
			// Unity has no such step: after a scene or prefab build, Unity leaves a reference
			// field null unless the scene file set it. Here each public, non-readonly reference
			// field that the build left null is filled by name. For a scene the fill draws on all
			// live non-template objects; for a prefab it draws only on the template's own tree.
			List<GameObject> scope = new List<GameObject>();
			if ((object)templateRoot != null)
			{
				CollectTree(templateRoot, scope);
			}
			else
			{
				scope.AddRange(objects.Where(g => !g.destroyed && !g.Root.template));
			}
			Dictionary<string, GameObject> named = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
			foreach (GameObject g in scope)
			{
				if (!named.ContainsKey(g.name))
				{
					named[g.name] = g;
				}
			}
			fillDepth.Clear();
			for (int i = 0; i < created.Count; i++)
			{
				MonoBehaviour mb = created[i] as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				int depth;
				fillDepth.TryGetValue(mb, out depth);
				if (depth >= FillDepthLimit)
				{
					continue;
				}
				FillComponent(mb, depth, scope, named);
			}
			fillDepth.Clear();
		}

		private static void CollectTree(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.tr.children)
			{
				CollectTree(c.go, list);
			}
		}

		private static bool IsObjectType(Type t)
		{
			return typeof(Object).IsAssignableFrom(t);
		}

		private static void FillComponent(MonoBehaviour owner, int depth, List<GameObject> scope, Dictionary<string, GameObject> named)
		{
			foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
				{
					continue;
				}
				try
				{
					FillField(owner, f, depth, scope, named);
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
		}

		private static void FillField(MonoBehaviour owner, FieldInfo f, int depth, List<GameObject> scope, Dictionary<string, GameObject> named)
		{
			{
				Type ft = f.FieldType;
				object value = f.GetValue(owner);
				if (IsObjectType(ft))
				{
					if (value == null)
					{
						Object v = Resolve(ft, f.Name, owner, depth, scope, named);
						if ((object)v != null)
						{
							f.SetValue(owner, v);
						}
					}
				}
				else if (ft.IsArray && ft.GetArrayRank() == 1 && IsObjectType(ft.GetElementType()))
				{
					Array arr = (Array)value;
					if (arr == null)
					{
						f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
						return;
					}
					for (int i = 0; i < arr.Length; i++)
					{
						if (arr.GetValue(i) == null)
						{
							arr.SetValue(Resolve(ft.GetElementType(), f.Name + i, owner, depth, scope, named), i);
						}
					}
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0]))
				{
					IList list = (IList)value;
					if (list == null)
					{
						f.SetValue(owner, Activator.CreateInstance(ft));
						return;
					}
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] == null)
						{
							list[i] = Resolve(ft.GetGenericArguments()[0], f.Name + i, owner, depth, scope, named);
						}
					}
				}
			}
		}

		/// <summary>
		/// Lookup runs in this order: a blank asset first, then an object with the same name
		/// (case-insensitive), then, for a script with a static Instance(), an existing one in
		/// scope. Only after these does it create a new child object. A component added this way
		/// gets depth + 1, so fills stop three levels deep: a script added at depth 3 is skipped by
		/// BlankFill.
		/// </summary>
		private static Object Resolve(Type ft, string name, MonoBehaviour owner, int depth, List<GameObject> scope, Dictionary<string, GameObject> named)
		{
			Object asset = BlankAsset(ft, name);
			if ((object)asset != null)
			{
				return asset;
			}
			bool isGo = ft == typeof(GameObject);
			if (!isGo && !typeof(Component).IsAssignableFrom(ft))
			{
				return null;
			}
			GameObject found;
			if (named.TryGetValue(name, out found) && !found.destroyed)
			{
				return isGo ? (Object)found : ComponentOn(found, ft, depth);
			}
			// a scene's one manager (a script with a static Instance()) is the one the scene holds; widgets get their own blanks
			if (typeof(MonoBehaviour).IsAssignableFrom(ft) && ft.GetMethod("Instance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) != null)
			{
				foreach (GameObject g in scope)
				{
					Component c = g.destroyed ? null : g.GetComponent(ft);
					if (c != null)
					{
						return c;
					}
				}
			}
			// The new object is a child of the field's owner and is registered under the field
			// name. A later field with the same name, for example on another script, therefore
			// reuses it rather than making a second one.
			GameObject p = new GameObject(name);
			p.tr.SetParentRaw(owner.go.tr);
			scope.Add(p);
			named[name] = p;
			if (isGo)
			{
				p.AddComponent<MeshRenderer>();
				p.AddComponent<Animation>();
				p.AddComponent<AudioSource>();
				return p;
			}
			return ComponentOn(p, ft, depth);
		}

		private static Component ComponentOn(GameObject g, Type ft, int depth)
		{
			Component c = g.GetComponent(ft);
			if (c == null)
			{
				c = g.AddComponent(ft);
				fillDepth[c] = depth + 1;
			}
			return c;
		}

		// ---- Instantiate ----

		internal static GameObject CloneHierarchy(GameObject original, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> copies = new List<Component>();
			GameObject root = CopyObject(original, null, map, copies);
			root.objName = original.objName + "(Clone)";
			foreach (Component c in copies)
			{
				RemapFields(c, map);
			}
			foreach (Component c in copies)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					behaviours.Add(mb);
				}
				if (building > 0 && buildNew != null)
				{
					buildNew.Add(c);
				}
			}
			if (building == 0)
			{
				foreach (Component c in copies)
				{
					if (c is MonoBehaviour)
					{
						Sync((MonoBehaviour)c);
					}
				}
			}
			return root;
		}

		private static GameObject CopyObject(GameObject src, GameObject parent, Dictionary<object, object> map, List<Component> copies)
		{
			GameObject g = new GameObject(src.objName);
			g.layerValue = src.layerValue;
			g.activeSelfFlag = src.activeSelfFlag;
			g.tr.localPos = src.tr.localPos;
			g.tr.localEuler = src.tr.localEuler;
			g.tr.scale = src.tr.scale;
			map[src] = g;
			map[src.tr] = g.tr;
			if ((object)parent != null)
			{
				g.tr.SetParentRaw(parent.tr);
			}
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = c.CloneFor(g);
				g.components.Add(copy);
				map[c] = copy;
				copies.Add(copy);
			}
			foreach (Transform child in src.tr.children.ToArray())
			{
				if (!child.destroyed)
				{
					CopyObject(child.go, g, map, copies);
				}
			}
			return g;
		}

		private static readonly Assembly engine = typeof(Host).Assembly;

		private static void RemapFields(Component c, Dictionary<object, object> map)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v == null || f.FieldType.IsValueType)
					{
						continue;
					}
					object copy = CopyValue(v, map);
					if (!ReferenceEquals(copy, v))
					{
						f.SetValue(c, copy);
					}
				}
			}
		}

		// Object references inside the copied hierarchy go to the copies; arrays and collections get their own copy.
		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			object mapped;
			if (v is Object)
			{
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			Array arr = v as Array;
			if (arr != null)
			{
				Array a = (Array)arr.Clone();
				if (a.Rank == 1 && IsObjectType(a.GetType().GetElementType()))
				{
					for (int i = 0; i < a.Length; i++)
					{
						object e = a.GetValue(i);
						if (e != null && map.TryGetValue(e, out mapped))
						{
							a.SetValue(mapped, i);
						}
					}
				}
				return a;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.Namespace == "System.Collections.Generic")
			{
				if (vt.GetGenericTypeDefinition() == typeof(List<>))
				{
					IList src = (IList)v;
					IList list = (IList)Activator.CreateInstance(vt);
					foreach (object e in src)
					{
						list.Add(e != null && map.TryGetValue(e, out mapped) ? mapped : e);
					}
					return list;
				}
				try
				{
					return Activator.CreateInstance(vt, v);
				}
				catch (Exception)
				{
					return v;
				}
			}
			// a script's own object that Unity does not serialize is made anew by the copy's field initializer, not shared
			if (vt.IsClass && vt.Assembly != engine && vt.Assembly != typeof(object).Assembly && !vt.IsSerializable && vt.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(vt))
			{
				return Activator.CreateInstance(vt);
			}
			return v;
		}
	}
}
