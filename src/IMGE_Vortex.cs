/*
 * Full-screen twist effect that tweens an angle in degrees over a duration and applies it in
 * OnRenderImage through a material for the Hidden/Twist shader. tweenVortex activates the effect
 * and Update interpolates the angle each frame. When the tween finishes, the effect calls the
 * callback once and deactivates, after which frames are copied unchanged.
 */
using UnityEngine;

public class IMGE_Vortex : IMGE_Base {

    private float angle;
    private bool m_isPlay = false;
    private float sourceValue = 0.0f;
    private float targetValue = 0.0f;
    private float duration = 0.5f;
    private float current_time = 0.0f;
    private EVENT_ELEMENT callback = null;

    #region

    public float Angle {
        get {
            return this.angle;
        }
        set {
            this.angle = value;
        }
    }

    #endregion

    void Awake() {
        this.shaderName = "Hidden/Twist";
        this.sourceValue = this.angle;
        this.targetValue = this.angle;
        this.setActive(false);
    }

    /// <summary>
    /// A new call restarts from fFrom and replaces the previous callback without calling it.
    /// </summary>
    public void tweenVortex(float fFrom, float fTo, float fDuration, EVENT_ELEMENT cb = null) {
        this.setActive(true);

        this.sourceValue = fFrom;
        this.targetValue = fTo;
        this.duration = fDuration;
        this.angle = fTo;
        this.current_time = 0.0f;
        this.callback = cb;
        this.m_isPlay = true;
    }

    void Update() {
        if (this.m_isActive && this.m_isPlay) {
            this.current_time += Time.deltaTime;
            // Lerp clamps the percent, so the last frame lands on the target; a duration of 0
            // finishes on the first update.
            float percent = this.current_time / duration;
            this.angle = Mathf.Lerp(this.sourceValue, this.targetValue, percent);
            if (percent >= 1.0f) {
                if (this.callback != null) {
                    this.callback(null);
                }
                this.callback = null;
                this.setActive(false);
                this.m_isPlay = false;

            }
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        if (!this.m_isActive) {
            Graphics.Blit(source, destination);
            return;
        }
        if (source.texelSize.y < 0) {
            this.angle = -this.angle;
        }
        this.m_Material.SetVector("_CenterRadius", new Vector4(0.5f, 0.5f, 1f, 1f));
        // Converted to radians; for example 90 degrees becomes about 1.571, and the twist is
        // centred on the middle of the screen.
        this.m_Material.SetFloat("_Angle", this.angle * Mathf.Deg2Rad);

        Graphics.Blit(source, destination, this.m_Material);
    }
}
