/*
 * Keeps a list of BaseViewObject entries and, every m_update_rate frames, tests each against the
 * main camera's flattened position and heading. Entries judged visible are loaded and the rest
 * released. An entry passes if any of its five points lies in a rectangle around the camera.
 * Otherwise, if its centre is in the view cone, it needs a corner that is both in the cone and
 * inside the camera viewport. Failing both, it passes only if the camera stands inside its box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ViewManager : MonoBehaviour
{
    private static ViewManager g_instance;
    private Vector4 m_view_rect_range;
    /// <summary>
    /// x is the half-width on each side of the camera; y is how far the rectangle extends toward
    /// negative z.
    /// </summary>
    private Vector2 view_rect_size = new Vector2(5f, 16f);
    public bool isActive = true;
    public Vector3 offset_cam_pos = Vector3.zero;
    public int viewLevel = 3;
    private void Start()
    {
        m_view = Camera.main.transform;
        m_viewCam = Camera.main;
    }
    private void Update()
    {
        updateView();
    }
    private float m_view_range = 120f;
    private float half_angle_range = 60f;
    private float max_dot_value = 0.5f;
    /// <summary>
    /// With the default 45, checks run on frames whose count is a multiple of 45.
    /// </summary>
    private float m_update_rate = 45f;
    private float m_max_viewPort = 1f;
    private float m_min_viewPort = 0f;
    public void setActive(bool active)
    {
        isActive = active;
    }

    public void set_ViewRectSize(float width, float length)
    {
        view_rect_size.x = width;
        view_rect_size.y = length;
    }

    /// <summary>
    /// Widens the accepted viewport range on both sides: a factor of 0.2 accepts x and y from -0.2
    /// to 1.2.
    /// </summary>
    public void setOffsetViewFactor(float val)
    {
        m_min_viewPort = -val;
        m_max_viewPort = 1 + val;
    }

    public void setUpdateRate(float rate)
    {
        m_update_rate = rate;
    }

    public void setViewAngleRange(float angle)
    {
        // Angles outside the open range (1, 180) are ignored.
        if (angle > 1 && angle < 180)
        {
            viewRange = angle;
        }
    }
    public float viewRange
    {
        get
        {
            return m_view_range;
        }

        set
        {
            m_view_range = value;
            half_angle_range = m_view_range / 2f;
            // A point is in the cone when the cosine to it exceeds this value. For example, 120°
            // gives a half angle of 60° and a limit of 0.5.
            max_dot_value = Mathf.Cos(half_angle_range * Mathf.Deg2Rad);
        }
    }

    protected Transform m_view;
    protected Vector3 m_viewPos;
    protected Camera m_viewCam;
    List<BaseViewObject> lst_baseview = new List<BaseViewObject>();
    public static ViewManager getInstance()
    {
        if (g_instance == null)
        {
            GameObject go = new GameObject("ViewManager");
            g_instance = go.AddComponent<ViewManager>();
        }

        return g_instance;
    }

	/// <summary>
	/// Loads the configuration object synchronously, releases every current entry, then adopts the
	/// component's list itself, so later adds and removes change that list. If the load returns
	/// null, the current list is kept.
	/// </summary>
	public void createOcclusionView(string cfgName)
	{		
        GameObject go_data = (GameObject)CResourceManager.getInstance().load(cfgName, true);
		
		if (go_data != null)
		{			
            VODataBase vd = go_data.GetComponent<VODataBase>();
			
            if (lst_baseview.Count > 0)
            {
                for (int i = 0; i < lst_baseview.Count; i++)
                {
                    lst_baseview[i].release();

                    lst_baseview[i] = null;
                }

                lst_baseview = null;
            }

            lst_baseview = vd.viewObject_list;
		}
	}
	
	public void addViewObject(BaseViewObject baseView)
	{
		if (baseView != null)
		{
			lst_baseview.Add(baseView);
		}
	}
	
	/// <summary>
	/// Linear search that returns the first non-null entry with that name, or null.
	/// </summary>
	public BaseViewObject findViewObject(string strName)
	{
		
		int nIndex = 0;
		
		while(nIndex < lst_baseview.Count)
		{			
			if (lst_baseview[nIndex] != null && lst_baseview[nIndex].objectName == strName)
			{
				return lst_baseview[nIndex];
			}
			nIndex++;
		}		
		
		return null;
	}
	
	public void removeViewObject(string strName)
	{
		var viewObj = findViewObject(strName);
		if (viewObj != null)
		{
		    viewObj.release();
			
	        lst_baseview.Remove(viewObj);
		}
	}
	
	public void clearView()
	{
        for (int i = 0; i < lst_baseview.Count; i++)
        {
            lst_baseview[i].release();
        }
	}
	
	void updateView()
	{
        // Entries that fail the test are released on every check, so an object that leaves view is
        // handed back and loaded again if it returns.
        if (isActive && Time.frameCount % m_update_rate == 0)
		{			
			for (int i = 0 ; i < lst_baseview.Count; i++)
	        {				
	            if (check_viewObject_Collider(lst_baseview[i]))
	            {
	                lst_baseview[i].createViewObject();				
				}
				else
				{
					lst_baseview[i].release();
				}
	        }
		}						
	}
	
	bool check_viewObject_Collider(BaseViewObject viewObject)
	{	
		m_viewPos = m_view.position + offset_cam_pos;
        // All tests work on the ground plane, so the camera height is dropped.
        m_viewPos.y = 0;
		
        // Packs max x, min x, max z and min z. Example: a camera at x 10, z 20 with the default
        // size (5, 16) gives x in (5, 15) and z in (4, 20).
        m_view_rect_range = new Vector4(m_viewPos.x + view_rect_size.x, m_viewPos.x - view_rect_size.x, m_viewPos.z, m_viewPos.z - view_rect_size.y);
		
        if (check_viewCam_AABB_Collider(viewObject))
        {
            return true;
        }
		
		if (check_Center_Collider(viewObject))
		{
			// When the centre is in the cone, the result rests on the corners alone and the box
			// test below is not reached.
			return check_Corner_Collider(viewObject);
		}
		
		return check_AABB_Collider(viewObject);
	}
	
	bool check_pointInRange(Vector3 from, Vector3 to, Vector3 forward, float max_value,BaseViewObject viewObj = null)
	{
		Vector3 localPos = to - from;
					
		localPos = Vector3.Normalize(localPos);
				
		float dot =  Vector3.Dot(forward, localPos);
				
		if (dot > max_value)
		{		
		    return true;
		}
		
		return false;
	}
	
	private Vector3 getViewForward()
	{
	    Vector3 forward = m_view.forward;
        forward.y = 0;
        forward.Normalize();

        return forward;
	}
	
	private bool check_AABB_Collider(BaseViewObject viewObject)
	{
		// Passes when the camera lies strictly between vp_up and vp_down: z above vp_up.z and
		// below vp_down.z, and x below vp_up.x and above vp_down.x.
		if (viewObject.vp_up.z < m_viewPos.z && viewObject.vp_down.z > m_viewPos.z 
			&& viewObject.vp_up.x > m_viewPos.x && viewObject.vp_down.x < m_viewPos.x)
		{
			return true;			
		}
		
		return false;
	}
	
    private bool check_point_in_Rect(Vector3 point, Vector4 rect)
	{
	    // Comparisons are strict, so a point exactly on an edge counts as outside.
	    if (point.x < rect.x && point.x > rect.y 
	        && point.z < rect.z && point.z > rect.w)
	    {
	        return true;
	    }
		
		return false;
	}
	
	bool check_viewCam_AABB_Collider(BaseViewObject viewObject)
	{	
	    if (check_point_in_Rect(viewObject.vp_center, m_view_rect_range)
            || check_point_in_Rect(viewObject.vp_left, m_view_rect_range)
            || check_point_in_Rect(viewObject.vp_right, m_view_rect_range)
            || check_point_in_Rect(viewObject.vp_up, m_view_rect_range)
            || check_point_in_Rect(viewObject.vp_down, m_view_rect_range))
	    {
	        return true;
	    }
                
        return false;
	}
	
	bool check_Center_Collider(BaseViewObject viewObject)
	{
		
		if (viewObject != null && check_pointInRange(m_viewPos, viewObject.vp_center, getViewForward(), max_dot_value,viewObject))
		{
			return true;
		}
		
		return false;
	}
	
	bool check_Corner_Collider(BaseViewObject viewObject)
	{			
		if( viewObject != null )
		{
			// Flags are cleared first and set for each corner found in the cone. Corners are tried
			// in the order down, right, up, left, and the first that also lies in the viewport
			// ends the test, leaving later flags false.
			viewObject.reset_bvp();	
			
			if (check_pointInRange(m_viewPos, viewObject.vp_down, getViewForward(), max_dot_value,null))
			{
			    viewObject.bvp_down = true;
			    if (check_viewPort_Collider(m_viewCam, viewObject.vp_down))
			    {
			        return true;
			    }
			}
			
			if (check_pointInRange(m_viewPos, viewObject.vp_right, getViewForward(), max_dot_value,null))
			{
			    viewObject.bvp_right = true;
			    if (check_viewPort_Collider(m_viewCam, viewObject.vp_right))
			    {
			        return true;
			    }
			}

		    if (check_pointInRange(m_viewPos, viewObject.vp_up, getViewForward(), max_dot_value,null))
			{
			    viewObject.bvp_up = true;
			    if (check_viewPort_Collider(m_viewCam, viewObject.vp_up))
			    {
			        return true;
			    }
			}

		    if (check_pointInRange(m_viewPos, viewObject.vp_left, getViewForward(), max_dot_value,null))
			{
			    viewObject.bvp_left = true;
			    if (check_viewPort_Collider(m_viewCam, viewObject.vp_left))
			    {
			        return true;
			    }
			}            
		}							
		
		return false;
	}
		
	bool check_viewPort_Collider(Camera cam, Vector3 point)
	{
		Vector3 wps = cam.WorldToViewportPoint(point);	
		
		if( wps.x < m_min_viewPort || wps.x > m_max_viewPort || wps.y < m_min_viewPort || wps.y > m_max_viewPort )
		{
			return false;
		}

		return true;
	}

	
}
