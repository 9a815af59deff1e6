/*
 * Describes one scene object that is loaded on demand. createViewObject asks CResourceManager for
 * an asynchronous load by objectName. The callback stores the result, optionally rebinds its
 * shaders, and places it under the ViewManager with the stored position, rotation and scale.
 * release hands the object back to the resource manager. The vp_ points and bvp_ flags are read
 * and written by ViewManager's visibility tests, and lock_load blocks a second load request while
 * one is pending.
 */
using System;
using UnityEngine;

public class BaseViewData
{
	public string modelName;
	public string texPackName;
	public ViewObjectMatData[] matData;
}

[Serializable]
public class BaseViewObject
{
	public string objectName;
	public Vector3 vp_left;
	public Vector3 vp_right;
	public Vector3 vp_up;
	public Vector3 vp_down;
	public Vector3 vp_euler;
	public Vector3 vp_position;
	public Vector3 vp_scale;
	public Vector3 vp_center;
	public bool bvp_left,bvp_right,bvp_up,bvp_down;
	
	/// <summary>
	/// Shared by every instance; when true, each loaded object has its material shaders looked up
	/// again by name before it is placed.
	/// </summary>
	public static bool isResetViewRenderObjectShader = false;

	private bool lock_load = false;
	
	private GameObject viewObject = null;
	public bool objectExist
	{
		get
		{
			if (viewObject != null)
			{
				return true;
			}
			
			return false;
		}
	}

	public void reset_bvp()
	{
		bvp_left = false;
		bvp_right = false;
		bvp_up = false;
		bvp_down = false;
	}
	
	/// <summary>
	/// If the load yields no data the lock is still cleared, so the next createViewObject call
	/// retries. A release while a load is pending leaves the lock set, and this callback still
	/// places the object when it arrives.
	/// </summary>
	void callback_objectLoaded( object param )
	{
		AssetInfo info = (AssetInfo)param; 
		if( info.data != null )
		{
			viewObject = (GameObject)info.data;
					    
		    if (isResetViewRenderObjectShader)
		    {
                resetShader(viewObject);
		    }
			viewObject.transform.parent = ViewManager.getInstance().transform;
		    viewObject.transform.position = vp_position;
		    viewObject.transform.eulerAngles = vp_euler;
			viewObject.transform.localScale = vp_scale;
		}
		
		lock_load = false;
	}


    private void resetShader(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        Renderer[] renders = go.GetComponentsInChildren<Renderer>();
        if (renders == null)
        {
            return;
        }

        for (int i = 0; i < renders.Length; i++)
        {

            Material[] sharedM = renders[i].sharedMaterials;

            if (sharedM != null)
            {
                for (int j = 0; j < sharedM.Length; j++)
                {
                    if (sharedM[j] != null)
                    {
                        // Replaces the shader with the one Shader.Find returns for the same name.
                        // Because these are shared materials, the change reaches every renderer
                        // using them.
                        sharedM[j].shader = Shader.Find(sharedM[j].shader.name);
                    }
                }
            }
        }
    }
		
	public  void createViewObject()
	{		
		if (viewObject == null && lock_load == false)
		{
            lock_load = true;
            CResourceManager.getInstance().loadAsyn(objectName, new EVENT_ELEMENT(callback_objectLoaded), 0, null, true);
		}
	}
		
	public void release()
	{
		
		if (viewObject != null)
		{			
			CResourceManager.getInstance().recoverObject(viewObject, false, CRecyleType.Original);
		}
		
		viewObject = null;
	}
}
