/*
 * Drives two screen overlays from one lazily created object parented to the main camera: a UI
 * sprite whose fill amount or alpha is tweened, and a camera-space quad whose material colour
 * fades in, holds and fades out. Public calls only store start values, targets and timers, and
 * Update then advances both tweens each frame with Time.deltaTime. The quad is built in Awake, so
 * view-mask calls depend on Awake having run, which getInstance ensures because AddComponent runs
 * Awake at once. A static view mask blocks every timed view mask until it is closed.
 */
using UnityEngine;
using System.Globalization;

public class CScreenMasker : MonoBehaviour
{
    
    /// <summary>
    /// Set only by getInstance; a component added to a scene any other way is not stored here.
    /// </summary>
    private static CScreenMasker g_instance = null;

    /// <summary>
    /// Sprite the UI tweens write to; when it is null the tweens still advance their timers and run
    /// their callbacks but draw nothing.
    /// </summary>
    public UISprite mask = null;
    // mask show or not
    private float m_from;
    private float m_to;
    /// <summary>
    /// Tween length in seconds; m_bufTime counts up toward it, and m_current holds the last
    /// interpolated value.
    /// </summary>
    private float m_time;
    private float m_current;
    private bool m_isPlay = false;
    private float m_bufTime = 0;
    private EVENT_ELEMENT m_callBack = null;

    private MeshRenderer m_efxScreen = null;                     // screen mat material render

    #region ScreenVeiw Effect

    /// <summary>
    /// Selects which sprite property updateUIMask writes: fill amount for play, alpha for
    /// tweenMaskAlpha.
    /// </summary>
    private enum MaskType
    {
        Amount,
        Alpha,
    }

    private MaskType maskType;
    /// <summary>
    /// Set by openStaticViewMask and cleared by closeStaticViewMask; while it is set, both
    /// playViewMask overloads and a second open return at once.
    /// </summary>
    private bool isStaticViewMask = false;                          // if is static view mask

    /// <summary>
    /// Fade-in and fade-out lengths in seconds; the three buffers below count elapsed time for the
    /// fade-in, the hold (m_bufDuration against m_duration) and the fade-out.
    /// </summary>
    private float m_crossIn;
    private float m_crossOut;
    private float m_bufCrossIn = 0.0f;
    private float m_bufCrossOut = 0.0f;
    private float m_bufDuration = 0.0f;

    private bool m_isViewMask = false;

    public float fillSpeed = 1.5f;
    public string nameColor = "_Color";

    /// <summary>
    /// Grey level written to all four colour channels at the peak of the view mask; m_sourceColor
    /// is the level faded back to and left on the material afterwards.
    /// </summary>
    private float m_targetColor;
    /// <summary>
    /// Extra depth past the near plane and extra half-size, so the quad sits just beyond the near
    /// plane and overlaps the frustum edges.
    /// </summary>
    private float offsetZ = 0.01f;
    private float offsetW = 0.02f;
    private float m_duration = 1.0f;

    private Color m_currentViewColor = Color.white;

    private float m_sourceColor = 1.0f;

    #endregion

    #region

    /// <summary>
    /// Only fills an empty slot; a sprite already set, including one found in Awake, is kept.
    /// </summary>
    public void setMaskSprite(UISprite tMask)
    {
        if (this.mask == null) {
            this.mask = tMask;
        }
    }

    #endregion

    /// <summary>
    /// Creates the holder object on first use; AddComponent runs Awake immediately, which parents
    /// it to the main camera and builds the quad.
    /// </summary>
    public static CScreenMasker getInstance() {
        if (CScreenMasker.g_instance == null) {
            GameObject go = new GameObject("CScreenMasker");
            CScreenMasker.g_instance = go.AddComponent<CScreenMasker>();
        }
        return CScreenMasker.g_instance;
    }

    #region UI screen Mask Efx show

    /// <summary>
    /// Jumps the fill without tweening and forces alpha to 1; a tween that is still running keeps
    /// writing its own value on the following frames.
    /// </summary>
    public void setFillAmount(float value)
    {
        this.m_current = value;
        if (this.mask != null) {
            this.mask.fillAmount = this.m_current;
            this.mask.alpha = 1;
        }
    }

    /// <summary>
    /// Clamps to 0..1 before applying, so 1.5 becomes 1; a running alpha tween is not stopped.
    /// </summary>
    public void setMaskAlpha(float value) {
        value = Mathf.Clamp01(value);
        if (mask != null) {
            mask.alpha = value;
        }
    }

    /// <summary>
    /// Sets alpha to the start value and fill to full at once, so the first frame shows the
    /// starting state; a later call replaces the callback of an unfinished tween without calling
    /// it.
    /// </summary>
    public void tweenMaskAlpha(float from, float to, float time, EVENT_ELEMENT callBack = null)
    {
        this.m_from = from;
        this.m_to = to;
        this.m_time = time;
        this.m_isPlay = true;
        this.m_bufTime = 0;
        this.m_callBack = callBack;
        this.maskType = MaskType.Alpha;
        if (this.mask != null) {
            this.mask.alpha = this.m_from;
            this.mask.fillAmount = 1;
        }
    }

