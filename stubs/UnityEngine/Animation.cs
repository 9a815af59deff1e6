// Stand-in for the Unity engine's animation, audio, physics and navigation (no engine here): clips by name and length
// that run over Time, sounds that play for their clip's length, colliders that rays hit, agents that walk straight.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationEvent
	{
		public float time;
		public string functionName, stringParameter;
	}

	public class AnimationClip : Object
	{
		public float length = 1, frameRate = 30;
		public WrapMode wrapMode;
		internal List<AnimationEvent> m_events = new List<AnimationEvent>();
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events = new List<AnimationEvent>(value); } }
	}

	public class AnimationState
	{
		internal Animation m_owner;
		public AnimationClip clip;
		public string name;
		public float time, speed = 1, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public int layer;
		public float length { get { return clip.length; } }
	}

	/// <summary>Clips by name; the playing states advance with Time.deltaTime (in LateUpdate order of the loop), send
	/// their clip events to the GameObject and stop at the end unless they loop.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		List<AnimationState> m_order = new List<AnimationState>();
		List<string> m_queue = new List<string>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		internal override void resetClone()
		{
			var states = m_order;
			m_states = new Dictionary<string, AnimationState>();
			m_order = new List<AnimationState>();
			m_queue = new List<string>();
			foreach (AnimationState s in states) AddClip(s.clip, s.name);
		}
		internal override void attach(GameObject go) { base.attach(go); Animations.s_all.Add(this); }

		public AnimationState this[string name] { get { AnimationState s; return m_states.TryGetValue(name, out s) ? s : null; } }
		public IEnumerator GetEnumerator() { return m_order.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip clip, string newName)
		{
			if (m_states.ContainsKey(newName)) RemoveClip(newName);
			var s = new AnimationState { m_owner = this, clip = clip, name = newName, wrapMode = clip.wrapMode };
			m_states[newName] = s;
			m_order.Add(s);
		}
		public void RemoveClip(string name) { AnimationState s; if (m_states.TryGetValue(name, out s)) { m_states.Remove(name); m_order.Remove(s); } }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public int GetClipCount() { return m_order.Count; }
		public bool isPlaying { get { return m_order.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in m_order) if (o != s) o.enabled = false;
			m_queue.Clear();
			s.enabled = true; s.time = 0; s.weight = 1;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			if (mode == QueueMode.PlayNow || !isPlaying) Play(name); else m_queue.Add(name);
			return this[name];
		}
		public AnimationState CrossFadeQueued(string name) { return PlayQueued(name); }
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode mode) { return PlayQueued(name, mode); }
		public void Stop() { foreach (AnimationState s in m_order) { s.enabled = false; s.time = 0; } m_queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Sample() { }

		internal void tick(float dt)
		{
			foreach (AnimationState s in m_order.ToArray())
			{
				if (!s.enabled) continue;
				float before = s.time;
				s.time += dt * s.speed;
				foreach (AnimationEvent e in s.clip.m_events)
					if (e.time >= before && e.time < s.time || (before == 0 && e.time == 0 && dt > 0))
						gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
				WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s.time < s.length || w == WrapMode.ClampForever) continue;
				if (w == WrapMode.Loop || w == WrapMode.PingPong) { s.time %= Mathf.Max(s.length, 0.0001f); continue; }
				s.enabled = false;
				s.time = s.length;
				if (m_queue.Count > 0) { string next = m_queue[0]; m_queue.RemoveAt(0); Play(next); }
			}
		}
	}

	/// <summary>Advances every Animation once a frame (hooked into PlayerLoop).</summary>
	internal static class Animations
	{
		internal static List<Animation> s_all = new List<Animation>();
		internal static void tick()
		{
			s_all.RemoveAll(a => a.m_destroyed);
			foreach (Animation a in s_all.ToArray())
				if (a.enabled && a.gameObject.activeInHierarchy) a.tick(Time.deltaTime);
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool loop, mute, playOnAwake = true;
		float m_endTime = -1;
		public bool isPlaying { get { return m_endTime >= 0 && (loop || Time.time < m_endTime); } }
		public void Play() { time = 0; m_endTime = Time.time + (clip == null ? 0 : clip.length / Mathf.Max(pitch, 0.01f)); }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { clip = clip ?? c; m_endTime = Mathf.Max(m_endTime, Time.time + c.length); }
		public void Stop() { m_endTime = -1; }
		public void Pause() { m_endTime = -1; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Colliders are bounding spheres/boxes in world space for rays.</summary>
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Bounds bounds { get { return worldBounds(); } }
		internal virtual Bounds worldBounds() { return new Bounds(transform.position, transform.lossyScale); }
		public bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Physics.hitCollider(this, ray, distance, out hit); }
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
		public int direction = 1;
		internal override Bounds worldBounds()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2 * s.x, height * s.y, radius * 2 * s.z));
		}
	}
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero, velocity;
		public float radius = 0.5f, height = 2, slopeLimit = 45, stepOffset = 0.3f;
		public CollisionFlags collisionFlags { get; private set; }
		public CollisionFlags Move(Vector3 motion) { velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero; transform.position += motion; return CollisionFlags.None; }
		internal override Bounds worldBounds()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2 * s.x, height * s.y, radius * 2 * s.z));
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit h;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && hitCollider(c, ray, distance, out h) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, -1);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
		/// <summary>Slab test of the ray against the collider's world box.</summary>
		internal static bool hitCollider(Collider c, Ray ray, float distance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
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
			hit.collider = c; hit.distance = tmin; hit.point = ray.GetPoint(tmin); hit.normal = -ray.direction;
			return true;
		}
	}

	/// <summary>Walks straight to its destination at its speed, turning to face it.</summary>
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;
		public float speed = 3.5f, angularSpeed = 120, acceleration = 8, stoppingDistance, radius = 0.5f, height = 2, baseOffset;
		public bool updateRotation = true, updatePosition = true, autoBraking = true;
		public bool hasPath { get; private set; }
		public Vector3 velocity { get; private set; }
		public Vector3 destination { get { return m_destination; } set { SetDestination(value); } }
		public bool isStopped { get; set; }
		internal override void attach(GameObject go) { base.attach(go); NavAgents.s_all.Add(this); }
		public bool SetDestination(Vector3 target) { m_destination = target; hasPath = true; isStopped = false; return true; }
		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Resume() { isStopped = false; }
		internal void tick(float dt)
		{
			if (!hasPath || isStopped) return;
			Vector3 to = m_destination - transform.position;
			float step = speed * dt;
			if (to.magnitude <= Mathf.Max(step, stoppingDistance)) { if (updatePosition) transform.position = m_destination; velocity = Vector3.zero; return; }
			velocity = to.normalized * speed;
			if (updatePosition) transform.position += to.normalized * step;
			if (updateRotation) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z) == Vector3.zero ? transform.forward : new Vector3(to.x, 0, to.z));
		}
	}
	internal static class NavAgents
	{
		internal static List<NavMeshAgent> s_all = new List<NavMeshAgent>();
		internal static void tick()
		{
			s_all.RemoveAll(a => a.m_destroyed);
			foreach (NavMeshAgent a in s_all.ToArray()) if (a.enabled && a.gameObject.activeInHierarchy) a.tick(Time.deltaTime);
		}
	}
}
