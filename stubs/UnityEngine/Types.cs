// Stand-in for the Unity engine's maths, physics, audio, animation and UI types: only the members
// the game's scripts and the host call, behaving as Unity does. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		/// <summary>
		/// A zero vector gives NaN components here, where Unity returns the zero vector.
		/// </summary>
		public Vector3 normalized => this * (1 / magnitude);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
		public static Vector3 operator -(Vector3 a) => a * -1;
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		/// <summary>
		/// Uses a fixed tolerance of 1e-6, where Unity's tolerance grows with the larger of the two
		/// values.
		/// </summary>
		public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f;
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.Error.WriteLine(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
		public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static void SetQualityLevel(int index) => level = index;
		public static int GetQualityLevel() => level;
	}

	public static class AudioListener
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Plays silently: isPlaying until the clip's length has passed.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool ignoreListenerPause;
		float end = -1;
		public bool isPlaying => Time.time < end;
		/// <summary>
		/// The end is measured in scaled Time.time, so at time scale 0 a clip never ends; Unity's
		/// audio plays regardless of the time scale.
		/// </summary>
		public void Play() => end = Time.time + (clip ? clip.length : 0);
	}

	public class Animation : Behaviour
	{
		/// <summary>Stand-in: the length of its clip.</summary>
		public float length = 1;
		float end = -1;
		public bool isPlaying => Time.time < end;
		public void Play() => end = Time.time + length;
		public void Stop() => end = -1;
	}

	public class Animator : Behaviour
	{
		/// <summary>Stand-in: the bool parameters as set.</summary>
		public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
	}

	public class Sprite : Object { }

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1, 1, 1);
	}

	public class WheelCollider : Collider
	{
		public float radius, suspensionDistance;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public GameObject gameObject;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Transform transform => collider.transform;
	}

	public struct LayerMask
	{
		/// <summary>Stand-in: the layer names by number, set by the host.</summary>
		public static readonly List<string> layers = new List<string> { "Default" };
		public static int NameToLayer(string layerName) => layers.IndexOf(layerName);
	}

	public static class Physics
	{
		/// <summary>The nearest hit on an active box collider; one that holds the origin is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				Vector3 start = box.transform.InverseTransformPoint(origin) - box.center;
				Vector3 way = Quaternion.Inverse(box.transform.rotation) * direction;
				float near = 0, far = maxDistance;
				bool inside = true;
				for (int axis = 0; axis < 3; axis++)
				{
					float half = box.size[axis] / 2, a = (-half - start[axis]) / way[axis], b = (half - start[axis]) / way[axis];
					inside &= Math.Abs(start[axis]) <= half;
					near = Math.Max(near, float.IsNaN(a) ? 0 : Math.Min(a, b));
					far = Math.Min(far, float.IsNaN(a) ? far : Math.Max(a, b));
				}
				if (!inside && near <= far && (!hitInfo.collider || near < Vector3.Distance(origin, hitInfo.point)))
					hitInfo = new RaycastHit { collider = box, point = origin + direction * near };
			}
			return hitInfo.collider;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Slider : Component
	{
		public float value;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}
}
