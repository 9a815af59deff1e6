/*
 * Keeps a UI object over a world target: each LateUpdate it projects the target position plus
 * Offset through the main camera to screen space and back through the UI camera, and it hides
 * itself once the target is gone.
 */
using UnityEngine;

public class UIFollow : MonoBehaviour
{
    private GameObject m_goTarget = null;
    public Vector3 Offset = Vector3.zero;
    private Vector3 m_posLast = Vector3.zero;
    private bool m_bFirstSet = false;

    private UICamera m_camera = null;
    private Transform camTransform;
    private Vector3 m_uiSpacePos = Vector3.zero;

    void LateUpdate()
    {
        // A null target, including after release, deactivates this object on the next LateUpdate.
        if (this.m_goTarget != null)
        {
            Vector3 posNew = this.m_goTarget.transform.position;
            if (m_bFirstSet == false)
            {
                updatePlace();
                return;
            }
            if (m_posLast.x != posNew.x || m_posLast.y != posNew.y || m_posLast.z != posNew.z)
                updatePlace();
            updatePlace();
        }
        else
            this.gameObject.SetActive(false);
    }

    private void updatePlace() {
        if (this.m_camera != null && this.m_goTarget != null) {
            Vector3 worldPos = this.m_goTarget.transform.position + this.Offset;

            // A negative dot product means the point is behind the camera, so instead of
            // projecting it the object is parked at z 4000.
            if (CMathX.Vector3Dot(camTransform.forward, worldPos - camTransform.position) < 0) {
                m_uiSpacePos = new Vector3(0, 0, 4000);
            }
            else {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
                this.m_uiSpacePos = this.m_camera.cachedCamera.ScreenToWorldPoint(screenPos);
                // z is flattened to 0 on the UI plane.
                this.m_uiSpacePos.z = 0;
            }
            this.gameObject.transform.position = this.m_uiSpacePos;
        }
    }

    /// <summary>
    /// Must be called before setTarget; updatePlace does nothing until a camera is set.
    /// </summary>
    public void setUICamera(UICamera uiCamera)
    {
        this.m_camera = uiCamera;
        this.camTransform = Camera.main.transform;
    }

    /// <summary>
    /// Places the object at once rather than waiting for LateUpdate; the goTarget setter does the
    /// same.
    /// </summary>
    public void setTarget(GameObject go)
    {
        this.m_bFirstSet = false;
        this.m_goTarget = go;
        this.updatePlace();
    }

    public void release()
    {
        this.m_goTarget = null;
        this.m_camera = null;
    }

    public GameObject goTarget
    {
        get
        {
            return m_goTarget;
        }
        set
        {
            this.m_bFirstSet = false;
            this.m_goTarget = value;
            this.updatePlace();
        }
    }

    void OnDestroy()
    {
        this.release();
    }
}
