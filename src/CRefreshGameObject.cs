/*
 * Lets refresh data drive properties of this GameObject, switches the object and its BoxCollider
 * on or off, and reports the world position of its widget's centre.
 */
using UnityEngine;

public class CRefreshGameObject : MonoBehaviour,IRefresh,IUpdateControl {

	[SerializeField]
	protected string m_strRefreshEvent=string.Empty;
	[SerializeField]
	[HideInInspector]
	protected string m_className=string.Empty;

	[HideInInspector]
	public GameObject goTmpChild;
	private BoxCollider boxTarget;

	#region IRefresh
	public string refreshEvent
	{
		get{ return m_strRefreshEvent;}
		set{m_strRefreshEvent = value;}
	}
	public void refreshView( object[] arrData)
	{
		// arrData[0] is the property name and arrData[1] its value, both handed to SetUIInfo with
		// the type name "GameObject"; at least two entries are needed.
		SetUIInfo.setValue(this.gameObject,"GameObject",System.Convert.ToString(arrData[0]),arrData[1]);
	}

	#endregion

	#region IUpdateControl
	public void SetActive(bool value){

		if(gameObject != null)
		{
			gameObject.SetActive(value);
		}

	}

	private void getBoxCollider()
	{
		// The collider is looked up once and cached; while none is found, each call looks again.
		if(boxTarget == null)
		{
			var go = gameObject;
			if (go != null)
			{
				boxTarget = go.GetComponent<BoxCollider>();
			}
		}
	}

	public void SetBoxColliderEnabled(bool value)
	{
		
		getBoxCollider();

		if(boxTarget != null)
		{
			boxTarget.enabled = value;
		}
		
	}

	//IRefreshView调用
	public string className
	{
		get{ return m_className;}
		set{m_className = value;}
	}
	#endregion
	//获取组件中心点位置
	public Vector3 getCenterPosition()
	{
		UIWidget widget=transform.GetComponent<UIWidget>();
		if(widget!=null)
		{
			float xpos,ypos;
			// Offset from the pivot to the widget centre in local units: a BottomLeft pivot on a
			// 200 by 100 widget gives (100, 50). It is scaled by the UI root's local scale into
			// world units; without a UIWidget the plain position is returned.
			if(widget.pivot==UIWidget.Pivot.Bottom||widget.pivot==UIWidget.Pivot.BottomLeft||widget.pivot==UIWidget.Pivot.BottomRight)
			{
				ypos=0.5f*widget.height;
			}
			else if(widget.pivot==UIWidget.Pivot.Top||widget.pivot==UIWidget.Pivot.TopLeft||widget.pivot==UIWidget.Pivot.TopRight)
			{
				ypos=-0.5f*widget.height;
			}
			else
			{
				ypos=0;
			}
			
			if(widget.pivot==UIWidget.Pivot.Left||widget.pivot==UIWidget.Pivot.BottomLeft||widget.pivot==UIWidget.Pivot.TopLeft)
			{
				xpos=0.5f*widget.width;
			}
			else if(widget.pivot==UIWidget.Pivot.Right||widget.pivot==UIWidget.Pivot.TopRight||widget.pivot==UIWidget.Pivot.BottomRight)
			{
				xpos=-0.5f*widget.width;
			}
			else
			{
				xpos=0;
			}

			return new Vector3(transform.position.x+xpos*(NGUITools.MyUIRoot).transform.localScale.x,transform.position.y+ypos*(NGUITools.MyUIRoot).transform.localScale.y,transform.position.z);
		}
		return transform.position;
	}
}
