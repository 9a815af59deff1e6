// Stand-in for NGUI's NGUITools with the statics the project added to it: only the members that src calls.
using UnityEngine;

public static class NGUITools
{
	// Added by the project: filled by CMonUIManager from "UI Root".
	public static float ScreenHeightScale = 1f, FixSizeOffset = 0f;
	public static Vector4 WidgetScreenSize;
	public static UIPanel RootPanel;
	public static UIRoot MyUIRoot;
	/// <summary>The tool panel that dragged copies go into when an item has dragInToolPanel (set by the game's UI).</summary>
	public static UIPanel DragContainer;

	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static GameObject AddChild(GameObject parent, bool undo)
	{
		var go = new GameObject();
		if (parent != null) ResetGameObject(go, parent);
		return go;
	}

	/// <summary>Added by the project: puts go under parent with a reset local transform and the parent's layer.</summary>
	public static void ResetGameObject(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		SetChildLayer(t, parent.layer);
	}

	public static void SetChildLayer(Transform t, int layer)
	{
		foreach (Transform c in t.GetComponentsInChildren<Transform>(true)) c.gameObject.layer = layer;
	}

	/// <summary>Finds (or makes) the UI root and its panel; an object outside any root is put under that panel.</summary>
	public static UIPanel CreateUI(Transform trans, bool advanced3D, int layer)
	{
		UIRoot root = trans != null ? FindInParents<UIRoot>(trans.gameObject) : null;
		bool outside = root == null;
		if (root == null) root = MyUIRoot != null ? MyUIRoot : Object.FindObjectOfType<UIRoot>();
		if (root == null)
		{
			root = new GameObject("UI Root").AddComponent<UIRoot>();
			root.gameObject.layer = layer;
		}
		UIPanel panel = root.GetComponentInChildren<UIPanel>() ?? root.gameObject.AddComponent<UIPanel>();
		if (trans != null && outside)
		{
			while (trans.parent != null) trans = trans.parent;
			trans.parent = panel.transform;
			trans.localScale = Vector3.one;
			trans.localPosition = Vector3.zero;
			SetChildLayer(trans, panel.gameObject.layer);
		}
		return panel;
	}

	public static void Destroy(Object obj)
	{
		if (obj is GameObject) ((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}
}
