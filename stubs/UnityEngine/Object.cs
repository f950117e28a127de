// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
// Destroyed objects compare equal to null, as in Unity; Instantiate copies a whole hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Only the short type name is written, as in "Cube (GameObject)", unlike Unity, which
		/// writes the full name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj, float t = 0f) { EngineLoop.Destroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { EngineLoop.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = EngineLoop.Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.eulerAngles = rotation.eulerAngles;
			}
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Component c in EngineLoop.LiveComponents())
				if (c is T && c.gameObject.activeInHierarchy)
					return (T)(object)c;
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		internal bool isPrefab;
		bool active = true;

		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.Register(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active)
						return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			List<GameObject> before = new List<GameObject>();
			CollectActive(transform, before);
			active = value;
			if (value)
				EngineLoop.Activate(this);
			else
				foreach (GameObject go in before)
					EngineLoop.Deactivate(go);
		}

		static void CollectActive(Transform t, List<GameObject> into)
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			into.Add(t.gameObject);
			foreach (Transform child in t.children)
				CollectActive(child, into);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is MonoBehaviour)
				InitSerializedFields(c);
			components.Add(c);
			EngineLoop.Register(c);
			return c;
		}

		// As Unity's serialisation leaves them: a script's public lists, arrays, strings and serializable
		// classes are never null.
		static void InitSerializedFields(object script)
		{
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Fields marked NonSerialized are filled here too, unlike Unity, which leaves
					// them as the script's own initialisers set them.
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsInitOnly || f.GetValue(script) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(script, "");
					else if (ft.IsArray)
						f.SetValue(script, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(script, Activator.CreateInstance(ft));
					else if (ft.IsSerializable && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(script, Activator.CreateInstance(ft));
				}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			foreach (Component c in t.gameObject.components)
				if (c is T && !c.destroyed)
					found.Add((T)(object)c);
			foreach (Transform child in t.children)
				Collect(child, includeInactive, found);
		}

		// Calls the method on every script of this object; an inactive object gets no message.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					EngineLoop.Call((MonoBehaviour)c, methodName, value == null ? null : new object[] { value });
		}

		/// <summary>
		/// The name must match exactly; unlike Unity, a name containing '/' is not read as a path
		/// down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.LiveObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled)
					return;
				isEnabled = value;
				if (awoken && !destroyed && gameObject.activeInHierarchy && this is MonoBehaviour)
					EngineLoop.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable", null);
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class Coroutine
	{
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeAt;
		internal int resumeFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { Convert.ChangeType(value, m.GetParameters()[0].ParameterType) };
			return EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines)
				if (c.methodName == methodName)
					c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines)
				c.done = true;
			coroutines.Clear();
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Vector3 localEuler;

		static float Normalize(float angle)
		{
			angle %= 360f;
			return angle < 0f ? angle + 360f : angle;
		}

		static Vector3 Normalize(Vector3 euler)
		{
			return new Vector3(Normalize(euler.x), Normalize(euler.y), Normalize(euler.z));
		}

		// Read back in 0..360, as Unity does.
		public Vector3 localEulerAngles
		{
			get { return Normalize(localEuler); }
			set { localEuler = value; }
		}

		public Vector3 eulerAngles
		{
			// World angles are the parent's plus the local ones, axis by axis; this matches
			// Unity's quaternion product only when every rotation turns about the same axis.
			get { return Normalize(parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler); }
			set { localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles); }
			set { eulerAngles = value.eulerAngles; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		// Keeps the world position, rotation and scale, as Unity's parent setter does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				Vector3 worldEuler = eulerAngles;
				Vector3 worldScale = lossyScale;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = worldPosition;
				eulerAngles = worldEuler;
				localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		/// <summary>
		/// Only direct children are matched by exact name; unlike Unity, a name containing '/' is
		/// not followed as a path to deeper children.
		/// </summary>
		public Transform Find(string childName)
		{
			foreach (Transform child in children)
				if (child.name == childName)
					return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 TransformPoint(Vector3 local)
		{
			Vector3 scaled = Vector3.Scale(lossyScale, local);
			// Only the z angle rotates the point; the x and y angles are ignored, unlike in Unity,
			// which applies the full rotation. Example: with z at 90, unit scale and position
			// zero, local (1, 0, 0) maps to about (0, 1, 0).
			float radians = eulerAngles.z * Mathf.PI / 180f;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			return position + new Vector3(scaled.x * cos - scaled.y * sin, scaled.x * sin + scaled.y * cos, scaled.z);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 d = world - position;
			float radians = -eulerAngles.z * Mathf.PI / 180f;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			Vector3 unrotated = new Vector3(d.x * cos - d.y * sin, d.x * sin + d.y * cos, d.z);
			return Divide(unrotated, lossyScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		internal void DetachFromParent()
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		internal void AttachCopy(Transform newParent)
		{
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal Vector3 rawLocalEuler { get { return localEuler; } set { localEuler = value; } }
	}
}
