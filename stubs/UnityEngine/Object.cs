// Stand-in for the Unity engine's objects, components and scripts: only what the game's scripts
// and the host call, behaving as Unity does. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		public static Object FindObjectOfType(Type type) => Engine.Components().FirstOrDefault(type.IsInstanceOfType);
		public static T FindObjectOfType<T>() where T : Object => FindObjectOfType(typeof(T)) as T;
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Components().OfType<T>().ToArray();
		/// <summary>
		/// Copies only a GameObject: a component passed here gives null to Engine.Copy and fails,
		/// where Unity copies its GameObject and returns the copy's component.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Copy(original as GameObject, position, rotation) as T;
		/// <summary>
		/// Destroys at once and takes only GameObjects, where Unity destroys after the frame's
		/// Update and also accepts components.
		/// </summary>
		public static void Destroy(Object obj) => Engine.Destroy((GameObject)obj);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => inScene && !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			AddComponent<Transform>();
			// Objects made before the first scene load stay out of the scene, so Find never sees
			// them; in Unity every new GameObject joins the active scene.
			if (inScene = Engine.open)
				Engine.objects.Add(this);
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy && !Engine.building)
				Engine.Toggle(this, value);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour script && activeInHierarchy && !Engine.building)
				Engine.Wake(script);
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component
		{
			T found = GetComponent<T>();
			foreach (Transform child in transform.children)
				if (found == null && child.gameObject.activeSelf)
					found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
				received |= Engine.Call(script, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		/// <summary>Keeps the world position and rotation, as Unity does.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 oldPosition = position;
				Quaternion oldRotation = rotation;
				parentTransform?.children.Remove(this);
				Attach(value);
				position = oldPosition;
				rotation = oldRotation;
			}
		}

		internal void Attach(Transform newParent)
		{
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		public Vector3 position
		{
			// There is no scale here, so points move only by position and rotation, unlike Unity's
			// TransformPoint.
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so setting it calls neither OnEnable nor OnDisable, as Unity's
		/// property does.
		/// </summary>
		public bool enabled = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(string methodName) => Engine.Step(new Engine.Routine { owner = this, body = (IEnumerator)GetType().GetMethod(methodName, Engine.Any).Invoke(this, null) });
		public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : Attribute { }
}

namespace UnityEngine.Advertisements
{
	/// <summary>Ads are not served here: the scripts only name the namespace.</summary>
	public static class Advertisement { }
}
