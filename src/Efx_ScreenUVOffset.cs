/*
 * Scrolls the texture on CScreenMasker's screen quad: it sets this effect's texture on play, moves
 * mainTextureOffset from from to to along a curve of effect progress each update, and clears the
 * texture on end. Unlike the colour effect, it does not enable or disable the quad itself.
 */
using UnityEngine;

public class Efx_ScreenUVOffset : BaseEffect
{
    public Texture2D texScreen;
    public Vector2 from;
    public Vector2 to;
    public AnimationCurve uvCure = AnimationCurve.Linear(0, 0, 1, 1);

    private float m_fCureFactor = 0.0f;
    private Material m_matScreen = null;
    public Vector2 m_offset = Vector2.zero;

    protected override void onEffectPlay()
    {
        this.m_matScreen = CScreenMasker.getInstance().getEfxScreen().material;
        this.m_fCureFactor = 0.0f;
        this.m_offset = this.from;
        if (this.m_matScreen != null) {
            this.m_matScreen.mainTexture = this.texScreen;
        }
    }

    protected override void onEffectEnd()
    {
        if (this.m_matScreen != null) {
            this.m_matScreen.mainTexture = null;
            this.m_matScreen = null;
        }
    }

    protected override void onUpdate()
    {
        if (this.m_matScreen != null) {
            this.m_fCureFactor = this.uvCure.Evaluate(this.DurationRate);
            this.m_offset = (1.0f - this.m_fCureFactor) * this.from + this.m_fCureFactor * this.to;
            this.m_matScreen.mainTextureOffset = this.m_offset;
        }
    }
}
