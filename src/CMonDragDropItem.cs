/*
 * Extends NGUI drag-and-drop so that a drag either spawns a copy or moves the item itself. With
 * dropModel set, OnDragStart creates a new object carrying this item's event settings and makes it
 * the dragged object of the current touch. It announces the copy to the main side as
 * DRAG_DROP_MODEL and, when dropHide is set, gives back this item's model. Without dropModel the
 * item is dragged itself and its active CDragHide children stay hidden until release. On release,
 * the event ids and data of the dragged item and of any item under it go to the network side.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonDragDropItem : UIDragDropItem, IUpdateControl
{
    /// <summary>
    /// Model shown by this item; setModel and the copy's release return it to CResourceManager.
    /// </summary>
    GameObject model;
    /// <summary>
    /// Children this drag hid, kept so resetDragHide shows only those and not ones already
    /// inactive.
    /// </summary>
    List<CDragHide> lstDragHide;
    public GameObject objectContainer;

    public string m_strEventID = string.Empty;
    public string dragOverEvent = string.Empty;
    public string eventData = string.Empty;

    public string modelName = string.Empty;

    public bool dropModel = true;

    public bool dropHide = true;

    public string m_strRefreshEvent = string.Empty;
    public string m_className = string.Empty;

    public string refreshEvent
    {
        set { m_strRefreshEvent = value; }
        get { return m_strRefreshEvent; }
    }

    public string className
    {
        set { m_className = value; }
        get { return m_className; }
    }

    protected override void OnDragDropStart()
    {
        if (!canDrag)
        {
            return;
        }

        base.OnDragDropStart();
    }

    public override void OnDragStart()
    {
        // mTouchID other than int.MinValue means a touch is already dragging this item.
        if (!scrollDrop || !canDrag || !base.enabled || mTouchID != int.MinValue)
            return;

        if (dropModel)
        {
            GameObject go;
            // The copy goes under the drag container when dragInToolPanel is set and one exists,
            // otherwise beside this item.
            if (dragInToolPanel && NGUITools.DragContainer != null)
            {
                go = NGUITools.AddChild(NGUITools.DragContainer.gameObject, false);
            }
            else
            {
                go = NGUITools.AddChild(transform.parent.gameObject, false);
            }

            go.transform.localPosition = transform.localPosition;

            // The current touch now drags the copy instead of this item.
            UICamera.currentTouch.dragged = go;
            go.name = "CMonDragDropItem";


            CMonDragDropItem drop = go.AddComponent<CMonDragDropItem>();
            // The copy keeps dropModel at its default true, so its own release takes the destroy
            // path.
            drop.m_strEventID = this.m_strEventID;
            drop.refreshEvent = this.refreshEvent;
            drop.modelName = this.modelName;
            drop.eventData = this.eventData;
            drop.dropHide = this.dropHide;


            // startPos is set first, then Start is called by hand so the copy is ready before
            // OnDragDropStart runs in this same frame.
            drop.startPos = go.transform.position;

            drop.Start();
            drop.OnDragDropStart();



            CMessageTranslator.getInstance().passToMain("DRAG_DROP_MODEL", drop);


            if (dropHide)
            {
                // Returns this item's model while its copy is dragged.
                setModel(null);
            }
        }
        else
        {
            base.OnDragStart();
            if (dropHide)
            {
                lstDragHide = new List<CDragHide>();
                // Inactive children are included in the search but only active ones are hidden and
                // recorded.
                CDragHide[] arrHide = this.GetComponentsInChildren<CDragHide>(true);
                for (int i = 0; i < arrHide.Length; i++)
                {
                    if (arrHide[i].gameObject.activeSelf)
                    {
                        arrHide[i].gameObject.SetActive(false);
                        lstDragHide.Add(arrHide[i]);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Sends the own event id and data, plus those of a drop target item if any, then destroys this
    /// object, a dragged copy; an item dragged itself (no dropModel) goes back and shows its hidden children.
    /// </summary>
    protected override void OnDragDropRelease(GameObject surface)
    {
        if (!canDrag)
        {
            return;
        }

        if (m_strEventID != string.Empty)
        {
            // Layout: own event id, own data, then the target item's event id and data, or empty
            // strings without a target item.
            string[] strValue = new string[4];
            strValue[0] = m_strEventID;
            strValue[1] = eventData;
            strValue[2] = string.Empty;
            strValue[3] = string.Empty;

            CMonDragDropItem item = null;
            if (surface != null)
            {
                item = surface.transform.GetComponent<CMonDragDropItem>();
                if (item != null)
                {
                    strValue[2] = item.m_strEventID;
                    strValue[3] = item.eventData;
                }
            }


            CMessageTranslator.getInstance().passToNet(m_strEventID, strValue);
        }

        // The item itself was dragged: it goes back to its place and shows what it hid.
        if (!dropModel)
        {
            resetDragHide();
            base.OnDragDropRelease(surface);
            return;
        }

        // Copy path: the model is detached and recycled, then the copy object is destroyed.
        if (model != null)
        {
            model.transform.parent = null;
            CResourceManager.getInstance().recoverObject(model, false, CRecyleType.Original);
        }
        model = null;

        NGUITools.Destroy(gameObject);
    }




    /// <summary>
    /// Any previous model is detached and recycled first, so passing null simply releases the
    /// current one.
    /// </summary>
    public void setModel(GameObject value)
    {
        if (model != null)
        {
            model.transform.parent = null;
            CResourceManager.getInstance().recoverObject(model, false, CRecyleType.Original);
        }
        model = value;
    }

    public void OnDragOver()
    {
        if (dragOverEvent != string.Empty)
        {
            // Sends only when dragOverEvent is set, with this item's eventData.
            CMessageTranslator.getInstance().passToNet(dragOverEvent, eventData);
        }
    }

    public void resetDragHide()
    {
        if (lstDragHide != null)
        {
            for (int i = 0; i < lstDragHide.Count; i++)
            {
                if (lstDragHide[i] != null)
                {
                    lstDragHide[i].gameObject.SetActive(true);
                }
            }
        }

        // Cleared so a second call shows nothing again.
        lstDragHide = null;
    }
}
