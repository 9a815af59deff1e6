// Stand-in for NGUI's UICamera (no input raycasts here): its statics, and send/drag for drivers to deliver input messages.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos, delta;
		public GameObject current, pressed, dragged;
	}
	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }
	/// <summary>The first active UICamera: the one that handles events.</summary>
	public static UICamera eventHandler
	{
		get { return list.Find(c => c != null && c.enabled && c.gameObject.activeInHierarchy); }
	}
	public static Camera mainCamera { get { UICamera c = eventHandler; return c != null ? c.cachedCamera : null; } }

	void Awake()
	{
		list.Add(this);
		if (currentCamera == null) currentCamera = cachedCamera;
	}
	void OnDestroy() { list.Remove(this); }

	/// <summary>Delivers an input message (OnClick, OnPress, OnDrag ...) to target as NGUI does: current, currentCamera,
	/// currentTouch at Input.mousePosition and lastHit (that screen point at the target's depth) are set meanwhile.</summary>
	public static void send(GameObject target, string message, object arg = null)
	{
		if (target == null) return;
		current = eventHandler;
		currentCamera = current != null ? current.cachedCamera : Camera.main;
		currentTouch.pos = Input.mousePosition;
		currentTouch.current = target;
		if (currentCamera != null)
		{
			float depth = currentCamera.WorldToScreenPoint(target.transform.position).z;
			lastHit.point = currentCamera.ScreenToWorldPoint(new Vector3(currentTouch.pos.x, currentTouch.pos.y, depth));
		}
		lastHit.collider = target.GetComponent<Collider>();
		target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A whole drag as NGUI sends it: press, OnDragStart, OnDrag(delta) to the dragged object (which a
	/// handler may swap through currentTouch.dragged), OnDragOver on the surface, OnDragEnd, OnDrop, release.</summary>
	public static void drag(GameObject item, Vector2 delta, GameObject surface)
	{
		currentTouch.pressed = currentTouch.dragged = item;
		send(item, "OnPress", true);
		send(item, "OnDragStart");
		currentTouch.delta = delta;
		send(currentTouch.dragged, "OnDrag", delta);
		hoveredObject = surface;
		send(surface, "OnDragOver", currentTouch.dragged);
		send(currentTouch.dragged, "OnDragEnd");
		send(surface, "OnDrop", currentTouch.dragged);
		send(item, "OnPress", false);
		hoveredObject = currentTouch.pressed = currentTouch.dragged = null;
	}
}
