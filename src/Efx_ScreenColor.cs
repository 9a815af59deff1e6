/*
 * Tints the shared screen quad owned by CScreenMasker. On play it enables the quad, sets this
 * effect's texture and remembers the material's current colour. Each update blends from into to
 * along a curve of the effect's progress. On end it restores the remembered colour, clears the
 * texture and disables the quad.
 */
using UnityEngine;

public class Efx_ScreenColor : BaseEffect
{
    public Texture2D texScreen;
    public Color from = Color.white;
    public Color to = Color.white;
    public AnimationCurve colorCure = AnimationCurve.Linear(0, 0, 1, 1);
    public string nameColor = "_Color";

    private float m_fCureFactor = 0.0f;
    private Material m_matScreen = null;
    private Color m_Color = Color.white;
    private Color m_sourceColor = Color.white;

    protected override void onEffectPlay()
    {
        CScreenMasker.getInstance().setEfxScreenActive(true);
        // The same material CScreenMasker fades for view masks, so a view mask running at the same
        // time writes the same colour property.
        this.m_matScreen = CScreenMasker.getInstance().getEfxScreen().material;
        this.m_fCureFactor = 0.0f;
        this.m_Color = this.from;
        if (this.m_matScreen != null) {
            this.m_matScreen.mainTexture = this.texScreen;
            this.m_sourceColor = this.m_matScreen.GetColor(nameColor);
        }
    }

    protected override void onEffectEnd() {
        if (this.m_matScreen != null) {
            this.m_matScreen.SetColor(nameColor, this.m_sourceColor);
            this.m_matScreen.mainTexture = null;
            this.m_matScreen = null;
            CScreenMasker.getInstance().setEfxScreenActive(false);
        }
    }

    public override void stop()
    {
        base.stop();
        // onEffectEnd clears m_matScreen, so any further end call does nothing.
        this.onEffectEnd();
    }

    protected override void onUpdate()
    {
        if (this.m_matScreen != null) {
            this.m_fCureFactor = this.colorCure.Evaluate(this.DurationRate);
            // Curve value 0 gives the from colour and 1 gives the to colour, as in the other pieces.
            this.m_Color = (1.0f - this.m_fCureFactor) * this.from + this.m_fCureFactor * this.to;
            this.m_matScreen.SetColor(nameColor, this.m_Color);
        }
        
    }
}
