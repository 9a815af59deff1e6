/*
 * Gives a character GameObject a child model named "avatar" and coordinates the helpers that act
 * on it: mark points, rendering, movement, animation and a collision capsule. Awake finds or
 * creates the model before handing it to the render, movement and animation helpers. Start then
 * builds the collider from avatarCapsule, choosing a CharacterController or a trigger
 * CapsuleCollider, and tells the movement helper how to drive. Resizing scales the model, its
 * effects and the capsule together, and setAvatarObject swaps the model and re-points the helpers
 * at the new one. Update forwards each frame to the movement helper and then the animation helper.
 */
using System;
using UnityEngine;

public class CAvatar : MonoBehaviour
{
    [HideInInspector]
    public GameObject character;

    [HideInInspector]
    public GameObject avatar;

    [HideInInspector]
    public Animation m_animation;

    private object m_Property = null;

    private Collider m_capsuleController = null;

    private string m_cfg_name = null;

    private AvatarCapsule m_sourceCapsule = null;

    public AvatarCapsule avatarCapsule = new AvatarCapsule();
    public AvatarMotion moveMotion = new AvatarMotion();
    public AvatarAnimation animationMotion = new AvatarAnimation();    
    public AvatarRender avatarRender = new AvatarRender();
    public AvatarMarkPoint avatarMarkPoint = new AvatarMarkPoint();

    public Animation animation { get { return m_animation; } }

    /// <summary>
    /// Built lazily: the first read creates the collider through initCapsuleController if Start has
    /// not yet done so. It stays null when capsuleType matches neither branch there, and then each
    /// read tries again.
    /// </summary>
    public Collider CapsuleController
    {
        get
        {
            if (m_capsuleController == null)
            {
                initCapsuleController();
            }

            return m_capsuleController;
        }
    }

    public object avatarProperty { get { return m_Property; } }
    public string cfg_name { get { return m_cfg_name; } set { m_cfg_name = value; } }

    public void setProperty(object param) { m_Property = param; }
    #region AvatarProperty

    /// <summary>
    /// m_sourceScale is the model's unscaled localScale and m_currentSize the factor applied to it,
    /// so after each applied resize localScale equals m_sourceScale * m_currentSize.
    /// </summary>
    Vector3 m_sourceScale = Vector3.one;
    float m_currentSize = 1.0f;
    Transform m_trans_avatar = null;
    Transform m_trans_character = null;

    /// <summary>
    /// 构造角色的组成
    /// </summary>
    public GameObject getAvatar()
    {
        // Each step fills only what is still null, so Awake and later callers can both call it.
        // The model is the direct child called "avatar"; when there is none, an empty one is
        // created under this object, so the component also works on a bare GameObject.
        if (character == null)
        {
            character = this.gameObject;
        }

        if (avatar == null)
        {
            Transform trans_avatar = this.gameObject.transform.FindChild("avatar");
            if (trans_avatar == null)
            {
                avatar = new GameObject("avatar");
                avatar.transform.parent = transform;
            }
            else
            {
                avatar = trans_avatar.gameObject;
            }
        }

        if (m_trans_avatar == null)
        {
            m_trans_avatar = avatar.transform;
        }

        if (m_trans_character == null)
        {
            m_trans_character = character.transform;
        }

        return avatar;
    }

    public void setSourceScale(Vector3 scale)
    {
        // Ignored until getAvatar has run. The x component doubles as the size factor passed to
        // reSizeAvatar, so a scale of (2,2,2) on a fresh avatar gives localScale (2,2,2) * 2 =
        // (4,4,4).
        if (avatar != null)
        {
            m_sourceScale = scale;
            reSizeAvatar(scale.x); 
        }
    }

    public float getSize()
    {
        return m_currentSize;
    }