    /// <summary>
    /// Same timing rules as tweenMaskAlpha but animates fill at full alpha; for example play(0, 1,
    /// 2) shows a fill of 0.25 half a second in and ends at 1 after two seconds.
    /// </summary>
    public void play(float from, float to, float time = 1.0f, EVENT_ELEMENT callBack = null)
    {
        this.m_from = from;
        this.m_to = to;
        this.m_time = time;
        this.m_isPlay = true;
        this.m_bufTime = 0;
        this.m_callBack = callBack;
        this.maskType = MaskType.Amount;
        if (this.mask != null) {
            this.mask.fillAmount = this.m_from;
            this.mask.alpha = 1;
        }
    }

    #endregion

    #region screen view mask image
    public MeshRenderer getEfxScreen() {
        return m_efxScreen;
    }

    /// <summary>
    /// set scene screen effect active
    /// </summary>
    /// <param name="active"></param>
    public void setEfxScreenActive(bool active) {
        // Throws if createScreenMask has not run, since m_efxScreen is only assigned there.
        m_efxScreen.enabled = active;
    }

    /// <summary>
    /// update screen
    /// </summary>
    private void updateViewMask() {
        // Three phases chosen by the buffers: fade-in until m_bufCrossIn passes m_crossIn, hold
        // until m_bufDuration reaches m_duration, then fade-out.
        if (m_isViewMask && m_efxScreen != null) {
            if (m_bufDuration >= m_duration) {
                // The fade-out advances by the frame time once per frame.
                m_bufCrossOut += Time.deltaTime;
                // At the end the colour is reset to the source level, so the next use starts from
                // it, and the quad renderer is turned off.
                if (m_bufCrossOut >= m_crossOut) {
                    m_currentViewColor.r = m_sourceColor;
                    m_currentViewColor.g = m_sourceColor;
                    m_currentViewColor.b = m_sourceColor;
                    m_currentViewColor.a = m_sourceColor;
                    m_efxScreen.material.SetColor(nameColor, m_currentViewColor);

                    m_efxScreen.enabled = false;
                    m_isViewMask = false;
                }
                else {
                    // For example with target 0.3 and outCross 0.5, 0.25 s into the fade-out
                    // passed is 0.5 and the grey level is 0.65.
                    float passed = m_bufCrossOut / m_crossOut;
                    float curColor = Mathf.Lerp(m_targetColor, m_sourceColor, passed);

                    m_currentViewColor.r = curColor;
                    m_currentViewColor.g = curColor;
                    m_currentViewColor.b = curColor;
                    m_currentViewColor.a = curColor;
                    m_efxScreen.material.SetColor(nameColor, m_currentViewColor);
                }
            }
            else {
                // Strictly greater than, so no hold time is counted in the frame that ends the
                // fade-in; the hold starts on the next frame.
                if (m_bufCrossIn > m_crossIn) {
                    m_bufDuration += Time.deltaTime;
                }
                else {
                    m_bufCrossIn += Time.deltaTime;
                    // With inCross of 0 one step sets the target colour before the hold.
                    float passed = m_bufCrossIn / m_crossIn;
                    // Mathf.Lerp clamps passed to 0..1, so overshooting on the last frame lands
                    // exactly on the target.
                    float curColor = Mathf.Lerp(m_sourceColor, m_targetColor, passed);

                    m_currentViewColor.r = curColor;
                    m_currentViewColor.g = curColor;
                    m_currentViewColor.b = curColor;
                    m_currentViewColor.a = curColor;
                    m_efxScreen.material.SetColor(nameColor, m_currentViewColor);
                }
            }
        }
    }

    /// <summary>
    /// set static screen mask
    /// </summary>
    /// <param name="targetColor"></param>
    /// <param name="inCross"></param>
    public void openStaticViewMask(float targetColor, float inCross) {
        // A second open while one is active is ignored, keeping the first target.
        if (this.isStaticViewMask) {
            return;
        }

        // The hold length of float.MaxValue keeps the mask in its hold phase until
        // closeStaticViewMask replaces it, so the fade-out length passed here is never reached.
        this.isStaticViewMask = true;

        // setting playing
        this.setViewMask(targetColor, inCross, float.MaxValue, inCross);
    }

    public void closeStaticViewMask(float outCross = 0.2f) {
        if (!this.isStaticViewMask) {
            return;
        }
        this.isStaticViewMask = false;
        // Reuses the current target with zero fade-in and zero hold, so the next update goes
        // straight to the fade-out from the target back to the source level over outCross.
        this.setViewMask(this.m_targetColor, 0, 0, outCross);
    }

