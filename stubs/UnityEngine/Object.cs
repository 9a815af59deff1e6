// Stand-in for the Unity engine's objects, GameObjects and components (no engine here): only the members that src calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int s_nextId;
		internal bool m_destroyed;
		int m_id = ++s_nextId;
		public string name { get; set; }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_id; }
		public override string ToString() { return (this is Component ? ((Component)this).name : name) + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull(a), bn = isNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }

		/// <summary>Copies the object; a GameObject is copied with its children and its components' serialized fields,
		/// references inside the copied hierarchy pointing at the copies, as the engine does.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				// The copy keeps the original's name here, whereas Unity gives an instantiated
				// object a name ending in (Clone).
				Object copy = (Object)original.MemberwiseClone();
				copy.m_id = ++s_nextId;
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject clone = go.cloneTree(null, map);
			clone.name = go.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is Component) remapFields((Component)pair.Value, map);
			clone.awakeTree();
			return original is Component ? (Object)map[original] : clone;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Awake and OnEnable have already run inside Instantiate before the position and
			// rotation are set. Unity places the copy first, so its Awake sees the given position,
			// not the original's.
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>The engine's own fields keep their (shallow) copies, references into the hierarchy taken to the copies;
		/// the serialized fields of scripts get copies of their values.</summary>
		static void remapFields(Component comp, Dictionary<object, object> map)
		{
			for (Type t = comp.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(comp), n;
					if (t.Assembly != typeof(Object).Assembly) { if (serialized(f)) f.SetValue(comp, copyValue(v, map)); }
					else if (v != null && map.TryGetValue(v, out n)) f.SetValue(comp, n);
				}
		}
		/// <summary>Unity's rule: a field is serialized if it is public or [SerializeField], not readonly nor [NonSerialized],
		/// and of a primitive, enum, string, engine struct, Object, or non-abstract [Serializable] class or struct of the
		/// game's, or an array or List of one of these.</summary>
		internal static bool serialized(FieldInfo f)
		{
			if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsNotSerialized) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Assembly == typeof(Object).Assembly
				|| t.IsSerializable && !t.IsAbstract && !t.IsArray && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !t.FullName.StartsWith("System.");
		}
		/// <summary>A serialized value as the copy has it: a reference into the copied hierarchy is the copy's; an array, a
		/// List or a [Serializable] class or struct of the game's is a new one (its own defaults) given copies of the
		/// original's serialized contents.</summary>
		static object copyValue(object v, Dictionary<object, object> map)
		{
			object n;
			Type t = v == null ? null : v.GetType();
			if (t == null || v is string || t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			if (v is Object) return map.TryGetValue(v, out n) ? n : v;
			if (v is IList)
			{
				IList src = (IList)v;
				IList dst = v is Array ? (IList)((Array)v).Clone() : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < src.Count; i++)
					if (v is Array) dst[i] = copyValue(src[i], map); else dst.Add(copyValue(src[i], map));
				return dst;
			}
			object copy = t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
			for (Type b = t; b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (serialized(f)) f.SetValue(copy, copyValue(f.GetValue(v), map));
			return copy;
		}

		public static void Destroy(Object obj) { if (!isNull(obj)) PlayerLoop.s_toDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj)
		{
			if (isNull(obj)) return;
			if (obj is GameObject) ((GameObject)obj).destroyTree();
			else if (obj is Component) ((Component)obj).destroyComponent();
			else obj.m_destroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This marks the root of any object passed in. Unity applies DontDestroyOnLoad only to
			// root GameObjects and warns for one that has a parent.
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_all = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_dontDestroy, m_prefab;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag that
		/// is not defined.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.attach(this);
			s_all.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && !m_prefab && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			activeMayChange(was);
		}
		/// <summary>Tells the components of this object and its children when a change made it (in)active in the hierarchy.</summary>
		internal void activeMayChange(bool was)
		{
			bool now = activeInHierarchy;
			if (was != now)
				foreach (Component c in GetComponentsInChildren<Component>(true)) c.activeChanged(now);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_transform;
			var c = (Component)Activator.CreateInstance(type);
			c.attach(this);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (activeInHierarchy) c.activeChanged(true);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = PlayerLoop.findType(type); return t == null ? null : GetComponent(t); }
		public T[] GetComponents<T>() { return m_transform.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_transform.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_transform.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour && PlayerLoop.invoke(c, methodName, value)) found = true;
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in s_all)
			{
				if (go.name != path[path.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--) t = t.parent;
				if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		internal GameObject cloneTree(Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(name);
			map[this] = go;
			go.tag = tag; go.layer = layer; go.m_activeSelf = m_activeSelf;
			Transform t = go.transform;
			map[m_transform] = t;
			t.localPosition = m_transform.localPosition;
			t.localRotation = m_transform.localRotation;
			t.localScale = m_transform.localScale;
			if (parent != null) t.setParent(parent);
			foreach (Component c in m_components)
			{
				if (c is Transform) continue;
				Component copy = c.cloneComponent();
				copy.attach(go);
				map[c] = copy;
			}
			foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.cloneTree(t, map);
			return go;
		}
		internal void awakeTree()
		{
			if (activeInHierarchy)
				foreach (Component c in GetComponentsInChildren<Component>(true)) if (c.gameObject.activeInHierarchy) c.activeChanged(true);
		}
		internal void destroyTree()
		{
			if (m_destroyed) return;
			foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.destroyTree();
			bool wasActive = activeInHierarchy;
			foreach (Component c in m_components.ToArray())
			{
				if (wasActive) c.activeChanged(false);
				c.destroyMessage();
			}
			if (m_transform.parent != null) m_transform.parent.m_children.Remove(m_transform);
			s_all.Remove(this);
			foreach (Component c in m_components) c.m_destroyed = true;
			m_destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.transform; } }
		public new string name { get { return m_gameObject?.name; } set { m_gameObject.name = value; } }

		internal virtual void attach(GameObject go)
		{
			m_gameObject = go;
			go.m_components.Add(this);
		}
		/// <summary>A new component (its own field initialisers, as AddComponent makes it) given the engine's own fields
		/// and the serialized ones of scripts; Instantiate then copies the values of the latter.</summary>
		internal virtual Component cloneComponent()
		{
			var c = (Component)Activator.CreateInstance(GetType());
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == typeof(Object).Assembly || serialized(f)) f.SetValue(c, f.GetValue(this));
			c.resetClone();
			return c;
		}
		internal virtual void resetClone() { }
		internal virtual void activeChanged(bool active) { }
		internal virtual void destroyMessage() { }
		internal void destroyComponent()
		{
			if (m_gameObject.activeInHierarchy) activeChanged(false);
			destroyMessage();
			m_gameObject.m_components.Remove(this);
			m_destroyed = true;
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return find<T>(true, false); }
		public T GetComponentInChildren<T>() { T[] all = find<T>(false, true); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return find<T>(includeInactive, true); }
		T[] find<T>(bool includeInactive, bool recurse)
		{
			var list = new List<T>();
			collect(m_gameObject, includeInactive, recurse, list);
			return list.ToArray();
		}
		static void collect<T>(GameObject go, bool includeInactive, bool recurse, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components) if (c is T) list.Add((T)(object)c);
			if (recurse)
				foreach (Transform child in go.transform.m_children) collect(child.gameObject, includeInactive, true, list);
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject != null && m_gameObject.activeInHierarchy) enabledChanged(value);
			}
		}
		internal virtual void enabledChanged(bool value) { }
		/// <summary>Once a frame for the components registered in Ticking.</summary>
		internal virtual void tick(float dt) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// This stub has only the one-type constructor. Unity's RequireComponent also takes two or
		/// three types, kept in m_Type1 and m_Type2.
		/// </summary>
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The menu name is dropped here, whereas Unity keeps it in componentMenu.
	/// </summary>
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public string menuItem;
		public ContextMenu(string name) { menuItem = name; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
