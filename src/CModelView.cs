/*
 * Holds a model parented under this view and describes a box sized from viewBounds and the
 * transform's world scale. The width and height getters, the editor gizmo and a context menu that
 * fits a BoxCollider all use this box. The box rests on the pivot, rises viewBounds.y upward and
 * uses the x bound for both width and depth. Awake records the rotation that resetSourceEuler
 * restores.
 */
using UnityEngine;

public class CModelView : MonoBehaviour, IUpdateControl
{
    GameObject m_objModel = null;

    string m_sModelName = string.Empty;

    public string modelName
    {
        get { return m_sModelName; }
        set { m_sModelName = value; }
    }
    public GameObject model
    {
        get { return m_objModel; }
        set { m_objModel = value; }
    }

    Vector3 m_sourceEuler;

    /// <summary>
    /// x is the width and depth, y the height, in local units before scaling.
    /// </summary>
    public Vector2 viewBounds = new Vector2(0.5f, 1);

    [SerializeField]
    protected string m_strRefreshEvent = string.Empty;
    [HideInInspector]
    [SerializeField]
    protected string m_className = string.Empty;

    public string refreshEvent
    {
        set { m_strRefreshEvent = value; }
        get { return m_strRefreshEvent; }
    }

    void Awake()
    {
        // Captured in Awake, so later rotations are undone by resetSourceEuler.
        m_sourceEuler = this.gameObject.transform.eulerAngles;
    }

    public void resetSourceEuler()
    {
        this.gameObject.transform.eulerAngles = m_sourceEuler;
    }

    public float getBoundsHeight()
    {
        return viewBounds.y * this.transform.lossyScale.y;
    }

    public float getBoundsWidth()
    {
        return viewBounds.x * this.transform.lossyScale.x;
    }

    public void setModel(GameObject model, string strName)
    {
        // A null model leaves the stored model and name unchanged.
        if(model != null )
        {
            // The model snaps to this view's origin in local space but keeps its own rotation and
            // scale values.
            model.transform.parent = this.gameObject.transform;
            model.transform.localPosition = Vector3.zero;
            m_objModel = model;
            m_sModelName = strName;
        }
    }


    #region EDITOR
    public string className
    {
        set { m_className = value; }
        get { return m_className; }
    }

    /// <summary>
    /// Box centre is raised by half the scaled height.
    /// </summary>
    Vector3 center
    {
        get 
        {
            float nHalfHeight = viewBounds.y * 0.5f;
            Vector3 vecPos = this.transform.position;
            // With viewBounds.y 1 and a world y scale of 2, the centre sits 1 unit above the pivot
            // and the box is 2 units tall.
            return new Vector3(vecPos.x, vecPos.y + nHalfHeight * this.transform.lossyScale.y, vecPos.z);
        }
    }

    Vector3 size
    {
        get 
        {
            return new Vector3(viewBounds.x * this.transform.lossyScale.x, viewBounds.y * this.transform.lossyScale.y, viewBounds.x * this.transform.lossyScale.z);
        }
    }
    [ContextMenu("Attach BoxCollider")]
    void attachBoxCollider()
    {
        BoxCollider box = this.gameObject.GetComponent<BoxCollider>();
        if( box == null )
        {
            box = this.gameObject.AddComponent<BoxCollider>();
        }

        if( box != null )
        {
            // Collider values are in local space, where the transform's scale applies on top, so
            // unscaled bounds suffice here.
            box.center = new Vector3(0, viewBounds.y * 0.5f, 0);
            box.size = new Vector3(viewBounds.x, viewBounds.y, viewBounds.x);
        }
 
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(center, size);
    }
    #endregion
}
