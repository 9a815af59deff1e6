// Stand-in for the project's NGUI buttons, drag and drop and scroll views: they react to the messages UICamera sends; only the members src calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Colours its target widget by state. The project added SEND_TYPE: where a UI event goes (CMonViewBase.sendEvent).</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum SEND_TYPE { NET, MAIN, BOTH }
	public SEND_TYPE sendType = SEND_TYPE.NET;
	public GameObject tweenTarget;
	public Color pressed = new Color(0.72f, 0.72f, 0.72f), disabledColor = Color.grey;
	Color mDefaultColor = Color.white;
	bool mInit;

	UIWidget widget { get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); } }
	void init()
	{
		if (mInit) return;
		mInit = true;
		UIWidget w = widget;
		if (w != null) mDefaultColor = w.color;
	}
	public Color defaultColor
	{
		get { init(); return mDefaultColor; }
		set { init(); mDefaultColor = value; if (isEnabled) setColor(value); }
	}
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
	protected void setColor(Color c)
	{
		UIWidget w = widget;
		if (w != null) w.color = c;
	}
	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) setColor(isPressed ? pressed : defaultColor);
	}
}

/// <summary>A click runs onClick and, when eventID is set, sends the project's UI event (eventID, param, pos, sendType)
/// to the view through CMessageTranslator.sendUIEvent. A second click on the same button within 0.3 s of unscaled
/// time is dropped (button_timer_id is the button clicked last, click_time when).</summary>
public class UIButton : UIButtonColor
{
	public static int button_timer_id;
	public static float click_time;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string eventID = string.Empty;
	public string param = string.Empty;
	public int pos;
	string m_strViewName = string.Empty;

	public void setViewName(string value) { m_strViewName = value; }

	/// <summary>Enabled with its collider; without a collider the component's own enabled flag.</summary>
	public override bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value; else enabled = value;
			setColor(value ? defaultColor : disabledColor);
		}
	}

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		if (button_timer_id == GetInstanceID() && Time.realtimeSinceStartup - click_time < 0.3f) return;
		button_timer_id = GetInstanceID();
		click_time = Time.realtimeSinceStartup;
		EventDelegate.Execute(onClick);
		if (eventID == string.Empty) return;
		string view = m_strViewName;
		if (view == string.Empty)
		{
			CMonViewBase vb = NGUITools.FindInParents<CMonViewBase>(gameObject);
			if (vb != null) view = vb.name;
		}
		CMessageTranslator.getInstance().sendUIEvent(view, eventID, transform, param, pos, sendType.ToString());
	}
}

/// <summary>Drags itself on OnDragStart/OnDrag/OnDragEnd. Project additions: canDrag, scrollDrop (false leaves the drag
/// to the scroll view), dragInToolPanel (drag inside NGUITools.DragContainer), startPos (where a drop with no
/// container returns it).</summary>
public class UIDragDropItem : MonoBehaviour
{
	public bool canDrag = true, scrollDrop = true, dragInToolPanel;
	public Vector3 startPos;
	protected Transform mTrans, mParent;
	protected Collider mCollider;
	protected UIButton mButton;
	protected UIRoot mRoot;
	protected int mTouchID = int.MinValue;

	void Awake() { mTrans = transform; }
	protected virtual void Start()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mButton = GetComponent<UIButton>();
	}

	public virtual void OnDragStart()
	{
		if (!scrollDrop || !canDrag || !enabled || mTouchID != int.MinValue) return;
		startPos = mTrans.position;
		OnDragDropStart();
	}
	void OnDrag(Vector2 delta)
	{
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropMove((Vector3)delta * (mRoot != null ? mRoot.pixelSizeAdjustment : 1f));
	}
	void OnDragEnd()
	{
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDragDropStart()
	{
		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;
		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		if (dragInToolPanel && NGUITools.DragContainer != null) mTrans.parent = NGUITools.DragContainer.transform;
		Vector3 p = mTrans.localPosition;
		p.z = 0f;
		mTrans.localPosition = p;
	}
	protected virtual void OnDragDropMove(Vector3 delta) { mTrans.localPosition += delta; }
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mTouchID = int.MinValue;
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;
		mTrans.parent = mParent;
		mTrans.position = startPos;
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public Movement movement = Movement.Horizontal;

	/// <summary>Moves the panel while its clip offset moves back, so the content scrolls under a fixed view.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= (Vector2)relative;
	}
}

/// <summary>Scrolls the scroll view above it so a child sits at the panel's centre; onCenter gets that child.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;
	public float springStrength = 8f;
	GameObject mCenteredObject;
	UIScrollView mScrollView;
	Vector3 mTarget;
	bool mSpring;

	public GameObject centeredObject { get { return mCenteredObject; } }

	/// <summary>Centres on target: at once when immediate, else springing there over the next frames.</summary>
	public void CenterOn(Transform target, bool immediate)
	{
		mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel panel = mScrollView != null ? mScrollView.GetComponent<UIPanel>() : null;
		if (panel == null || target == null) return;
		Vector3[] corners = panel.worldCorners;
		Transform pt = panel.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
		if (mScrollView.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		if (mScrollView.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		offset.z = 0f;
		mTarget = pt.localPosition - offset;
		mSpring = !immediate;
		if (immediate) mScrollView.MoveRelative(-offset);
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}

	void Update()
	{
		if (!mSpring || mScrollView == null) return;
		Transform t = mScrollView.transform;
		Vector3 next = Vector3.Lerp(t.localPosition, mTarget, 1f - (float)System.Math.Exp(-springStrength * Time.unscaledDeltaTime));
		if ((next - mTarget).sqrMagnitude < 0.01f) { next = mTarget; mSpring = false; }
		mScrollView.MoveRelative(next - t.localPosition);
	}
}

/// <summary>Lines its children up itemSize apart along the scroll direction, in their current order.</summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	public void SortBasedOnScrollMovement()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = sv != null && sv.movement == UIScrollView.Movement.Horizontal;
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) children.Add(transform.GetChild(i));
		if (horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < children.Count; i++)
			children[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
	}
}
