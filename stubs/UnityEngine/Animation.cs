// Stand-in for the Unity engine's animation, audio, physics and navigation (no engine here): clips by name and length
// that run over Time, sounds that play for their clip's length, colliders that rays hit, agents that walk straight.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time, speed = 1;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
	}

	/// <summary>Clips by name; the playing states advance with Time.deltaTime (in LateUpdate order of the loop) and stop
	/// at the end unless they loop.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		List<AnimationState> m_order = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;

		internal override void resetClone()
		{
			var states = m_order;
			m_states = new Dictionary<string, AnimationState>();
			m_order = new List<AnimationState>();
			foreach (AnimationState s in states) AddClip(s.clip, s.name);
		}
		internal override void attach(GameObject go) { base.attach(go); Ticking.s_all.Add(this); }

		public AnimationState this[string name] { get { AnimationState s; return m_states.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return m_order.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old;
			if (m_states.TryGetValue(newName, out old)) m_order.Remove(old);
			var s = new AnimationState { clip = clip, name = newName };
			m_states[newName] = s;
			m_order.Add(s);
		}
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public int GetClipCount() { return m_order.Count; }
		public bool isPlaying { get { return m_order.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in m_order) if (o != s) o.enabled = false;
			s.enabled = true; s.time = 0;
			return true;
		}
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in m_order) { s.enabled = false; s.time = 0; } }

		internal override void tick(float dt)
		{
			foreach (AnimationState s in m_order)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.time < s.length || s.wrapMode == WrapMode.ClampForever) continue;
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) { s.time %= Mathf.Max(s.length, 0.0001f); continue; }
				s.enabled = false;
				s.time = s.length;
			}
		}
	}

	/// <summary>Advances every live Animation and NavMeshAgent once a frame (hooked into PlayerLoop).</summary>
	internal static class Ticking
	{
		internal static List<Behaviour> s_all = new List<Behaviour>();
		internal static void tick()
		{
			s_all.RemoveAll(b => b.m_destroyed);
			foreach (Behaviour b in s_all)
				if (b.enabled && b.gameObject.activeInHierarchy) b.tick(Time.deltaTime);
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true;
		float m_endTime = -1;
		public bool isPlaying { get { return m_endTime >= 0 && (loop || Time.time < m_endTime); } }
		public void Play() { m_endTime = Time.time + (clip == null ? 0 : clip.length); }
		public void Stop() { m_endTime = -1; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Colliders are bounding spheres/boxes in world space for rays.</summary>
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal virtual Bounds worldBounds() { return new Bounds(transform.position, transform.lossyScale); }
		/// <summary>A capsule's box: its centre, radius and height (along y) in world space.</summary>
		internal Bounds capsule(Vector3 center, float radius, float height)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2 * s.x, height * s.y, radius * 2 * s.z));
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Bounds worldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2;
		internal override Bounds worldBounds() { return capsule(center, radius, height); }
	}
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2;
		public CollisionFlags collisionFlags { get; private set; }
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; return CollisionFlags.None; }
		internal override Bounds worldBounds() { return capsule(center, radius, height); }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider the ray hits within the distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit h;
				if (c.enabled && hitCollider(c, ray, distance, out h) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
		/// <summary>Slab test of the ray against the collider's world box.</summary>
		static bool hitCollider(Collider c, Ray ray, float distance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.worldBounds();
			float tmin = 0, tmax = distance;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			hit.collider = c; hit.distance = tmin; hit.point = ray.GetPoint(tmin);
			return true;
		}
	}

	/// <summary>Walks straight to its destination at its speed, turning to face it, from setting the destination until Stop.</summary>
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;
		bool m_moving;
		public float speed = 3.5f, angularSpeed = 120, acceleration = 8, height = 2, baseOffset;
		public Vector3 destination { get { return m_destination; } set { m_destination = value; m_moving = true; } }
		internal override void attach(GameObject go) { base.attach(go); Ticking.s_all.Add(this); }
		public void Stop() { m_moving = false; }
		internal override void tick(float dt)
		{
			if (!m_moving) return;
			Vector3 to = m_destination - transform.position;
			float step = speed * dt;
			if (to.magnitude <= step) { transform.position = m_destination; return; }
			transform.position += to.normalized * step;
			transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z) == Vector3.zero ? transform.forward : new Vector3(to.x, 0, to.z));
		}
	}
}
