// Stand-in for the Unity player's frame loop: scenes built in code and loaded by name, Awake/OnEnable/Start/Update
// and coroutines in Unity's order, destroys and scene loads at the end of the frame, DontDestroyOnLoad objects kept.
// A script's exception is logged with its stack and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Each frame advances time by exactly this step, fifty frames a second, whereas a Unity
		/// player's frame time varies.
		/// </summary>
		public const float FrameTime = 0.02f;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;
		static int suppressAwake;

		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static bool mouseDown, mouseHeld;
		static bool pendingMouse;

		public static int frameCount;
		public static bool QuitRequested;
		// What the script callbacks threw, in order: the loop logs them and goes on.
		public static readonly List<Exception> Exceptions = new List<Exception>();
		// URLs the device was asked to open.
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static IEnumerable<GameObject> Objects { get { return LiveObjects(); } }

		// Empties the engine, as a new start of the player: no object survives.
		public static void Reset()
		{
			foreach (GameObject go in objects)
				go.destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			objects.Clear();
			components.Clear();
			delayedDestroys.Clear();
			pendingDestroys.Clear();
			pendingScene = null;
			keysDown.Clear();
			pendingKeys.Clear();
			Exceptions.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
			Time.Reset();
			Application.loadedLevelName = "";
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.isPrefab)
					yield return go;
		}

		internal static IEnumerable<Component> LiveComponents()
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed && !c.gameObject.isPrefab)
					yield return c;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Register(Component c)
		{
			components.Add(c);
			if (suppressAwake == 0 && c is Behaviour && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab)
				Wake((Behaviour)c);
		}

		// Marks a hierarchy as a prefab asset: kept out of the scene, only copied by Instantiate.
		public static GameObject AsPrefab(GameObject go)
		{
			go.isPrefab = true;
			foreach (Transform child in go.transform.children)
				AsPrefab(child.gameObject);
			return go;
		}

		public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
		public static void PressMouse() { pendingMouse = true; }

		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in LiveComponents())
				if (c is MonoBehaviour && c.gameObject.activeInHierarchy)
					Call((MonoBehaviour)c, "OnApplicationPause", new object[] { paused });
		}

		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name))
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered.");
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad)
					DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			Application.loadedLevelName = name;
			int first = components.Count;
			suppressAwake++;
			try
			{
				scenes[name]();
			}
			finally
			{
				suppressAwake--;
			}
			for (int i = first; i < components.Count; i++)
			{
				Component c = components[i];
				if (c is Behaviour && !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab)
					Wake((Behaviour)c);
			}
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		public static void Frame()
		{
			frameCount++;
			Time.Advance(FrameTime);
			keysDown.Clear();
			keysDown.UnionWith(pendingKeys);
			pendingKeys.Clear();
			mouseDown = pendingMouse;
			mouseHeld = pendingMouse;
			pendingMouse = false;

			Component[] snapshot = components.ToArray();
			foreach (Component c in snapshot)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					object result = Call(b, "Start", null);
					if (result is IEnumerator)
						StartCoroutine(b, (IEnumerator)result, null);
				}
			}
			foreach (Component c in snapshot)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "Update", null);
			}
			foreach (Component c in snapshot)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.coroutines.Count > 0 && !b.destroyed && b.gameObject.activeInHierarchy)
					foreach (Coroutine co in b.coroutines.ToArray())
						if (!co.done && co.resumeFrame <= frameCount && IsDue(co))
							Step(co);
			}
			foreach (Component c in snapshot)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
					b.coroutines.RemoveAll(co => co.done);
			}

			for (int i = delayedDestroys.Count - 1; i >= 0; i--)
				if (delayedDestroys[i].Value <= Time.time + 1e-4f)
				{
					pendingDestroys.Add(delayedDestroys[i].Key);
					delayedDestroys.RemoveAt(i);
				}
			foreach (Object o in pendingDestroys.ToArray())
				DestroyNow(o);
			pendingDestroys.Clear();
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);

			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
			}
			// Prefs are saved at the end of every frame; Unity saves them only on quit or when the
			// game calls Save.
			PlayerPrefs.Save();
		}

		static bool IsDue(Coroutine co)
		{
			if (co.waitingFor is WaitForSeconds)
				return Time.time + 1e-4f >= co.resumeAt;
			// Any other yielded object, including one Unity resumes at the end of the same frame
			// such as WaitForEndOfFrame, resumes on the next frame, after that frame's Updates.
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { methodName = methodName };
			if (routine == null)
			{
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			owner.coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					co.stack.Clear();
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				co.waitingFor = current;
				co.resumeFrame = frameCount + 1;
				if (current is WaitForSeconds)
					co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				return;
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name)
					{
						found = m;
						break;
					}
			methods[key] = found;
			return found;
		}

		// Calls a message by name; a script that has no such method is skipped.
		internal static object Call(MonoBehaviour target, string name, object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null)
				return null;
			int count = m.GetParameters().Length;
			if (count != (args == null ? 0 : args.Length))
			{
				if (count != 0)
					return null;
				args = null;
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static void Wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour)
					Call((MonoBehaviour)b, "Awake", null);
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && b is MonoBehaviour)
				Call((MonoBehaviour)b, "OnEnable", null);
		}

		internal static void Activate(GameObject go)
		{
			if (suppressAwake > 0 || go.isPrefab || !go.activeInHierarchy)
				return;
			List<Behaviour> toWake = new List<Behaviour>();
			CollectBehaviours(go.transform, toWake);
			foreach (Behaviour b in toWake)
				if (!b.destroyed && b.gameObject.activeInHierarchy)
					Wake(b);
		}

		static void CollectBehaviours(Transform t, List<Behaviour> into)
		{
			if (!t.gameObject.activeSelf)
				return;
			foreach (Component c in t.gameObject.components)
				if (c is Behaviour)
					into.Add((Behaviour)c);
			foreach (Transform child in t.children)
				CollectBehaviours(child, into);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || !b.awoken)
					continue;
				b.StopAllCoroutines();
				if (b.enabled)
					Call(b, "OnDisable", null);
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (t > 0f)
				delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (obj is GameObject || obj is Component)
				pendingDestroys.Add(obj);
			else
				obj.destroyed = true;
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				go.transform.DetachFromParent();
				go.transform.destroyed = true;
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp is MonoBehaviour)
			{
				MonoBehaviour b = (MonoBehaviour)comp;
				if (b.awoken && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "OnDisable", null);
				if (b.awoken)
					Call(b, "OnDestroy", null);
				b.StopAllCoroutines();
			}
			if (comp is Transform)
				return;
			if (comp != null)
				comp.gameObject.components.Remove(comp);
			obj.destroyed = true;
		}

		// Copies a GameObject hierarchy (or a component's), its components and their fields; references into the
		// copied hierarchy are pointed at the copies. The copy wakes up like a newly loaded object.
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			suppressAwake++;
			try
			{
				copy = CopyHierarchy(source, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			finally
			{
				suppressAwake--;
			}
			Activate(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.rawLocalEuler = st.rawLocalEuler;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component componentCopy = copy.AddComponent(c.GetType());
				map[c] = componentCopy;
				if (c is Behaviour)
					((Behaviour)componentCopy).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.AttachCopy(ct);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field is copied, private ones included, whereas Unity's
					// Instantiate copies only serialized fields. Readonly fields and the coroutine
					// list keep the new component's own values.
					if (f.IsInitOnly || f.Name == "coroutines")
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
				return value;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value.GetType().IsSerializable)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
				CopyFields(value, copy, value.GetType(), map);
				return copy;
			}
			return value;
		}
	}
}
