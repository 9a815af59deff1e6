/*
 * Floating text effect for the UI: callers place its parent over a world point or at a screen
 * position and set its label text, and playing the effect restarts every child tweener from its
 * beginning.
 */
using UnityEngine;

public class Efx_UIFloatWord : BaseEffect
{

    public UITweener[] tweeners;
    public UILabel label;
    public Vector3 Offset;

    private Vector3 m_uiSpacePos = Vector3.zero;

    public void setPosition(Vector3 worldPos)
    {
        // The world point plus Offset goes through the main camera to screen space, then through
        // the current UI camera back to world space, with z fixed at 1.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos + this.Offset);

        this.m_uiSpacePos = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
        this.transform.parent.position = new Vector3(this.m_uiSpacePos.x, this.m_uiSpacePos.y, 1);
    }

    public void setScreenPosition(Vector3 screenPos)
    {
        this.transform.parent.localPosition = new Vector3(screenPos.x, screenPos.y, -3000);
    }

    public void setText(string strText)
    {
        if (this.label == null) {
            this.label = this.gameObject.GetComponentInChildren<UILabel>();
        }
        if (this.label != null) {
            this.label.text = strText;
        }
    }

    protected override void onEffectPlay()
    {
        if (this.tweeners != null) {
            for (int i = 0; i < this.tweeners.Length; i++) {
                this.tweeners[i].ResetToBeginning();
                this.tweeners[i].Play();
            }
        }
    }

    protected override void onInit()
    {
        // Includes inactive children, so tweeners on hidden objects are also restarted on play.
        this.tweeners = this.gameObject.GetComponentsInChildren<UITweener>(true);
        this.label = this.gameObject.GetComponentInChildren<UILabel>();
    }

	// Use this for initialization
	void Start ()
	{
	    if (this.label == null) {
            this.label = this.gameObject.GetComponentInChildren<UILabel>();
        }

        // Start covers instances whose onInit has not yet filled the tweener list.
        if (this.tweeners == null || this.tweeners.Length == 0) {
            this.onInit();
        }
	}
}
