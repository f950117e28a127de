// What the Unity editor did for the game's scenes: objects, components and field values, in code.
using UnityEngine;

static class Build
{
	// NGUI's UI Root: 2 / screen height, so that local positions are pixels and world positions fit the camera.
	public const float RootScale = 2f / 1280f;

	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		// The parent is set before position and scale because Unity keeps the world transform when
		// reparenting, so local values written first would be changed.
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		// Reset after reparenting: under the scaled UI Root, keeping the world scale would
		// otherwise leave a local scale such as 640.
		go.transform.localScale = Vector3.one;
		// Deactivated last, once placed. Components added later to an inactive object wait for
		// activation before their Awake runs.
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static UISprite Sprite(GameObject go, string spriteName)
	{
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static UILabel Label(GameObject go, string text = "")
	{
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Tweens start disabled unless asked, so nothing animates until code plays them.
	/// </summary>
	public static T Tween<T>(GameObject go, float duration, bool enabled = false) where T : UITweener, new()
	{
		T tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.enabled = enabled;
		return tween;
	}

	public static TweenPosition Move(GameObject go, Vector3 from, Vector3 to, float duration, bool enabled = false)
	{
		TweenPosition tween = Tween<TweenPosition>(go, duration, enabled);
		tween.from = from;
		tween.to = to;
		return tween;
	}

	public static TweenScale Grow(GameObject go, float duration = 0.3f, bool enabled = false)
	{
		TweenScale tween = Tween<TweenScale>(go, duration, enabled);
		tween.from = Vector3.zero;
		tween.to = Vector3.one;
		return tween;
	}

	public static TweenAlpha Fade(GameObject go, float from, float to, float duration = 0.3f, bool enabled = false)
	{
		TweenAlpha tween = Tween<TweenAlpha>(go, duration, enabled);
		tween.from = from;
		tween.to = to;
		return tween;
	}

	public static void OnFinished(UITweener tween, MonoBehaviour target, string method)
	{
		tween.onFinished.Add(new EventDelegate(target, method));
	}

	// A panel that fades in when shown.
	public static GameObject Panel(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UIPanel>().alpha = 0f;
		Fade(go, 0f, 1f, 0.3f);
		return go;
	}

	// A button named after its Click type, with its sprite, its appear tween and the press scale.
	public static GameObject Button(Click.EnumButtonType type, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = Obj(type.ToString(), parent, x, y);
		Sprite(go, "BTN_" + type);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Click>().type = type;
		Grow(go, 0.3f);
		ButtonScale scale = go.AddComponent<ButtonScale>();
		scale.initScale = Vector3.one;
		scale.targetScale = new Vector3(1.1f, 1.1f, 1.1f);
		return go;
	}

	public static Camera Camera(GameObject go, bool main)
	{
		Camera camera = go.AddComponent<Camera>();
		// Camera.main finds only a camera tagged MainCamera.
		if (main)
			go.tag = "MainCamera";
		return camera;
	}

	public static ParticleSystem Particles(string name, Transform parent, bool active = true)
	{
		GameObject go = Obj(name, parent, 0, 0, active);
		go.AddComponent<Renderer>();
		return go.AddComponent<ParticleSystem>();
	}

	// The rate dialog asset on a manager: its dialog object and the game's store page.
	public static void RateDialog(GameObject manager, GameObject dialog)
	{
		DialogBoxDemoControlScript rate = manager.AddComponent<DialogBoxDemoControlScript>();
		rate.dialog = dialog;
		rate.storeURL = "http://play.google.com/store/apps/details?id=com.renrivan.game.Plumber2";
	}

	public static RefAudioClip Sound(string name) { return new RefAudioClip(name); }
}
