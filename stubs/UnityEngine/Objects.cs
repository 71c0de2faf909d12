// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal string objName = "";

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		internal static bool Alive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aa = Alive(a);
			bool bb = Alive(b);
			if (!aa || !bb)
			{
				return aa == bb;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		// Assets are copied member by member; GameObjects and components copy their hierarchy.
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.destroyed = false;
			return o;
		}

		public static Object Instantiate(Object original)
		{
			if (!Alive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (comp != null)
			{
				go = comp.gameObject;
			}
			if (go != null)
			{
				Dictionary<object, object> map;
				GameObject copy = Host.CloneHierarchy(go, out map);
				return comp != null ? (Object)map[comp] : copy;
			}
			Object asset = original.CloneAsset();
			asset.objName = original.objName + "(Clone)";
			return asset;
		}

		public static void Destroy(Object obj)
		{
			if (Alive(obj))
			{
				Host.QueueDestroy(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (Alive(go))
			{
				go.Root.kept = true;
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfFlag = true;
		internal bool kept;
		internal bool template;
		internal int layerValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			objName = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Host.Register(this);
		}

		internal GameObject Root
		{
			get
			{
				Transform t = tr;
				while ((object)t.parentT != null)
				{
					t = t.parentT;
				}
				return t.go;
			}
		}

		// Active through the parent chain (templates count by their own flags).
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = tr; (object)t != null; t = t.parentT)
				{
					if (!t.go.activeSelfFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Live in the world: active, not destroyed, not part of a prefab template.
		internal bool InWorld
		{
			get { return !destroyed && ActiveChain && !Root.template; }
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return tr; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool active { get { return ActiveChain && !Root.template; } }

		public int layer
		{
			get { return layerValue; }
			set { layerValue = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SetActive(bool value)
		{
			activeSelfFlag = value;
			Host.SyncTree(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(state);
			Host.SyncTree(this);
		}

		private void SetFlagRecursively(bool state)
		{
			activeSelfFlag = state;
			foreach (Transform c in tr.children)
			{
				c.go.SetFlagRecursively(state);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return tr;
			}
			if (componentType.IsAbstract)
			{
				componentType = Host.ConcreteFor(componentType);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			c.objName = objName;
			components.Add(c);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)FindInChildren(typeof(T));
		}

		internal Component FindInChildren(Type type)
		{
			if (!ActiveChain)
			{
				return null;
			}
			Component c = GetComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in tr.children)
			{
				c = child.go.FindInChildren(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			if (ActiveChain)
			{
				CollectInChildren(typeof(T), false, list);
			}
			return list.ToArray();
		}

		internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeSelfFlag)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					list.Add((T)(object)c);
				}
			}
			foreach (Transform child in tr.children)
			{
				child.go.CollectInChildren(type, includeInactive, list);
			}
		}

		public static GameObject Find(string name)
		{
			return Host.FindObject(name);
		}

		public void SendMessage(string methodName)
		{
			Host.SendMessage(this, methodName, null, false, true);
		}

		public void SendMessage(string methodName, object value)
		{
			Host.SendMessage(this, methodName, value, true, true);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Host.SendMessage(this, methodName, value, true, options != SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public override string name
		{
			get { return (object)go != null ? go.name : objName; }
			set
			{
				if ((object)go != null)
				{
					go.name = value;
				}
				objName = value;
			}
		}

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.tr; } }

		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }

		public Animation animation { get { return go.GetComponent<Animation>(); } }

		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return go.GetComponentsInChildren<T>();
		}

		// A copy for the copied GameObject; subclasses reset their per-instance state.
		internal virtual Component CloneFor(GameObject target)
		{
			Component c = (Component)MemberwiseClone();
			c.go = target;
			c.destroyed = false;
			return c;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localEuler;
		internal Vector3 scale = Vector3.one;

		internal override Component CloneFor(GameObject target)
		{
			Transform t = (Transform)base.CloneFor(target);
			t.parentT = null;
			t.children = new List<Transform>();
			return t;
		}

		public Transform parent
		{
			get { return parentT; }
			set
			{
				// Keeps the world position and angles across the reparent, but angles combine by
				// adding Euler values, unlike Unity, which composes rotations.
				Vector3 world = position;
				Vector3 worldEuler = eulerAngles;
				SetParentRaw(value);
				position = world;
				eulerAngles = worldEuler;
				Host.SyncTree(go);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if ((object)parentT != null)
			{
				parentT.children.Remove(this);
			}
			parentT = p;
			if ((object)p != null)
			{
				p.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 position
		{
			// Parent position plus local position, ignoring the parent's rotation and scale, which
			// Unity applies.
			get { return (object)parentT == null ? localPos : parentT.position + localPos; }
			set { localPos = (object)parentT == null ? value : value - parentT.position; }
		}

		public Vector3 localEulerAngles
		{
			get { return localEuler; }
			set { localEuler = value; }
		}

		public Vector3 eulerAngles
		{
			get { return (object)parentT == null ? localEuler : parentT.eulerAngles + localEuler; }
			set { localEuler = (object)parentT == null ? value : value - parentT.eulerAngles; }
		}

		public Quaternion localRotation
		{
			// The assigned value is ignored and the local angles reset to zero, unlike Unity,
			// which sets the given rotation; there is no getter.
			set { localEuler = Vector3.zero; }
		}

		public Vector3 localScale
		{
			// Stored only: position and the direction vectors here do not apply it, and there is
			// no getter as Unity has.
			set { scale = value; }
		}

		private float YawRad
		{
			get { return eulerAngles.y * Mathf.Deg2Rad; }
		}

		public Vector3 forward
		{
			// Built from the yaw alone, so pitch and roll are ignored, unlike Unity, which uses
			// the full rotation.
			get { return new Vector3((float)Math.Sin(YawRad), 0f, (float)Math.Cos(YawRad)); }
		}

		public Vector3 right
		{
			get { return new Vector3((float)Math.Cos(YawRad), 0f, -(float)Math.Sin(YawRad)); }
		}

		public Vector3 up
		{
			get { return new Vector3(0f, 1f, 0f); }
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (!c.destroyed && c.go.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (Math.Abs(d.x) < 1e-6f && Math.Abs(d.z) < 1e-6f)
			{
				return;
			}
			Vector3 e = eulerAngles;
			e.y = (float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg;
			eulerAngles = e;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localEuler = localEuler + new Vector3(xAngle, yAngle, zAngle);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			// The space argument is ignored and the angles always add to the local Euler angles,
			// unlike Unity, which rotates in the given space.
			Rotate(xAngle, yAngle, zAngle);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(x, y, z, Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			if (relativeTo == Space.World)
			{
				position = position + new Vector3(x, y, z);
				return;
			}
			// Self space uses the yaw-only forward and right vectors and moves y along world up,
			// so a pitched or rolled object moves differently from Unity.
			Vector3 f = forward;
			Vector3 r = right;
			position = position + r * x + new Vector3(0f, y, 0f) + f * z;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					Host.Sync(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool onEnabled;
		internal List<Host.Routine> routines = new List<Host.Routine>();
		internal List<Host.Invocation> invokes = new List<Host.Invocation>();

		internal override Component CloneFor(GameObject target)
		{
			MonoBehaviour m = (MonoBehaviour)base.CloneFor(target);
			m.awoken = false;
			m.started = false;
			m.onEnabled = false;
			m.routines = new List<Host.Routine>();
			m.invokes = new List<Host.Invocation>();
			return m;
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Host.StartRoutine(this, routine);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new Host.Invocation(methodName, Time.time + time, repeatRate));
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
