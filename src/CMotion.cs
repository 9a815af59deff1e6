using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton component that moves or scales transforms toward a target over a fixed time and fires
/// a callback when each motion ends.
/// </summary>
public class CMotion : MonoBehaviour
{
    static CMotion g_instance;

    List<MotionNode> m_lstPosMotion = new List<MotionNode>();

    /// <summary>
    /// One running motion; it stores the start value at construction, so a later change to the
    /// transform is overwritten.
    /// </summary>
    class MotionNode
    {
        private float duration;
        private Transform gTransform;
        private Vector3 sourceDirection;
        private Vector3 targetDirection;
        private Vector3 currentDirection;
        private float rad_height;
        private float current_rad_height;
        private float buf_time;
        private EVENT_ELEMENT callBack;
        private object param;
        public bool isOver;
        private bool isScale = false;

        public MotionNode(Transform t, Vector3 v, float d, EVENT_ELEMENT c, object p, float rad, bool scale)
        {
            this.duration = d;
            this.gTransform = t;
            this.targetDirection = v;
            if (scale)
            {
                this.sourceDirection = t.localScale;
            }
            else
            {
                this.sourceDirection = t.position;
            }
            this.rad_height = rad;
            this.callBack = c;
            this.param = p;
            this.isScale = scale;
        }

        /// <summary>
        /// Called once per frame; a duration of zero or less finishes on the first frame, snapping
        /// to the target.
        /// </summary>
        public void onUpdate()
        {
            // A transform destroyed while it moves ends its motion, without the callback.
            if (gTransform == null)
            {
                isOver = true;
            }
            if (isOver == false)
            {
                buf_time += Time.deltaTime;
                // Past the duration the target is set exactly, so the last frame never falls short
                // of it.
                if (buf_time >= duration)
                {
                    if (isScale)
                    {
                        gTransform.localScale = targetDirection;
                    }
                    else
                    {
                        gTransform.position = targetDirection;
                    }

                    if (callBack != null)
                    {
                        callBack(param);
                    }

                    // Release before marking over so the node holds no references once the
                    // callback has run.
                    release();
                    isOver = true;
                }
                else
                {
                    float current_percent = Mathf.Clamp01(buf_time / duration);
                    currentDirection.x = Mathf.Lerp(sourceDirection.x, targetDirection.x, current_percent);
                    currentDirection.z = Mathf.Lerp(sourceDirection.z, targetDirection.z, current_percent);

                    currentDirection.y = Mathf.Lerp(sourceDirection.y, targetDirection.y, current_percent);
                    if (isScale)
                    {
                        gTransform.localScale = currentDirection;
                    }
                    else
                    {
                        // Adds an arc: zero at both ends, full height at the midpoint, e.g. rad 2
                        // at half time lifts y by 2.
                        current_rad_height = rad_height * Mathf.Sin(Mathf.PI * current_percent);
                        currentDirection.y = currentDirection.y + current_rad_height;
                        gTransform.position = currentDirection;
                    }

                }
            }
        }

        public void release()
        {
            this.gTransform = null;
            this.callBack = null;
            this.param = null;
        }
    }



    /// <summary>
    /// Creates a hidden host object on first use; it lives only until the scene that owns it is
    /// unloaded.
    /// </summary>
    public static CMotion getInstance()
    {
        if (g_instance == null)
        {
            GameObject obj = new GameObject("CMotion");
            g_instance = obj.AddComponent<CMotion>();
        }
        return g_instance;
    }



    #region Method

    /// <summary>
    /// 增加位移动作
    /// </summary>
    public void addPositionMotion(Transform t, Vector3 direction, float fDuration, float rad = 0, EVENT_ELEMENT callback = null, object param = null)
    {
        if (t != null)
        {
            m_lstPosMotion.Add(new MotionNode(t, direction, fDuration, callback, param, rad, false));
        }
    }

    public void addScaleMotion(Transform t, Vector3 dt, float fDuration, EVENT_ELEMENT callback = null, object param = null)
    {
        if (t != null)
        {
            m_lstPosMotion.Add(new MotionNode(t, dt, fDuration, callback, param, 0, true));
        }
    }



    #endregion

    /// <summary>
    /// Removing at i and stepping back keeps the next node from being skipped.
    /// </summary>
    private void updatePositionMotion()
    {
        if (m_lstPosMotion.Count > 0)
        {
            for (int i = 0; i < m_lstPosMotion.Count; i++)
            {
                m_lstPosMotion[i].onUpdate();
                if (m_lstPosMotion[i].isOver == true)
                {
                    MotionNode node = m_lstPosMotion[i];
                    node.release();

                    m_lstPosMotion.RemoveAt(i);

                    i--;
                }
            }
        }
    }

    void Update()
    {
        updatePositionMotion();
    }
}
