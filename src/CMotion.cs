/*
 * Runs simple tweens on transforms from one lazily created CMotion object. Each add call queues a
 * node that moves a world position, optionally along an arc, or a local scale, from its value at
 * queue time to a target over a duration. Update advances every node by Time.deltaTime. When its
 * time runs out, a node snaps to the target, invokes its callback and is removed from the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMotion : MonoBehaviour
{
    /// <summary>
    /// Created on demand with its own GameObject, which then drives every queued motion from
    /// Update.
    /// </summary>
    static CMotion g_instance;

    List<MotionNode> m_lstPosMotion = new List<MotionNode>();

    class MotionNode
    {
        private float duration;
        private Transform gTransform;
        private Vector3 sourceValue;
        private Vector3 targetValue;
        private Vector3 currentValue;
        /// <summary>
        /// Peak height added to y on position motions; it is zero for scale motions.
        /// </summary>
        private float rad_height;
        private float current_rad_height;
        private float buf_time;
        private EVENT_ELEMENT callBack;
        private object param;
        public bool isOver;
        private bool isScale = false;

        /// <summary>
        /// The start value is read here, not on the first update, so a transform moved in between
        /// jumps back at its first frame.
        /// </summary>
        public MotionNode(Transform t, Vector3 target, float duration, EVENT_ELEMENT callback, object param, float rad, bool scale)
        {
            this.duration = duration;
            this.gTransform = t;
            this.targetValue = target;
            if (scale)
            {
                this.sourceValue = t.localScale;
            }
            else
            {
                this.sourceValue = t.position;
            }
            this.rad_height = rad;
            this.callBack = callback;
            this.param = param;
            this.isScale = scale;
        }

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
                // A duration of zero or less finishes on the first update.
                if (buf_time >= duration)
                {
                    if (isScale)
                    {
                        gTransform.localScale = targetValue;
                    }
                    else
                    {
                        gTransform.position = targetValue;
                    }

                    if (callBack != null)
                    {
                        // The callback runs before release. A motion it adds is appended to the
                        // list and still advances in this same frame's loop.
                        callBack(param);
                    }

                    release();
                    isOver = true;
                }
                else
                {
                    // Clamp01 keeps the fraction in 0 to 1 for the lerps.
                    float current_percent = Mathf.Clamp01(buf_time / duration);
                    currentValue.x = Mathf.Lerp(sourceValue.x, targetValue.x, current_percent);
                    currentValue.z = Mathf.Lerp(sourceValue.z, targetValue.z, current_percent);

                    currentValue.y = Mathf.Lerp(sourceValue.y, targetValue.y, current_percent);
                    if (isScale)
                    {
                        gTransform.localScale = currentValue;
                    }
                    else
                    {
                        // With rad 2 at the halfway point, sin(PI * 0.5) = 1 lifts y by 2; at 0
                        // and 1 the lift is zero, so the arc starts and ends on the straight path.
                        current_rad_height = rad_height * Mathf.Sin(Mathf.PI * current_percent);
                        currentValue.y = currentValue.y + current_rad_height;
                        gTransform.position = currentValue;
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
    public void addPositionMotion(Transform t, Vector3 targetPos, float fDuration, float rad = 0, EVENT_ELEMENT callback = null, object param = null)
    {
        // A null transform is ignored and no callback is queued.
        if (t != null)
        {
            m_lstPosMotion.Add(new MotionNode(t, targetPos, fDuration, callback, param, rad, false));
        }
    }

    public void addScaleMotion(Transform t, Vector3 targetScale, float fDuration, EVENT_ELEMENT callback = null, object param = null)
    {
        if (t != null)
        {
            // Scale motions pass a zero arc; the arc applies only to positions.
            m_lstPosMotion.Add(new MotionNode(t, targetScale, fDuration, callback, param, 0, true));
        }
    }



    #endregion

    private void updatePositionMotion()
    {
        if (m_lstPosMotion.Count > 0)
        {
            // Count is re-read each pass, so nodes removed or appended during the loop are
            // handled.
            for (int i = 0; i < m_lstPosMotion.Count; i++)
            {
                m_lstPosMotion[i].onUpdate();
                if (m_lstPosMotion[i].isOver == true)
                {
                    MotionNode node = m_lstPosMotion[i];
                    node.release();

                    m_lstPosMotion.RemoveAt(i);

                    // Stepping back after RemoveAt keeps the element that shifted into slot i from
                    // being skipped.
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