    public bool getActive()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// 缩放size
    /// </summary>
    /// <param name="size"></param>
    public void reSizeAvatar(float size)
    {
        // Zero or negative sizes, and a size equal to the current one, are ignored. Example:
        // m_sourceScale (1,1,1) and size 1.5 give localScale (1.5,1.5,1.5), and the dimensions
        // from avatarCapsule.reSize(1.5) are copied onto whichever collider type was built.
        if (m_currentSize != size && size > 0)
        {
            m_currentSize = size;
            avatar.transform.localScale = m_sourceScale * size;

            avatarRender.reSizeAvatarEffect(size);

            // Reading CapsuleController builds the collider first, so a resize right after load
            // also sizes it.
            if (CapsuleController != null)
            {
                avatarCapsule.reSize(size);

                CapsuleCollider cc = m_capsuleController as CapsuleCollider;
                if (cc != null)
                {
                    cc.height = avatarCapsule.height;
                    cc.center = avatarCapsule.center;
                    cc.radius = avatarCapsule.radius;
                }
                else
                {
                    CharacterController ctrl = m_capsuleController as CharacterController;
                    if (ctrl != null)
                    {
                        ctrl.height = avatarCapsule.height;
                        ctrl.center = avatarCapsule.center;
                        ctrl.radius = avatarCapsule.radius;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs whenever the component or its object is disabled, and also before OnDestroy, so
    /// moveMotion is still set here when release later nulls it.
    /// </summary>
    void OnDisable()
    {
        moveMotion.reset();
    }

    public void reset()
    {
      
    }

    #endregion


    #region unity event

    /// <summary>
    /// Order matters: getAvatar must fill avatar and character before the helpers receive them, and
    /// initAnimationMotion reads the Animation from that avatar.
    /// </summary>
    void Awake()
    {
        getAvatar();

        avatarMarkPoint.AvatarObject = avatar;

        avatarRender.onAwake(avatar);

        initMoveMotion();

        initAnimationMotion();
    }

    /// <summary>
    /// Replaces the current model with gObj. The old avatar object is destroyed and its mark points dropped, and gObj is
    /// renamed "avatar" so that a later lookup by name finds it. A gObj without an Animation is
    /// still adopted.
    /// </summary>
    public void setAvatarObject(GameObject gObj)
    {
        if (gObj == null)
        {
            DebugConsole.LogError("CAvatar.setAvatarObject();Avater is null", 2, string.Empty, string.Empty);
            return;
        }

        Animation anim = gObj.GetComponent<Animation>();
        if (anim == null)
        {
            DebugConsole.LogError("CAvatar.setAvatarObject();Animation do not find", 2, string.Empty, string.Empty);
        }
        else
        {
            m_animation = anim;
            animationMotion.Animation = m_animation;
        }

        // character is set by getAvatar, so this needs Awake to have run. Destroy is deferred, so
        // the old model stays in the scene until the end of the frame.
        gObj.transform.parent = character.transform;
        gObj.transform.localPosition = Vector3.zero;

        Destroy(avatar);

        avatar = gObj;
        avatar.name = "avatar";
        m_trans_avatar = avatar.transform;
        avatarMarkPoint.AvatarObject = avatar;
        avatarMarkPoint.lstMarkPoint.Clear();
        avatarRender.onAwake(avatar);

        // When gObj had no Animation, m_animation and the animation helper keep the previous
        // model's Animation.
        moveMotion.avatar = avatar;

        animationMotion.onAwake();
    }

    void initMoveMotion()
    {
        moveMotion.avatar = avatar;
        moveMotion.character = character;

        moveMotion.onAwake();
    }

    void initAnimationMotion()
    {
        m_animation = avatar.GetComponent<Animation>();
        if (m_animation == null)
        {
            DebugConsole.LogError("CAvatar.onStart();can not find the Animation in avatar", 2, string.Empty, string.Empty);
        }

        animationMotion.Animation = m_animation;
        animationMotion.setEntity(this);
        animationMotion.onAwake();
    }

    void initCapsuleController()
    {
        // The first capsule values are copied once, before any resizing changes avatarCapsule, and
        // recorded as the base sizes that reSize scales from.
        if (m_sourceCapsule == null)
        {
            m_sourceCapsule = avatarCapsule.Copy();
            avatarCapsule.init(m_sourceCapsule.radius, m_sourceCapsule.height, m_sourceCapsule.boundRadius, m_sourceCapsule.center);
        }

        if (m_capsuleController == null)
        {
            // The collider is added to this object, not to the avatar child, so it survives
            // setAvatarObject.
            if (avatarCapsule.capsuleType == AvatarCapsule.CapsuleType.ControllerCapsule)
            {
                CharacterController characterController = gameObject.AddComponent<CharacterController>();
                characterController.height = avatarCapsule.height;
                characterController.center = avatarCapsule.center;
                characterController.radius = avatarCapsule.radius;

                moveMotion.characterController = characterController;
                moveMotion.MoveDriveType = AvatarMotion.EDRIVETYPE.EDRIVETYPE_CHARACTER;
                m_capsuleController = characterController;
                m_capsuleController.enabled = true;
            }
            else if (avatarCapsule.capsuleType == AvatarCapsule.CapsuleType.TransformCapsule)
            {
                CapsuleCollider capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
                capsuleCollider.height = avatarCapsule.height;
                capsuleCollider.center = avatarCapsule.center;
                capsuleCollider.radius = avatarCapsule.radius;
                capsuleCollider.isTrigger = true;

                moveMotion.MoveDriveType = AvatarMotion.EDRIVETYPE.EDRIVETYPE_TRANSFORM;
                m_capsuleController = capsuleCollider;
                m_capsuleController.enabled = true;
            }
        }
    }

    public void setCapsuleController(string cType)
    {
        // Enum.Parse is case-sensitive and throws for a name that is not a CapsuleType member.
        // Outside play mode only the type is stored, and Start or the getter builds the collider
        // later.
        avatarCapsule.capsuleType = (AvatarCapsule.CapsuleType)Enum.Parse(typeof(AvatarCapsule.CapsuleType), cType);
        if (Application.isPlaying)
        {
            if (m_capsuleController != null)
            {
                // DestroyImmediate makes the reference compare equal to null at once, which
                // initCapsuleController needs before it adds the replacement; a deferred Destroy
                // would leave it non-null until the end of the frame.
                DestroyImmediate(m_capsuleController);
            }

            initCapsuleController();
        }
    }

    /* 返回碰撞点 */
    public Vector3 getPosPoint()
    {
        // Uses the transform cached by getAvatar, so Awake must have run first; the same holds for
        // the other point and direction getters below.
        return this.m_trans_character.position;
    }

    /* 返回瞄准点 */
    public Vector3 getFocusPoint()
    {
        // The capsule center is added as a world offset, so the character's rotation does not turn
        // it.
        return avatarCapsule.center + m_trans_character.position;
    }

    /* 返回当前角色朝向 */
    public Vector3 getForward()
    {
        return m_trans_avatar.forward;
    }

    /* 返回当前角色的欧拉角 */
    public Vector3 getEulerPoint()
    {
        return m_trans_avatar.eulerAngles;
    }

    void Start()
    {
        initCapsuleController();

        avatarRender.onStart();

        animationMotion.onStart();
    }

    void Update()
    {
        moveMotion.onUpdate();
        animationMotion.onUpdate();
    }

    void OnDestroy()
    {
        release();
    }

    void release()
    {
        // Called from OnDestroy after OnDisable has already reset moveMotion; the helpers are
        // dropped so the destroyed component no longer holds them.
        avatarRender = null;

        m_animation = null;
        moveMotion = null;
        m_capsuleController = null;

        animationMotion = null;
    }

    public void removeCAvatar()
    {
        // Removes only this component, at the end of the frame; the character and avatar objects
        // stay.
        Destroy(this);
    }

    #endregion

}
