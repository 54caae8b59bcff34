// Stand-in for the engine's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, coroutines and the attributes. Not the real engine: it keeps the rules
// the game's scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Every GameObject registers with Engine when it is built, and destroying, instantiating,
	/// activating, finding objects and sending messages are handed to Engine. Each GameObject's
	/// component list, led by its Transform, answers the component lookups, and a destroyed object
	/// equals null through the overloaded operators.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type Type;
		public RequireComponent(Type requiredComponent) { Type = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		[NonSerialized] internal string _name = "";
		[NonSerialized] internal bool _destroyed;
		public string name {
			get { Component c = this as Component; return c != null && !ReferenceEquals(c._gameObject, null) ? c._gameObject._name : _name; }
			set { Component c = this as Component; if (c != null && !ReferenceEquals(c._gameObject, null)) c._gameObject._name = value; else _name = value; }
		}
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?._gameObject;
			if (!ReferenceEquals(go, null)) go.Root._keepOnLoad = true;
		}
		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation); }
		public static Object[] FindObjectsOfType(Type type) {
			var found = Engine.LiveObjects().Where(o => type.IsInstanceOfType(o)).ToList();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static bool operator ==(Object x, Object y) {
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		// By reference, so lists never mistake one destroyed object for another; a destroyed object still equals null.
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public class ScriptableObject : Object { }

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		[NonSerialized] internal bool _awoken, _started;
		public Transform transform { get { return _gameObject.transform; } }
		public GameObject gameObject { get { return _gameObject; } }
		public string tag { get { return _gameObject.tag; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, options); }
		// Called when the component's object becomes active or the component is first woken up.
		internal virtual void OnStandInEnable() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (_awoken && _gameObject.IsLiveActive) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _active = true, _asset, _keepOnLoad;
		Transform _transform;
		/// <summary>
		/// Any string is accepted here, where Unity throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public bool isStatic { get; }
		public int layer { get; set; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset) {
			_name = name;
			_asset = asset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.Register(this);
		}

		internal GameObject Root { get { Transform t = _transform; while (t._parent != null) t = t._parent; return t._gameObject; } }
		internal bool IsAsset { get { return Root._asset; } }
		internal bool IsLiveActive { get { return !_destroyed && _active && !IsAsset; } }

		public Transform transform { get { return _transform; } }
		public bool active {
			get { return _active; }
			set {
				if (_active == value) return;
				_active = value;
				if (IsAsset || _destroyed) return;
				if (value) Engine.Activate(this); else Engine.Deactivate(this);
			}
		}
		public void SetActiveRecursively(bool state) {
			active = state;
			foreach (Transform child in _transform._children.ToArray()) child._gameObject.SetActiveRecursively(state);
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

		internal Component GetComponent(Type t) { return _components.FirstOrDefault(c => !c._destroyed && t.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return _components.Where(c => !c._destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : Component {
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}
		void Collect<T>(List<T> list) where T : Component {
			if (!_active) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in _transform._children) child._gameObject.Collect(list);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		[ThreadStatic] static HashSet<Type> _adding;
		public Component AddComponent(Type type) {
			(_adding = _adding ?? new HashSet<Type>()).Add(type);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.Type) == null && !_adding.Contains(req.Type)) AddComponent(req.Type);
			_adding.Remove(type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			Engine.Awaken(c);
			return c;
		}
		public void SendMessage(string methodName) { SendMessage(methodName, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = Engine.Send(this, methodName, value == null ? new object[0] : new[] { value });
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public static GameObject FindGameObjectWithTag(string tag) {
			// An unknown tag gives null in this stub, unlike Unity, which throws for a tag that is
			// not defined.
			return Engine.LiveGameObjects().FirstOrDefault(g => g.tag == tag);
		}
		public static GameObject Find(string name) {
			// Compares the whole name only, where Unity's GameObject.Find also takes a path split
			// by '/'.
			return Engine.LiveGameObjects().FirstOrDefault(g => g.name == name);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value.Normalized : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale {
			get { Vector3 s = _localScale; if (_parent != null) s.Scale(_parent.lossyScale); return s; }
		}
		public Transform parent {
			get { return _parent; }
			set {
				if (_parent == value) return;
				Vector3 pos = position; Quaternion rot = rotation;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null) value._children.Add(this);
				position = pos; rotation = rot;
			}
		}
		public Matrix4x4 localToWorldMatrix {
			get { return Matrix4x4.TRS(position, rotation, lossyScale); }
		}
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 s = p; s.Scale(_localScale);
			Vector3 local = _localRotation * s + _localPosition;
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		/// <summary>
		/// Only direct children are matched by exact name here, where Unity's Transform.Find also
		/// follows a path split by '/'.
		/// </summary>
		public Transform Find(string name) { return _children.FirstOrDefault(c => c.name == name); }
		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator Routine;
		internal MonoBehaviour Owner;
		internal object Waiting;
		internal int ResumeFrame;
		internal bool Done;
	}
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}
	// Something a coroutine can wait on until it reports done (WWW, AsyncOperation).
	internal interface IAwaitable { bool Done { get; } }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
	}
}
