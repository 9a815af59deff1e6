/*
 * Computes two square formations of world positions, one on each side of this object's transform,
 * for placing units in battle. updateArrayVec fills m_arrayVecA ahead along transform.forward and
 * m_arrayVecB behind it, and stores the facing angles and centre points. Awake allocates the
 * arrays and runs it once; moveToLocalGrid and resetGrid run it again after the transform moves.
 * getAPos and getBPos only read those arrays, so they reflect the transform as it was at the last
 * update. OnDrawGizmos repeats the same layout maths to draw it in the editor without storing
 * anything.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 对战时玩家角色摆放点坐标
/// </summary>
public class CBattleGrid : MonoBehaviour {
    #region member
    /// <summary>
    /// Set by the first grid whose Awake runs, or by getInstance when none exists; a later grid
    /// never replaces it.
    /// </summary>
    private static CBattleGrid g_instance;
    /// <summary>
    /// 行列数量
    /// </summary>
    public int m_fieldSize = 3;
    /// <summary>
    /// 玩家对齐点偏画原点距离中心点
    /// </summary>
    public float m_alignpoint_offset = 1f;
    /// <summary>
    /// 单位距离
    /// </summary>
    public float m_unitSize = 1.5f;
    /// <summary>
    /// 中心画原点距离玩家位置
    /// </summary>
    public float m_halfDisance = 1.8f;
    /// <summary>
    /// 玩家A排偏量
    /// </summary>
    public float m_row_offset = 0.0f;
    /// <summary>
    /// 玩家A列间隔偏量
    /// </summary>
    public float m_spacing_offset = 0.0f;
    /// <summary>
    /// 列向左位移
    /// </summary>
    public float m_A_spacing_offset = 0.2f;
    /// <summary>
    /// 列向右位移
    /// </summary>
    public float m_B_spacing_offset = 0.2f;

    /// <summary>
    /// 前后排间行距e
    /// </summary>
    public float m_A_row_offset = 0.0f;
    /// <summary>
    /// 后前排间行距
    /// </summary>
    public float m_B_row_offset = -0.0f;
    /// <summary>
    /// 前排偏离中心列的位移
    /// </summary>
    public float m_A_line_offset = 0.4f;
    /// <summary>
    /// 后排偏离中心列的位移
    /// </summary>
    public float m_B_line_offset = -0.4f;
    
    private GameObject[] m_markGrid;
    /// <summary>
    /// Anchor objects collected by loadGridInScene; moveToLocalGrid chooses one of them to snap the
    /// grid to.
    /// </summary>
    private List<GameObject> m_lstGrid = new List<GameObject>();

    //队列A
    Vector3[,] m_arrayVecA;
    //列队B
    Vector3[,] m_arrayVecB;
    //中心点 A
    Vector3 m_centerPointA = Vector3.zero;
    //中心点 B
    Vector3 m_centerPointB = Vector3.zero;
    /// <summary>
    /// Filled by updateArrayVec to face -forward, so units on side A, which stand ahead of the
    /// origin, look back toward side B.
    /// </summary>
    Vector3 m_eularA;
    Vector3 m_eularB;
    /// <summary>
    /// Created in Awake; setBattleAtHeight and setBattleAtPos use it directly, so they need Awake
    /// to have run first.
    /// </summary>
    GameObject battleLookAtPoint;

    public Vector3 Center
    {
        get { return this.gameObject.transform.position; }
    }
    public Vector3 CenterPointA
    {
        get { return m_centerPointA; }
    }
    public Vector3 CenterPointB
    {
        get { return m_centerPointB; }
    }
    public Vector3[,] PosGroudA
    {
        get { return m_arrayVecA; }
    }
    public Vector3[,] PosGroudB
    {
        get { return m_arrayVecB; }
    }
    public Vector3 EularA
    {
        get { return m_eularA; }
    }
    public Vector3 EularB
    {
        get { return m_eularB; }
    }
    /// <summary>
    /// Matches m_eularA, just as ForwardB matches m_eularB.
    /// </summary>
    public Vector3 ForwardA
    {
        get { return -transform.forward; }
    }
    public Vector3 ForwardB
    {
        get { return transform.forward; }
    }
    public GameObject LookAtPoint
    {
        get { return this.battleLookAtPoint; }
    }
    public float HalfDistance {
        get { return m_halfDisance; }
    }
    #endregion
    #region functions

    public static CBattleGrid getInstance()
    {
        // Lazily creates a bare object when no grid is in the scene, so inspector values are the
        // field defaults.
        if (g_instance == null)
        {
            GameObject obj = new GameObject("CBattleGrid");
            // For an active object, AddComponent runs Awake at once, so the returned grid already
            // has its arrays and positions.
            g_instance = obj.AddComponent<CBattleGrid>();
        }
        return g_instance;
    }
    // Use this for initialization
    void Awake () {
        // A grid placed in the scene is the instance, with its configured values.
        if (g_instance == null)
        {
            g_instance = this;
        }
        if (battleLookAtPoint == null)
        {
            battleLookAtPoint = new GameObject("BattleLookAtPoint");
        }
        // The arrays are sized from m_fieldSize only here, and updateArrayVec loops over
        // m_fieldSize, so the value has to stay the same after Awake.
        m_arrayVecA = new Vector3[m_fieldSize, m_fieldSize];
        m_arrayVecB = new Vector3[m_fieldSize, m_fieldSize];
        updateArrayVec();
    }
    /// <summary>
    /// 设置角色摆放偏移高度 
    /// </summary>
    public void setBattleAtHeight(float height = 0)
    {
        // Only y is replaced and x and z are kept; with the default argument the point drops to
        // height 0.
        Vector3 pos = battleLookAtPoint.transform.position;
        battleLookAtPoint.transform.position = new Vector3(pos.x, height, pos.z);
    }
    public void setBattleAtPos(Vector3 vec)
    {
        battleLookAtPoint.transform.position = vec;
    }
    public void setTo(Vector3 pos,Vector3 eul)
    {
        this.gameObject.transform.position = pos;
        this.gameObject.transform.eulerAngles = eul;
    }
    /// <summary>
    /// Coordinates outside 0..m_fieldSize-1 return slot [0,0] instead of throwing; with size 3,
    /// (3,0) gives [0,0].
    /// </summary>
    public Vector3 getAPos(int px,int py)
    {
        if (px > -1 && px < m_fieldSize && py > -1 && py < m_fieldSize)
        {
            return m_arrayVecA[px, py];
        }
        return m_arrayVecA[0, 0];
    }
    /// <summary>
    /// Index is row-major: with size 3, index 5 gives px 1 and py 2. A negative index or one of 9
    /// or more falls back to [0,0].
    /// </summary>
    public Vector3 getAPos(int index)
    {
        if (index < m_fieldSize * m_fieldSize && index >= 0)
        {
            int px = index / m_fieldSize;
            int py = index % m_fieldSize;
            return m_arrayVecA[px, py];
        }
        return m_arrayVecA[0, 0];
    }
    public Vector3 getBPos(int px, int py)
    {
        if (px > -1 && px < m_fieldSize && py > -1 && py < m_fieldSize)
        {
            return m_arrayVecB[px, py];
        }
        return m_arrayVecB[0, 0];
    }
    public Vector3 getBPos(int index)
    {
        if (index < m_fieldSize * m_fieldSize && index >= 0)
        {
            int px = index / m_fieldSize;
            int py = index % m_fieldSize;

            return m_arrayVecB[px, py];
        }
        return m_arrayVecB[0, 0];
    }
    /// <summary>
    /// Only direct children named exactly "battleGrid" are collected, not deeper descendants. A
    /// null scene returns before the Clear, so the earlier list is kept.
    /// </summary>
    public void loadGridInScene(GameObject scene)
    {
        if (scene == null)
        {
            return;
        }
        m_lstGrid.Clear();
        for (int i = 0; i < scene.transform.childCount; i++)
        {
            if (scene.transform.GetChild(i).name == "battleGrid")
            {
                m_lstGrid.Add(scene.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Snaps position and rotation to the anchor nearest `from`. Because the comparison is strict,
    /// a tie keeps the earlier anchor. With no anchors the grid goes to the origin with zero
    /// rotation. Positions are recomputed in every case.
    /// </summary>
    public void moveToLocalGrid(Vector3 from)
    {
        if (m_lstGrid.Count == 1)
        {
            this.gameObject.transform.position = m_lstGrid[0].transform.position;
            this.gameObject.transform.eulerAngles = m_lstGrid[0].transform.eulerAngles;
        }
        else if (m_lstGrid.Count > 0)
        {
            float disMin = Vector3.Distance(m_lstGrid[0].transform.position, from);
            float distance = 0f;
            GameObject minGrid = m_lstGrid[0];
            for (int i = 1; i < m_lstGrid.Count; i++)
            {
                distance = Vector3.Distance(m_lstGrid[i].transform.position, from);
                if (distance < disMin)
                {
                    minGrid = m_lstGrid[i];
                    disMin = distance;
                }
            }
            this.gameObject.transform.position = minGrid.transform.position;
            this.gameObject.transform.eulerAngles = minGrid.transform.eulerAngles;
        }
        else {
            this.gameObject.transform.position = Vector3.zero;
            this.gameObject.transform.eulerAngles = Vector3.zero;
        }
        updateArrayVec();
    }

    /// <summary>
    /// 重置地板体
    /// </summary>
    public void resetGrid()
    {
        updateArrayVec();
    }
    /// <summary>
    /// 更新玩家摆位坐标
    /// </summary>
    public void updateArrayVec()
    {
        // Both angles come from the grid's own forward axis, so any pitch in the transform carries
        // over into the units' facing.
        m_eularA = Quaternion.LookRotation(-transform.forward).eulerAngles;
        m_eularB = Quaternion.LookRotation(transform.forward).eulerAngles;

        // Half the span of a row with no spacing offsets: with size 3 and unit 1.5 this is 1.5.
        // Column j then sits at j*(1.5+0.2)-1.5 along right, giving -1.5, 0.2 and 1.9.
        float offset = (m_fieldSize - 1)  * m_unitSize/2;
        m_centerPointA = transform.forward * m_alignpoint_offset + transform.position;
        // Row 0 of side A starts m_halfDisance (1.8) ahead of the origin, and each later row is a
        // further m_unitSize + m_B_row_offset forward.
        Vector3 posBeginA = transform.forward * m_halfDisance + transform.position;
        for (int i = 0; i < m_fieldSize; i++)
        {
            for (int j = 0; j < m_fieldSize; j++)
            {
                // Side A is built from the B-named offsets. The last term moves row i sideways by
                // m_unitSize*i*m_B_line_offset: with the defaults, row 1 moves -0.6 along right
                // and row 2 moves -1.2.
                Vector3 point = posBeginA + transform.right * (m_unitSize+m_B_spacing_offset) * j + transform.forward * i * (m_unitSize + m_B_row_offset) - offset*transform.right +
                    transform.right*m_unitSize * i * m_B_line_offset ;
                m_arrayVecA[i, j] = point;
            }
        }
        Vector3 posBeginB = -transform.forward * m_halfDisance + transform.position;
        m_centerPointB = -transform.forward * m_alignpoint_offset + transform.position;
        for (int i = 0; i < m_fieldSize; i++)
        {
            for (int j = 0; j < m_fieldSize; j++)
            {
                // Mirrors side A backwards and uses the A-named offsets; the line term is
                // subtracted. With m_A_line_offset 0.4, row 1 also moves -0.6 along right, so with
                // the defaults both sides stagger the same way in world space.
                Vector3 point =posBeginB +transform.right * (m_unitSize + m_A_spacing_offset) * j - transform.forward * i * (m_unitSize + m_A_row_offset) - offset*transform.right-
                    transform.right * m_unitSize * i * m_A_line_offset;
                m_arrayVecB[i,j] = point;
            }
        }
    }

    #region Gizmos
    /// <summary>
    /// Draws the layout from the current transform, so it can be shown in the editor before Awake.
    /// White marks the origin, filled spheres mark the two centre points and blue marks slot [0,0]
    /// on each side. The point formulas must be kept the same as the ones in updateArrayVec.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(this.transform.position, 0.1f);
        Gizmos.color = Color.red;
        float offset = (m_fieldSize - 1) * m_unitSize / 2;
        Vector3 centerPoint = transform.forward * m_alignpoint_offset + transform.position;
        Vector3 posBeginA = transform.forward * m_halfDisance + transform.position;
        Gizmos.DrawSphere(centerPoint, 0.25f);
        for (int i = 0; i < m_fieldSize; i++)
        {
            for (int j = 0; j < m_fieldSize; j++)
            {
                if (j == 0 && i == 0)
                {
                    Gizmos.color = Color.blue;
                }
                else {
                    Gizmos.color = Color.green;
                }
                Vector3 point = posBeginA + transform.right * (m_unitSize+m_B_spacing_offset) * j + transform.forward * i * (m_unitSize+m_B_row_offset) - offset*transform.right + transform.right * m_unitSize * i * m_B_line_offset;
                Gizmos.DrawWireSphere(point, 0.15f);
            }
        }
        Vector3 posBeginB = -transform.forward * m_halfDisance + transform.position;
        Gizmos.color = Color.green;
        Vector3 centerPoint2 = -transform.forward * m_alignpoint_offset + transform.position;
        Gizmos.DrawSphere(centerPoint2, 0.25f);
        for (int i = 0; i < m_fieldSize; i++)
        {
            for (int j = 0; j < m_fieldSize; j++)
            {
                if (j == 0 && i == 0)
                {
                    Gizmos.color = Color.blue;
                }
                else {
                    Gizmos.color = Color.red;
                }
                Vector3 point = posBeginB + transform.right * (m_unitSize+ m_A_spacing_offset) * j - transform.forward * i * (m_unitSize + m_A_row_offset) - offset*transform.right - transform.right * m_unitSize * i * m_A_line_offset;
                Gizmos.DrawWireSphere(point, 0.15f);
            }
        }
    }
    #endregion
    #endregion
}
