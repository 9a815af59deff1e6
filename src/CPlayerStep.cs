/*
 * Samples the current avatar's position while it moves and sends the positions in batches to
 * CMessageTranslator under m_strLuaEventID. onUpdate must be called every frame by its owner. It
 * adds a point each time the time buffer goes past m_fTimeDeltaPreStep and sends once
 * m_fStepCountPreSend points have gathered. When the avatar stops, one last list holding only the
 * stop position is sent and the CNavigationPath object is moved to the avatar. setAvatar resets
 * the sampling state, and release drops the references so onUpdate returns early.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerStep
{
    //是否开启数据步点记录
    public bool IsActive = true;
    /// <summary>
    /// 步点保存时间（秒）
    /// </summary>
    public float m_fTimeDeltaPreStep = 0.25f;
    /// <summary>
    /// 每次发送数据步点量（个）
    /// </summary>
    public float m_fStepCountPreSend = 2f;
    /// <summary>
    /// 消息回调ID
    /// </summary>
    public string m_strLuaEventID = "GW_PLAYER_MOVE";
    /// <summary>
    /// 是否停止
    /// </summary>
    bool m_bLastStep = false;
    /// <summary>
    /// 时间步长缓存器
    /// </summary>
    float m_fTimeDeltaBuf = 0f;
    /// <summary>
    /// 步点容器
    /// </summary>
    List<Vector3> m_lstStep = new List<Vector3>();
    /// <summary>
    /// 保持角色数据引用
    /// </summary>
    CAvatar m_Avatar;
    /// <summary>
    /// 保持角色变换矩阵引用
    /// </summary>
    Transform m_Transform;
    
    private static CPlayerStep g_instance;

    public static CPlayerStep getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CPlayerStep();
        }
        return g_instance;
    }
    /// <summary>
    /// 角色数据载入
    /// </summary>
    /// <param name="avatar"></param>
    public void setAvatar(CAvatar avatar)
    {
        if (avatar != null)
        {
            m_Avatar = avatar;
            m_Transform = m_Avatar.gameObject.transform;
            m_bLastStep = false;
            m_lstStep.Clear();
            m_fTimeDeltaBuf = 0.0f;
        }
        else
        {
            DebugConsole.LogError("CPlayerStep.setAvatar():Avatar is Null", 2, string.Empty, string.Empty);
        }
    }
    /// <summary>
    /// 帧刷新
    /// </summary>
    public void onUpdate()
    {
        if (IsActive)
        {
            if (m_Avatar == null)
            {
                return;
            }
            //非停止状态
            if (!m_Avatar.moveMotion.IsMoveStop)
            {
                // An avatar that has fallen below y = -1 is put back at height 0, keeping x and z.
                if (m_Avatar.transform.position.y < -1)
                {
                    m_Avatar.transform.position = new Vector3(m_Avatar.transform.position.x, 0, m_Avatar.transform.position.z);
                }
                // Marks that a final stop message is still owed once movement ends.
                m_bLastStep = true;
                // The frame that records a point does not add its deltaTime. At 60 fps a point is
                // added about every 16 frames, a little over 0.25 s, and with 2 points per send a
                // batch goes out roughly every half second.
                if (m_fTimeDeltaBuf > m_fTimeDeltaPreStep)
                {
                    m_lstStep.Add(m_Transform.position);
                    m_fTimeDeltaBuf = 0;
                }
                else
                {
                    m_fTimeDeltaBuf += Time.deltaTime;
                }
                if (m_lstStep.Count >= m_fStepCountPreSend)
                {
                    CMessageTranslator.getInstance().passToNet(m_strLuaEventID, m_lstStep);
                    // A new list is made instead of clearing, so the list that was passed on is
                    // not changed afterwards.
                    m_lstStep = new List<Vector3>();
                }
            }
            else
            {
                //停止状态
                if (m_bLastStep)
                {
                    // Points not yet sent are dropped; the stop message holds only the final
                    // position.
                    m_lstStep.Clear();
                    m_lstStep.Add(m_Transform.position);
                    CMessageTranslator.getInstance().passToNet(m_strLuaEventID, m_lstStep);
                    CNavigationPath.getInstance().transform.position = m_Avatar.transform.position;
                    m_lstStep = new List<Vector3>();
                    m_bLastStep = false;
                }
            }
        }
    }
    /// <summary>
    /// 释放角色数据引用
    /// </summary>
    public void release()
    {
        m_Avatar = null;
        m_Transform = null;
    }
}
