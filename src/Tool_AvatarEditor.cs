/*
 * Drives an in-editor preview of one CAvatar. OnGUI draws buttons that list and play its
 * animations and reset it, and can spawn a cloned doll as a hit target at a distance set by a
 * slider. animationEvent is the entry point for animation event strings: it dispatches on the
 * event type to load and place effects, play sounds, shake or animate the camera, change time
 * scale or render queue, and move the avatar or the doll. Multi-step events chain through
 * callbacks. A rush returns the avatar to its start through callback_rush_over and the run
 * callbacks. A flash hides, teleports and restores the avatar through a timed coroutine.
 * avatarDoll, source_pos and efx_flash carry state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

public class Tool_AvatarEditor:MonoBehaviour
{
    /// <summary>
    /// Static handle to the first instance that runs Awake; later instances leave it unchanged.
    /// </summary>
    public static Tool_AvatarEditor Instance;
    public CAvatar avatar;
    private List<CAvatar> avatarDolls =new List<CAvatar>();
    /// <summary>
    /// Last avatar seen by OnGUI. When it differs from avatar, refresh runs so that count follows
    /// the new avatar's animation list.
    /// </summary>
    private CAvatar preAvatar;
    /// <summary>
    /// Number of animation buttons OnGUI draws; only refresh sets it, from lstAniamtion.Count.
    /// </summary>
    private int count;
    /// <summary>
    /// Slider value from 0 to 10 for the doll's extra distance. pre_distance holds the last applied
    /// value, so the doll moves only when the slider changes.
    /// </summary>
    private float distance=1.0f;
    private float pre_distance = 1.0f;
    private Vector3 offset = new Vector3(0, 0, 0);
    /// <summary>
    /// Start position saved when a rush ends, so the avatar can run back to it.
    /// </summary>
    private Vector3 source_pos = Vector3.zero;
    /// <summary>
    /// Effect name from the last Anim_Flash event, reused by both flash callbacks.
    /// </summary>
    private string efx_flash =string.Empty;

    private CAvatar avatarDoll;
    /// <summary>
    /// True while a doll clone exists; the show-target button toggles it.
    /// </summary>
    private bool isShowDoll = false;
    /// <summary>
    /// Set after the avatar is first moved to center, so Update places it only once.
    /// </summary>
    private bool m_bPosInit = false;

    public GameObject center;
    private TCameraController tCamera;
    
    /// <summary>
    /// Teleport destination computed by the Anim_Flash branch.
    /// </summary>
    private Vector3 t_pos ;
	void Awake()
	{
        if (Instance == null)
        {
            Instance = this;
        }

        if (center == null)
        {
            center = new GameObject("center");
        }
        // center is what the camera looks at and where the avatar is reset to; it sits at the
        // world origin.
        center.transform.position = Vector3.zero;

        tCamera = TCameraController.getInstance();
        // Clears both camera lock flags and aims the camera at center.
        tCamera.lockRaw = false;
        tCamera.lockRot = false;
        tCamera.setTargetLookAt(this.center);
	}
    // Use this for initialization
    void Start () {
        // Loads the camera animation prefab by asset path and hands its Animation to
        // CCameraMotion, which Anim_Camera events later use.
        GameObject gcam = Resources.LoadAssetAtPath<GameObject>("Assets/AssetProject/Editor/PrefabBundles/anim/anim_camera.prefab");
        CCameraMotion.getInstance().setAnimation(gcam.GetComponent<Animation>());
        if (avatar != null)
        {
            // Render queue 3000 is the same value Anim_Mask sets after playing a view mask.
            Tool_AvatarEditor.Instance.avatar.avatarRender.setRenderQueue(3000);
        }
	}

    // Update is called once per frame
    void Update()
    {
        if (center == null)
        {
            center = new GameObject("center");
        }
        // avatar may be assigned after Awake, so it is placed here on the first frame it is
        // non-null.
        if (avatar != null && !m_bPosInit)
        {
            avatar.gameObject.transform.position = center.transform.position;
            m_bPosInit = true;
        }
    }

    void OnGUI()
    {
        if (avatar == null) return;
        if (tCamera != null && tCamera.targetLookAt == null)
        {
        }

        // Detects a newly assigned avatar by reference comparison and updates the button count
        // before anything is drawn.
        if (preAvatar != avatar)
        {
            refresh();
            preAvatar = avatar;

        }

        if (GUI.Button(new Rect(1, 1,120, 25), "刷新"))
        {
            refresh();
        }

        // Reset moves the avatar back to center and sets its desired Y angle to 0, with 0 as the
        // second argument.
        if (GUI.Button(new Rect(1, 26, 120, 25), "重置") && avatar != null)
        {
            avatar.transform.position = center.transform.position;
            avatar.moveMotion.setAngleDesireY(0, 0);
        }
        if (GUI.Button(new Rect(125, 1, 120, 25), "显示受击者"))
        {
            // Toggle: destroys the existing doll, or clones the current avatar and turns the clone
            // opposite to the avatar's forward, passing 0.15.
            if (isShowDoll == true)
            {
                GameObject.Destroy(avatarDoll.gameObject);
                isShowDoll = false;
            }
            else
            {
                
            // Instantiate copies the avatar's whole GameObject, so the doll starts where the
            // avatar stands and carries the same components.
            GameObject dollObject = (GameObject)GameObject.Instantiate(avatar.gameObject);
            avatarDoll = dollObject.GetComponent<CAvatar>();
            avatarDoll.transform.position += Vector3.zero;
            avatarDoll.moveMotion.setTurn(-avatar.avatar.transform.forward, 0.15f);
            isShowDoll = true;
            }
        }

        if (isShowDoll)
        {
            distance= GUI.HorizontalSlider(new Rect(300, 1, 100, 25), distance, 0, 10);

            if (avatarDoll != null && pre_distance!=distance)
            {
                // The doll is placed along the avatar's forward, measured from the world origin:
                // two capsule radii plus the slider distance. For example, radius 0.5 and distance
                // 3 give 2*0.5 + 3 = 4 units.
                avatarDoll.transform.position = avatar.avatar.transform.forward * 2 * avatar.avatarCapsule.boundRadius+avatar.avatar.transform.forward*distance;
                pre_distance = distance;
            }
        }

        // One button per animation, stacked 30 pixels apart from y=60. The third (i=2) sits at
        // y=120, and clicking it plays that animation by name with true.
        for (int i = 0; i < count; i++)
        {
            if (GUI.Button(new Rect(1, 60 + 30 * i, 200, 25), "动作: " + avatar.animationMotion.lstAniamtion[i].name))
            {
                avatar.animationMotion.play(avatar.animationMotion.lstAniamtion[i].name, true);
            }
        }
    }

    /// <summary>
    /// Runs on avatar change and from the refresh button; it does nothing while avatar is null.
    /// </summary>
    void refresh()
    {
        if (avatar != null)
        {
            count = avatar.animationMotion.lstAniamtion.Count;
        }
    }

    //播放操作特效
    void callback_dip(System.Object param)
    {
        // Called by CMotion when an Anim_Dip effect reaches the doll. param is the two-element
        // array built there: an effect name, then "1" for the doll's position point or "2" for its
        // focus point. The shake and hurt animation run even if the effect fails to load.
        if (param != null)
        {
            string[] arrs = (string[])param;

            FXController fx = loadEfx(arrs[0]);
            if (avatarDoll != null)
            {
                if (fx != null)
                {
                    if (arrs[1] == "1")
                    {
                        fx.play(avatarDoll.getPosPoint());
                    }
                    else if (arrs[1] == "2")
                    {
                        fx.play(avatarDoll.getFocusPoint());
                    }
                }
                CCameraMotion.getInstance().setShakeMotion(0.2f, 0.02f, 0.02f);
                avatarDoll.animationMotion.play("hurt", true);
            }
        }
    }



    void callback_dip_op(System.Object param)
    {
        // Counterpart for Anim_Dip_Op: when the effect arrives back at the avatar, it plays the
        // second effect at the avatar's position ("1") or focus ("2"). It still needs a doll to
        // exist.
        if (param != null)
        {
            string[] arrs = (string[])param;

            FXController fx = loadEfx(arrs[0]);
            if (avatarDoll != null&&fx!=null)
            {
                if (arrs[1] == "1")
                {
                    fx.play(avatar.getPosPoint());
                }
                else if (arrs[1] == "2")
                {
                    fx.play(avatar.getFocusPoint());
                }
            }
        }
    }


    /// <summary>
    /// CBattleAction.getAiPosition
    /// 获得AI的坐标；
    /// 
    /// @param cAvatar 施放技能者
    /// @param tAvatar 受击者
    /// @param t 时间参数
    /// 
    /// @return Vector3
    /// </summary>
    public Vector3 getActionPosition(CAvatar cAvatar, CAvatar tAvatar, float t=1.0f)
    {
        if (cAvatar == null || tAvatar == null)
        {
            DebugConsole.LogError("CBattleAction.getActionPosition(); param is null");
            return Vector3.zero;
        }

        // Clamping t to 0..1 keeps the result between the caster and the point where the two
        // capsules touch.
        t = Mathf.Clamp01(t);

        Vector3 direction = tAvatar.character.transform.position - cAvatar.character.transform.position;
        direction = direction.normalized;
        float dis = Vector3.Distance(tAvatar.character.transform.position, cAvatar.character.transform.position);
        // Moves from the caster toward the target by t times the gap between capsule surfaces.
        // With centers 5 apart, radii 0.5 each and t=1, that is 5-0.5-0.5 = 4 units, so the caster
        // stops touching the target. If both share a position, the normalized direction is zero
        // and the caster's position is returned.
        Vector3 tpos = cAvatar.character.transform.position + t * direction * (dis - cAvatar.avatarCapsule.boundRadius - tAvatar.avatarCapsule.boundRadius);
        return tpos;
    }

    void callback_run_over(System.Object e)
    {
        // Last step of the rush chain: after running back, the avatar turns to Y angle 0 with 0.15
        // and plays idle.
        avatar.moveMotion.setAngleDesireY(0, 0.15f);
        avatar.animationMotion.play("idle", true);
    }
    void callback_run_to_source_pos(System.Object pos)
    {

        // Runs to the saved start position and calls callback_run_over on arrival.
        avatar.moveMotion.setRunPoint(source_pos, new EVENT_ELEMENT(callback_run_over));
        avatar.animationMotion.play("run", true);
    }

    void callback_rush_over(System.Object pos)
    {
        // Receives the start position passed to addPositionMotion by Anim_Rush, stores it, and
        // defers the run back until the current animation finishes.
        source_pos = (Vector3)pos;
        avatar.animationMotion.setCurrentAnimationCallBack(new EVENT_ELEMENT(callback_run_to_source_pos));      
    }

    FXController loadEfx(string name)
    {
        // Returns null for a null or empty name; callers must null-check the result.
        if (name == string.Empty || name == null) return null;
        // The prefab under the editor efx folder is instantiated. If it is missing, the object
        // CResourceDefault creates is used directly. Both paths add DisableDestory.
        GameObject efx = Resources.LoadAssetAtPath<GameObject>("Assets/AssetProject/Editor/PrefabBundles/efx/"+name + ".prefab");
        if (efx == null)
        {
            efx = CResourceDefault.getInstance().createEffect(name);
            if (efx == null) return null;
            efx.AddComponent<DisableDestory>();
            return efx.GetComponent<FXController>();
        }
        GameObject g = (GameObject)GameObject.Instantiate(efx);
        g.AddComponent<DisableDestory>();
        return g.GetComponent<FXController>();
    }

    /// <summary>
    /// 根据参数转换效果位置
    /// </summary>
    /// <param name="ava"></param>
    /// <param name="target"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    Vector3 getEfxPos(CAvatar ava, CAvatar target, string param)
    {
        //target == null 意味着预览动作
        ///本体位置
        if (param == "1")
        {
            // With no target, codes "1" and "2" use a point 1.5 units ahead of ava along the
            // edited avatar's forward, at ground position or at focus height.
            if (target == null)
            {
                return ava.character.transform.position + avatar.avatar.transform.forward * 1.5f;
            }
            return target.character.transform.position;
        }
        //本体位置高度
        else if (param == "2")
        {
            if (target == null)
            {
                return ava.getFocusPoint() + avatar.avatar.transform.forward * 1.5f;
            }
            return target.getFocusPoint();
        }
        //自身位置
        else if (param == "3")
        {
            // Code "3" always uses ava itself; any other code, including null, falls through to
            // ava's focus point.
            return ava.character.transform.position;
        }

        //自身位置高度
        return ava.getFocusPoint();
    }

    public void animationEvent(string eType,string tParams)
    {
        if (tParams == null)
        {
            return;
        }
        // tParams is ';'-separated, and its layout depends on eType. points, with empty entries
        // removed, serves the sound, camera, flash and chain branches; other branches read a fixed
        // field count through StringToCountArray. Unknown types do nothing.
        string[] points = tParams.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        //特效事件
        if (eType == "Anim_Efx")
        {
            // Two fields: an effect name and a getEfxPos position code. The effect takes the
            // avatar's Euler angles.
            string[] s = CDataTranslator.StringToCountArray(tParams, 2, ';');
            FXController fx = loadEfx(s[0]);
            if (fx != null)
            {
                fx.play(getEfxPos(avatar, avatarDoll, s[1]), this.avatar.transform.eulerAngles);
            }
            else
            {
                Debug.Log("找不到特效文件: "+s[0]);
            }
        }
        //声音事件
        else if (eType == "Anim_Sound")
        {
            if (points != null)
            {
                // Each token is a sound prefab name. A missing prefab or a missing SoundPlayer
                // only logs, and the loop moves on to the next name.
                for (int i = 0; i < points.Length; i++)
                {
                    //通过编辑器读取按个技能的配置文件中配置声音文件名
                    GameObject sound = Resources.LoadAssetAtPath<GameObject>("Assets/AssetProject/Editor/PrefabBundles/wav/"+points[i] + ".prefab");
                    if (sound != null)
                    {
                        GameObject g = (GameObject)GameObject.Instantiate(sound);
                        g.AddComponent<DisableDestory>();
                        SoundPlayer soundp = g.GetComponent<SoundPlayer>();
                        if (soundp != null)
                        {
                            ///播放声音
                            soundp.play();
                        }
                        else
                        {
                            Debug.Log("找不到声音组件: " + points[i]);
                        }
                    }
                    else
                    {
                        Debug.Log("找不到声音文件: "+points[i]);
                    }
                }
            }
        }
        //播放碰撞特效
        else if (eType == "Anim_Hit")
        {
            //播放受击者动作
            if (avatarDoll != null)
            {
                // Hit plays hurt on the doll, then the effect at the position code, then a fixed
                // camera shake.
                avatarDoll.animationMotion.play("hurt", true);
            }

            
            string[] s = CDataTranslator.StringToCountArray(tParams, 2, ';');
            FXController fx = loadEfx(s[0]);
            if (fx != null)
            {
                fx.play(getEfxPos(avatar, avatarDoll, s[1]), this.avatar.transform.eulerAngles);
            }
            else
            {
                Debug.Log("找不到特效文件: "+s[0]);
            }
            CCameraMotion.getInstance().setShakeMotion(0.2f, 0.02f, 0.02f);
        }
        //操作特效
        else if (eType == "Anim_Dip")
        {
            // Five fields: floats at 0 and 4 for addPositionMotion, the travelling effect name at
            // 1, and the effect name and position code at 2 and 3 that callback_dip receives on
            // arrival.
            string[] arrs = CDataTranslator.StringToCountArray(tParams, 5, ';');
            FXController fx = loadEfx(arrs[1]);

            if (fx != null)
            {
                // Starts at the avatar's mark_firepoint. With a doll, it faces and travels to the
                // doll's focus point; otherwise it heads to 10 units along the avatar's forward
                // plus offset, with no callback.
                fx.transform.position = avatar.avatarMarkPoint.getMarkPointPosition("mark_firepoint");
                fx.play();
                string[] lstrs = new string[2] { arrs[2], arrs[3] };
                //有目标
                if (avatarDoll != null)
                {
                    fx.transform.eulerAngles = CMathX.EularAngle(fx.transform.position, avatarDoll.getFocusPoint());
                    // InvariantCulture keeps '.' as the decimal separator, so "0.5" parses the
                    // same under any machine locale; non-numeric text throws.
                    CMotion.getInstance().addPositionMotion(fx.transform, avatarDoll.getFocusPoint(), float.Parse(arrs[0], CultureInfo.InvariantCulture), float.Parse(arrs[4], CultureInfo.InvariantCulture), new EVENT_ELEMENT(callback_dip), lstrs);
                }
                //没受击者
                else
                {
                    CMotion.getInstance().addPositionMotion(fx.transform, avatar.avatar.transform.forward * 10 + offset, float.Parse(arrs[0], CultureInfo.InvariantCulture), float.Parse(arrs[4], CultureInfo.InvariantCulture), null, null);
                }
            }
        }
        //操作效果
        else if (eType == "Anim_Dip_Op")
        {
            // Same five-field layout as Anim_Dip, but reversed: the effect starts at the doll and
            // travels to the avatar's focus point, where callback_dip_op plays the second effect.
            // The shake fires as soon as the effect loads.
            string[] arrs = CDataTranslator.StringToCountArray(tParams, 5, ';');
            FXController fx = loadEfx(arrs[1]);

            if (fx != null)
            {
                CCameraMotion.getInstance().setShakeMotion(0.2f, 0.02f, 0.02f);
                if (avatarDoll != null)
                {
                    ///移动特效到受技击者位置，无论特效类型。
                    fx.transform.position = avatarDoll.getFocusPoint();
                    fx.transform.eulerAngles = avatarDoll.getEulerPoint();
                    fx.play();
                    string[] lstrs = new string[2] { arrs[2], arrs[3] };
                    ///受击者播放受击动作
                    avatarDoll.animationMotion.play("hurt", true);
                    CMotion.getInstance().addPositionMotion(fx.transform, avatar.getFocusPoint(), float.Parse(arrs[0], CultureInfo.InvariantCulture), float.Parse(arrs[4], CultureInfo.InvariantCulture), new EVENT_ELEMENT(callback_dip_op), lstrs);
                }
                else
                {
                    // Without a doll, the effect starts 5 units along the avatar's forward plus
                    // offset, measured from the world origin, and uses the negated avatar Euler
                    // angles.
                    fx.transform.position = avatar.avatar.transform.forward * 5 + offset;
                    fx.transform.eulerAngles = -avatar.getEulerPoint();
                    fx.play();
                    CMotion.getInstance().addPositionMotion(fx.transform, avatar.getFocusPoint(), float.Parse(arrs[0], CultureInfo.InvariantCulture), float.Parse(arrs[4], CultureInfo.InvariantCulture), null, null);
                }
            }
        }
        //非碰撞事件特效
        else if (eType == "Anim_Efx_Op")
        {
            string[] s = CDataTranslator.StringToCountArray(tParams, 2, ';');
            FXController fx = loadEfx(s[0]);
            if (fx != null)
            {
                fx.play(getEfxPos(avatar, avatarDoll, s[1]), this.avatar.transform.eulerAngles);
            }
            else
            {
                Debug.Log("找不到特效文件: "+s[0]);
            }
        }
        //绑定点特效
        else if (eType == "Anim_Efx_Fol")
        {
            // Fields are an effect name and a mark point name. Parenting with zero local position
            // and rotation makes the effect follow that mark point.
            string[] s = CDataTranslator.StringToCountArray(tParams, 2, ';');
            if (s != null)
            {
                FXController fx = loadEfx(s[0]);
                if (fx != null)
                {
                    fx.gameObject.transform.parent = avatar.avatarMarkPoint.getMarkPoint(s[1]).transform;
                    fx.gameObject.transform.localPosition = Vector3.zero;
                    fx.gameObject.transform.localEulerAngles = Vector3.zero;
                    fx.play();
                }
                else
                {
                    Debug.Log("找不到特效文件: "+s[0]);
                }
            }
        }
        //时间缩放
        else if (eType == "Anim_Time")
        {
            // The whole tParams string goes unparsed to CTimeScale, as it does to CCameraMotion
            // for Anim_Shake.
            CTimeScale.getInstance().setScaleMotion(tParams);
        }
        //震屏
        else if (eType == "Anim_Shake")
        {
            CCameraMotion.getInstance().setShakeMotion(tParams);
        }
        //冲刺
        else if (eType == "Anim_Rush")
        {
            // Rush needs a doll. It moves the avatar to the capsule contact point and passes its
            // start position so callback_rush_over can send it back. The local t_pos shadows the
            // field.
            if (avatarDoll != null)
            {

                string[] params1 = CDataTranslator.StringToCountArray(tParams, 2, ';');
                Vector3 t_pos = this.getActionPosition(avatar, avatarDoll, 1);
                CMotion.getInstance().addPositionMotion(avatar.transform, t_pos, float.Parse(params1[0], CultureInfo.InvariantCulture), float.Parse(params1[1], CultureInfo.InvariantCulture), new EVENT_ELEMENT(callback_rush_over), avatar.character.transform.position);
            }
        }
        //zbuffer
        else if (eType == "Anim_Queen")
        {
            if (tParams != null && tParams != string.Empty)
            {
                // int.Parse throws FormatException on text that is not an integer.
                avatar.avatarRender.setRenderQueue(int.Parse(tParams));
            }
        }
        else if (eType == "Anim_Mask")
        {
            if (tParams != null && tParams != string.Empty)
            {
                CScreenMasker.getInstance().playViewMask(tParams);
                avatar.avatarRender.setRenderQueue(3000);
            }
        }
        else if (eType == "Anim_Camera")
        {
            if (points != null)
            {
                // Needs at least a camera animation name and a float; the animation plays from the
                // avatar's position and angles.
                if (points.Length >= 2)
                {
                    //设置摄像机位置
                    CCameraMotion.getInstance().playCameraAnimation(points[0], avatar.transform.position, avatar.transform.eulerAngles, float.Parse(points[1], CultureInfo.InvariantCulture), false);
                }
            }
        }
        else if (eType == "Anim_HitBack")
        {
            if (avatarDoll != null)
            {
                // Three fields: push distance, then two floats for the motion. The doll is pushed
                // away from the avatar: with the avatar at the origin, the doll at (0,0,3) and
                // distance "2", the target is (0,0,5).
                string[] arrs = CDataTranslator.StringToCountArray(tParams, 3, ';');
                Vector3 t_direction = avatarDoll.transform.position - avatar.gameObject.transform.position;
                t_direction.Normalize();
                Vector3 t_newPos = avatarDoll.transform.position + t_direction * float.Parse(arrs[0], CultureInfo.InvariantCulture);
                CMotion.getInstance().addPositionMotion(avatarDoll.transform, t_newPos, float.Parse(arrs[1], CultureInfo.InvariantCulture), float.Parse(arrs[2], CultureInfo.InvariantCulture), new EVENT_ELEMENT(callback_hit_back), avatarDoll.transform.position);
            }
        }
        //闪烁
        else if (eType == "Anim_Flash")
        {
            // Needs exactly two tokens, an effect name and a mode, and needs a doll.
            if (points != null && avatarDoll != null && points.Length == 2)
            {
                efx_flash = points[0];
                FXController fxPre = loadEfx(efx_flash);
                if (fxPre != null)
                {
                    fxPre.play(avatar.getFocusPoint(),avatar.transform.eulerAngles);
                }

                //计算受击者与自己的中心距离
                Vector3 tPos = getActionPosition(avatar,avatarDoll,1);
                //坐标重置
                if (points[1] == "1")
                {
                    // Mode "1" mirrors the contact point through the doll so the avatar lands
                    // behind it. With the doll at (0,0,5) and contact at (0,0,4), it lands at
                    // (0,0,6) and turns toward the contact side. Other modes teleport to the
                    // contact point.
                    t_pos = 2 * avatarDoll.transform.position - tPos;
                    avatar.moveMotion.setTurn(tPos - avatarDoll.transform.position,0);
                }
                else
                {
                    t_pos = tPos;
                }
                avatar.transform.position = t_pos;
                //停止动作
                avatar.avatarRender.displayAvatar(false);
                // The avatar stays hidden and paused until startTimer fires 0.25 seconds later.
                avatar.animationMotion.pauseAnimation();
                //开始计时器
                StartCoroutine(startTimer(0.25f, new EVENT_ELEMENT(callback_flash_start)));
            }
        }
        //链接
        else if (eType == "Anim_Chain")
        {
            if (points != null)
            {
                string[] arrs = CDataTranslator.StringToCountArray(tParams, 3, ';');
                FXController fx = loadEfx(arrs[0]);
                if (fx != null)
                {
                    // Only effects exposing a "Chain" base effect are used. Without a doll, the
                    // chain ends 10 units along world forward, not along the avatar's forward.
                    Efx_Chain efx = fx.getBaseEffect("Chain") as Efx_Chain;
                    if (efx != null)
                    {
                        Vector3 source = avatar.avatarMarkPoint.getMarkPointPosition("mark_firepoint");
                        Vector3 end = Vector3.forward * 10;
                        //当前是否有目标存在
                        if (avatarDoll != null)
                        {
                            end = avatarDoll.getFocusPoint();
                        }
                        efx.setChain(source, end, arrs[1], float.Parse(arrs[2], CultureInfo.InvariantCulture));
                        fx.play(avatar.transform.position,avatar.transform.eulerAngles);
                    }
                }
            }
        }
    }

    IEnumerator startTimer(float timer_click, EVENT_ELEMENT callback)
    {
        // WaitForSeconds counts scaled time, so an Anim_Time change alters this delay; the
        // callback receives null.
        yield return new WaitForSeconds(timer_click);
        if (callback != null)
            callback(null);
    }

    void callback_hit_back(System.Object pos)
    {
        if (avatarDoll != null)
        {

        }
    }
    void callback_flash_start(System.Object param)
    {
        // Resumes and shows the avatar, plays the flash effect again, and defers
        // callback_flash_end until the current animation finishes.
        avatar.animationMotion.continueAnimation();
        avatar.avatarRender.displayAvatar(true);
        FXController fx = loadEfx(efx_flash);
        if (fx != null)
        {
            fx.play(avatar.getFocusPoint(), avatar.transform.eulerAngles);
        }
        avatar.animationMotion.setCurrentAnimationCallBack(new EVENT_ELEMENT(callback_flash_end));
    }

    void callback_flash_end(System.Object param)
    { 
        // Ends the flash: plays the effect, switches to idle, returns the avatar to center at Y
        // angle 0, then plays another effect instance at the new position.
        FXController fx = loadEfx(efx_flash);
        if (fx != null)
        {
            fx.play(avatar.getFocusPoint(), avatar.transform.eulerAngles);
        }
        avatar.animationMotion.play("idle",true);
        avatar.transform.position = center.transform.position;
        avatar.moveMotion.setAngleDesireY(0,0);

        fx = loadEfx(efx_flash);
        if (fx != null)
        {
            fx.play(avatar.getFocusPoint(), avatar.transform.eulerAngles);
        }
    }
}
