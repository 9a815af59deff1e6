// Stand-in for the project's NGUI widgets (no renderer here): value holders with only the members that src calls.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

/// <summary>A widget holds its size, pivot, colour and depth; the project added the refresh event (IUpdateControl).</summary>
public class UIWidget : UIRect, IUpdateControl
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100, height = 100, depth;
	[SerializeField] protected string m_strRefreshEvent = string.Empty;
	[SerializeField] protected string m_className = string.Empty;

	public string refreshEvent { get { return m_strRefreshEvent; } set { m_strRefreshEvent = value; } }
	public string className { get { return m_className; } set { m_className = value; } }
	public override float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }
	/// <summary>Where the pivot sits in the widget's rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	public Vector2 pivotOffset
	{
		get { int p = (int)pivot; return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f); }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
	[SerializeField] float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	public int fontSize = 16;
	public string text { get { return mText; } set { mText = value ?? string.Empty; } }

	static readonly Regex s_tokens = new Regex(@"\[(url=[^\]]*|/url|-|[0-9a-fA-F]{6})\]|\n|.", RegexOptions.Singleline);

	/// <summary>The [url=...] link under a world point, null when none. Stand-in layout: lines split at '\n',
	/// each printed character fontSize/2 wide and each line fontSize high, placed from the pivot.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector2 po = pivotOffset;
		int line = Mathf.FloorToInt(((1f - po.y) * height - p.y) / fontSize);
		int col = Mathf.FloorToInt((p.x + po.x * width) / (fontSize * 0.5f));
		string url = null;
		int l = 0, c = 0;
		foreach (Match m in s_tokens.Matches(mText))
		{
			string t = m.Value;
			if (t.StartsWith("[url=")) url = t.Substring(5, t.Length - 6);
			else if (t == "[/url]") url = null;
			else if (t == "\n") { l++; c = 0; }
			else if (t.Length == 1)
			{
				if (l == line && c == col) return url;
				c++;
			}
		}
		return null;
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public int depth;
	public Vector2 clipOffset;
	/// <summary>Clip centre x, y and size z, w; a zero size means no clipping (the view is the screen).</summary>
	public Vector4 baseClipRegion;
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector2 GetViewSize()
	{
		if (baseClipRegion.z > 0) return new Vector2(baseClipRegion.z, baseClipRegion.w);
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		return NGUITools.screenSize * (rt != null ? rt.pixelSizeAdjustment : 1f);
	}
	/// <summary>Bottom-left, top-left, top-right, bottom-right of the visible area, in world space.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 s = GetViewSize() * 0.5f;
			float x = clipOffset.x + baseClipRegion.x, y = clipOffset.y + baseClipRegion.y;
			return new[] { transform.TransformPoint(x - s.x, y - s.y, 0), transform.TransformPoint(x - s.x, y + s.y, 0),
				transform.TransformPoint(x + s.x, y + s.y, 0), transform.TransformPoint(x + s.x, y - s.y, 0) };
		}
	}
}

/// <summary>Scales the UI so that activeHeight UI units fill 2 world units, as NGUI's root does each frame.
/// FixedSize by default: the project's root has a manual height (CMonUIManager.SaveWidgetScreenSize).</summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize }
	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;

	public int activeHeight
	{
		get { return scalingStyle == Scaling.FixedSize ? manualHeight : Mathf.Clamp(Mathf.Max(2, Screen.height), minimumHeight, maximumHeight); }
	}
	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }
	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (scalingStyle == Scaling.FixedSize) return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}
	void Start() { Update(); }
	void Update()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIFont : MonoBehaviour
{
	public string fontName = string.Empty;
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public virtual float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
	float mFrom, mTo, mTime, mElapsed;
	bool mSmooth;
	public override float value { get { return base.value; } set { mSmooth = false; base.value = value; } }

	/// <summary>Moves the value to the target over time seconds of unscaled time; 0 sets it at once.</summary>
	public void smoothToVaule(float time, float value)
	{
		if (time <= 0) { this.value = value; return; }
		mFrom = base.value; mTo = value; mTime = time; mElapsed = 0; mSmooth = true;
	}
	void Update()
	{
		if (!mSmooth) return;
		mElapsed += Time.unscaledDeltaTime;
		base.value = Mathf.Lerp(mFrom, mTo, mElapsed / mTime);
		if (mElapsed >= mTime) mSmooth = false;
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value { get; set; }
}

/// <summary>An input field: its value shows on its label, and a change reaches the view's data through
/// CMessageTranslator.updateUIInputByUser (the project's hook). m_strLabelKey is the project's data key.</summary>
public class UIInput : MonoBehaviour, IUpdateControl
{
	public UILabel label;
	public string m_strLabelKey = string.Empty;
	[SerializeField] protected string m_strRefreshEvent = string.Empty;
	[SerializeField] protected string m_className = string.Empty;
	[SerializeField] string mValue = string.Empty;

	public string refreshEvent { get { return m_strRefreshEvent; } set { m_strRefreshEvent = value; } }
	public string className { get { return m_className; } set { m_className = value; } }
	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? string.Empty;
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			CMonViewBase view = NGUITools.FindInParents<CMonViewBase>(gameObject);
			if (view != null) CMessageTranslator.getInstance().updateUIInputByUser(view.name, this, value);
		}
	}
	void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}
}
