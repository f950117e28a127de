// Stand-in for the Unity components the scripts only hold or set: audio (which prints what it plays), particles,
// renderers, materials, rigidbodies, colliders, animators and animation curves. Nothing is drawn or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		// Every clip started, in order, as the speaker would have played it.
		public static readonly List<string> played = new List<string>();

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			string clipName = clip == null ? name : clip.name;
			played.Add(clipName);
			Debug.Log("[audio] play " + clipName + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			if (isPlaying)
				Debug.Log("[audio] stop " + (clip == null ? name : clip.name));
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			played.Add(oneShot.name);
			Debug.Log("[audio] play " + oneShot.name);
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source) { name = source.name; renderQueue = source.renderQueue; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		/// <summary>
		/// Left null here, whereas Unity's Renderer.material returns this renderer's own copy of
		/// the shared material on first access.
		/// </summary>
		public Material material;
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		/// <summary>
		/// Starts kinematic, unlike a Unity Rigidbody, which starts non-kinematic.
		/// </summary>
		public bool isKinematic = true;
		public Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity, ignoring mass and mode; Unity applies it in the
		/// physics step according to the mode.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
	}

	public class Collider : Component { }
	public class BoxCollider : Collider { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { bools[name] = value; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Evaluated by straight lines between its keys.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					float span = keys[i].time - keys[i - 1].time;
					float t = span <= 0f ? 1f : (time - keys[i - 1].time) / span;
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
				}
			return keys[keys.Length - 1].value;
		}
	}
}