    /// <summary>
    /// Expects "target;inCross;duration;outCross"; fewer than four items is ignored, and a
    /// non-numeric item throws from float.Parse, which reads "0.5" the same on every device.
    /// </summary>
    public void playViewMask(string param) {
        if (this.isStaticViewMask) {
            return;
        }

        string[] items = CDataTranslator.StringToArray(param, ';');
        if (items != null) {
            if (items.Length >= 4) {
                this.playViewMask(float.Parse(items[0], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture), float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[3], CultureInfo.InvariantCulture));
            }
        }
    }

    public void playViewMask(float targetColor, float inCross, float fDuration, float outCross)
    {
        if (this.isStaticViewMask) {
            return;
        }
        this.setViewMask(targetColor, inCross, fDuration, outCross);
    }

    /// <summary>
    /// Restarts all three phase buffers, so a call mid-fade begins a fresh fade-in from the source
    /// level rather than from the colour on screen.
    /// </summary>
    private void setViewMask(float targetColor, float inCross, float fDuration, float outCross)
    {

        this.m_targetColor = targetColor;
        this.m_duration = fDuration;
        this.m_crossIn = inCross;
        this.m_crossOut = outCross;
        this.m_bufCrossIn = 0.0f;
        this.m_bufCrossOut = 0.0f;
        this.m_bufDuration = 0.0f;

        this.m_isViewMask = true;

        m_efxScreen.enabled = true;
    }


    #endregion

    private void createScreenMask() {
        // Vertices are in the camera's local space, since Awake parents this object to the main
        // camera with zero offset and rotation; the half-height is the frustum half-height at
        // depth dis plus offsetW.
        float dis = Camera.main.nearClipPlane + this.offsetZ;
        // With near plane 0.3 and field of view 60, dis is 0.31 and the half-height is about 0.31
        // × 0.577 + 0.02 ≈ 0.199; the half-width then scales this by the aspect.
        float height = dis * Mathf.Tan(Mathf.Deg2Rad * Camera.main.fieldOfView / 2) + this.offsetW;
        float width = height * Camera.main.aspect + this.offsetW;
        Vector2[] uvs = new Vector2[] {
                new Vector2(1,0),
                new Vector2(0,0),
                new Vector2(0,1),
                new Vector2(1,1)
            };
        Vector3[] vertexs = new Vector3[] {
                new Vector3(-width, height, dis),
                new Vector3(-width, -height, dis),
                new Vector3(width, -height, dis),
                new Vector3(width, height, dis)
            };
        // Two triangles over the four corners, which are listed top-left, bottom-left,
        // bottom-right, top-right.
        int[] triangles = new int[] { 0, 2, 1, 0, 3, 2 };
        Mesh viewerMesh = new Mesh();

        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        if (mf == null) {
            mf = gameObject.AddComponent<MeshFilter>();
        }
        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        if (mr == null) {
            mr = gameObject.AddComponent<MeshRenderer>();
        }

        mf.mesh = viewerMesh;

        viewerMesh.vertices = vertexs;
        viewerMesh.uv = uvs;
        viewerMesh.triangles = triangles;

        // Each masker gets its own material; the renderer starts disabled until a view mask or
        // screen effect turns it on.
        mr.material = new Material(Shader.Find("Custom/ScreenMask_Efx"));

        m_efxScreen = mr;
        m_efxScreen.enabled = false;
    }


    void Awake()
    {
        // Parenting must happen before createScreenMask because the quad vertices are
        // camera-relative; Camera.main must exist at this point.
        this.transform.parent = Camera.main.transform;
        this.transform.localPosition = Vector3.zero;
        this.transform.localEulerAngles = Vector3.zero;

        // Falls back to a sprite on the same object; setMaskSprite can still supply one if none is
        // found here.
        if (this.mask == null) {
            this.mask = this.gameObject.GetComponent<UISprite>();
        }

        createScreenMask();
    }

    private void updateUIMask()
    {
        if (this.m_isPlay)
        {
            // m_bufTime / m_time passes 1 on the last frame and Lerp clamps it, so the final value
            // is exactly m_to; a time of 0 finishes on the first update.
            m_bufTime += Time.deltaTime;
            m_current = Mathf.Lerp(this.m_from, this.m_to, m_bufTime / m_time);
            switch (this.maskType) {
                case MaskType.Amount:
                    if (mask != null) {
                        this.mask.fillAmount = m_current;
                    }
                    break;
                case MaskType.Alpha:
                    if (mask != null) {
                        this.mask.alpha = m_current;
                    }
                    break;
            }

            // The tween ends, and calls back once, when its time has run.
            if (m_bufTime >= m_time)
            {
                if (this.m_callBack != null)
                {
                    this.m_callBack(null);
                }
                this.m_callBack = null;
                this.m_isPlay = false;
            }
        }
    }

    void Update()
    {
        updateUIMask();
        updateViewMask();
    }
}
