/*
 * Keeps a list of attachment points (child GameObjects under one avatar) and hangs objects on
 * them, mainly for weapon effects. Points enter the list by path through unserialMarkPoint, which
 * reuses an existing child or creates an empty one under the parent path, or directly through
 * addMarkPoint. Lookups go through getMarkPoint, whose ignoreNull flag decides whether an unknown
 * name falls back to AvatarObject or yields null. Attaching uses that fallback; removing and
 * clearing do not. AvatarObject must be set before unserialMarkPoint or the position and euler
 * queries are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//管理与该Avatar相关挂载的点
//主要用于武器特效的处理
//收集挂载点信息给需要的模块使用
[Serializable]
public class AvatarMarkPoint
{
    /// <summary>
    /// Root of the avatar: it is the default point for unknown names and the base for every path
    /// lookup.
    /// </summary>
    public GameObject AvatarObject;
    /// <summary>
    /// Lookup is by GameObject name, first match in insertion order, so a repeated name shadows
    /// later entries.
    /// </summary>
    public List<GameObject> lstMarkPoint = new List<GameObject>();
    public AvatarMarkPoint()
    {
    }

    //获取一个点上的某一个绑定点
    public GameObject getMarkPoint(string strName, bool ignoreNull=true)
    {
        // Linear search by name. With ignoreNull true (the default), an unknown name returns
        // AvatarObject, so callers attach to the root instead of getting null.
        int count = lstMarkPoint.Count;
        for (int i = 0; i < count; i++)
        {
            if (lstMarkPoint[i].name == strName)
            {
                return lstMarkPoint[i];
            }
        }
        if (ignoreNull)
        {
            return AvatarObject;
        }
        return null;
    }
    
    //找到一个挂载点
    public Vector3 getMarkPointPosition(string strName)
    {
        // With the default fallback, an unknown name yields the avatar root's world position.
        GameObject markP = getMarkPoint(strName);
        if (markP == null)
        {
            return AvatarObject.transform.position;
        }
        return markP.transform.position;
    }

    //找到一个挂载点的欧拉角信息
    public Vector3 getMarkPointEuler(string strName)
    {
        GameObject markP = getMarkPoint(strName);
        if (markP == null)
        {
            return AvatarObject.transform.eulerAngles;
        }
        return markP.transform.eulerAngles;
    }

    //把创建的Mark点纳管
    public void unserialMarkPoint(string strMarkPoint)
    {
        if (strMarkPoint == null || strMarkPoint == string.Empty)
        {
            return;
        }
        //Mark point相对于Body的相对路径，如：Bip001/Bip001 Pelvis/Rune_Mid
        Transform mTran = AvatarObject.transform.FindChild(strMarkPoint);
        if (mTran != null)
        {
            lstMarkPoint.Add(mTran.gameObject);
            return;
        }

        //父节点路径，如：Bip001/Bip001 Pelvis; a name without a path is made under the model itself
        string parentP = strMarkPoint.Substring(0, Math.Max(strMarkPoint.LastIndexOf('/'), 0));
        mTran = parentP == string.Empty ? AvatarObject.transform : AvatarObject.transform.Find(parentP);
        if (mTran != null)
        {
            //创建一个GameObject绑定
            //点本体的名字，如：Rune_Mid
            string markN = strMarkPoint.Substring(strMarkPoint.LastIndexOf('/') + 1);
            GameObject newMarkPoint = new GameObject(markN);
            newMarkPoint.transform.parent = mTran;
            newMarkPoint.transform.localScale = Vector3.one;
            // Zeroed local values make the new point coincide with its parent bone, so it follows
            // that bone.
            newMarkPoint.transform.localPosition = Vector3.zero;
            newMarkPoint.transform.localEulerAngles = Vector3.zero;
            //将创建的Mark点添加到该类维护的点集合中
            lstMarkPoint.Add(newMarkPoint);
        }
    }

    //添加mark
    public void addMarkPoint(GameObject gObj)
    {
        if (gObj != null)
        {
            // Duplicates are detected by reference, and a null object is ignored.
            for (int i = 0; i < lstMarkPoint.Count; ++i)
            {
                if (lstMarkPoint[i] == gObj)
                {
                    return;
                }
            }
            lstMarkPoint.Add(gObj);
        }
    }

    //装备附件到已经维护的Mark点集合中
    public void addObjectToMarkPoint(GameObject obj,string markPName,float size=1.0f)
    {
        if(obj==null)
        {
            return;
        }
        // Unknown names fall back to AvatarObject through getMarkPoint's default.
        GameObject markPoint = getMarkPoint(markPName);
        Transform objTran = obj.transform;
        objTran.localScale = Vector3.one * size;
        objTran.parent = markPoint.transform;
        // Position and rotation are zeroed after parenting, so the object sits exactly on the
        // point's origin and axes.
        objTran.localPosition = Vector3.zero;
        objTran.localEulerAngles = Vector3.zero;
    }
    //移除Mark点上挂载的object
    public void removeObjectOInMarkPoint(string markPointName,string ObjectName)
    {
        // ignoreNull is false here, so an unknown point does nothing instead of searching under
        // the avatar root.
        GameObject markP = getMarkPoint(markPointName, false);
        if(markP==null)
        {
            return;
        }
        // Only the first child with that name directly under the point is detached and recovered.
        Transform objTran = markP.transform.FindChild(ObjectName);
        if (objTran != null)
        {
            objTran.parent = null;
            CResourceManager.getInstance().recoverObject(objTran.gameObject, false, CRecyleType.Original);
        }
    }

    //清除一个挂载点上的Object
    public void clearObjectInMarkPoint(string markPointName)
    {
        // An unknown name gives null, which the overload below ignores.
        clearObjectInMarkPoint(getMarkPoint(markPointName, false));
    }
    //清除一个挂载点上的Object
    public void clearObjectInMarkPoint(GameObject markPoint)
    {
        if (markPoint == null) {
            return;
        }

        Transform markTransform = markPoint.transform;
        int childCount = markTransform.childCount;
        if(childCount==0) {
            return;
        }
        // Always takes child 0, because unparenting shifts the remaining children down; childCount is
        // read once before the loop for that reason.
        for (int i = 0; i < childCount; i++) {
            Transform child = markTransform.GetChild(0);
            child.parent = null;
            CResourceManager.getInstance().recoverObject(child.gameObject, false, CRecyleType.Original);
        }
    }

    //在物体销毁的时候，清除该类所管辖的操作
    public void onDestroy()
    {
        // Children of every listed point are handed to the resource manager before the list is
        // emptied; the point objects themselves stay in the hierarchy.
        AvatarObject = null;
        for(int i=0;i<lstMarkPoint.Count;i++)
        {
            this.clearObjectInMarkPoint(lstMarkPoint[i]);
        }
        lstMarkPoint.Clear();
    }
}
