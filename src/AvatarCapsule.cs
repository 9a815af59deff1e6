/*
 * Keeps a capsule's size and centre together with the base values stored by init, so reSize scales
 * each dimension from those bases instead of from already scaled values. Copy carries both sets
 * and the scale, and the height getters read the current values.
 */
using UnityEngine;

[System.Serializable]
public class AvatarCapsule
{
    //胶囊体类型：
    /// <summary>
    /// 场景物理碰撞的胶囊
    /// </summary>
    [System.Serializable]
    public enum CapsuleType
    {
        //场景破坏，击中检测的胶囊
        ColliderCapsule = 0,

        //走动的胶囊
        ControllerCapsule,

        //触发器胶囊，直接移动transform
        TransformCapsule
    }

    //系统表：胶囊体表格需要记录生物是否动态随之变大/普通小怪的数值胶囊
    public CapsuleType capsuleType;
    
    //////////////////////////////////////////////////////////////////////////
    //胶囊尺寸可以通过设计器修改可能来源于每个小怪身上的attribute参数表（可以存储表象的size系统数值
    public Vector3 center = Vector3.zero;
    public float radius = 0.5f;
    public float height = 1;
    public float boundRadius = 0.5f;
    //可能小怪会随着等级成长，那么胶囊体会随着等级成长
    //有可能随着等级发生变化的值记录下
    private float m_size = 1;
    /// <summary>
    /// Base values set by init; reSize multiplies these, so repeated resizes never compound.
    /// </summary>
    private float m_source_radius = 0.5f;
    private float m_source_boundRadius=0.5f;
    private float m_source_height = 0.5f;
    private Vector3 m_source_center = Vector3.zero;

    public void init(float rad,float heig,float bRad,Vector3 cent)
    {
        radius = rad;
        height = heig;
        boundRadius = bRad;
        center = cent;

        m_source_radius = radius;
        m_source_height = height;
        m_source_boundRadius = boundRadius;
        m_source_center =center;
    }

    /// <summary>
    /// The copy carries the base values and the scale, so it resizes as the original does.
    /// </summary>
    public AvatarCapsule Copy()
    {
        return new AvatarCapsule()
        {
            capsuleType = capsuleType,
            center = center,
            radius = radius,
            height = height,
            boundRadius = boundRadius,
            m_size = m_size,
            m_source_radius = m_source_radius,
            m_source_boundRadius = m_source_boundRadius,
            m_source_height = m_source_height,
            m_source_center = m_source_center,
        };
    }

    //胶囊根据身材比例缩放，当然是从记录数据上进行缩放。
    public void reSize(float r_size)
    {
        // An exact float comparison; asking for the current scale again changes nothing.
        if (this.m_size == r_size)
            return;

        m_size = r_size;

        // Source radius 0.5 at size 2 gives radius 1, and going back to size 1 restores 0.5.
        radius = m_size * m_source_radius;
        height = m_size * m_source_height;
        boundRadius = m_size * m_source_boundRadius;
        center = m_size * m_source_center;
    }

    //头顶位置坐标
    public float getTopHeight()
    {
        // Top is half the height above the centre: height 2 with centre y 1 gives 2.
        return height * 0.5f + center.y;
    }

    //腰部位置坐标
    public float getCenterHeight()
    {
        return center.y;
    }
}
