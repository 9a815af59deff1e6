/*
 * Skill banner effect whose sprite names and label text are set by callers; when no label is
 * assigned, it is looked up among the children at init, at Start and again before setting text.
 */
using UnityEngine;

public class Efx_UISkillBoard : BaseEffect
{
    public UILabel label;
    public UISprite board;
    public UISprite logo;

    /// <summary>
    /// Does nothing when no logo sprite is assigned; setBoard follows the same rule.
    /// </summary>
    public void setLogo(string strName) {
        if (this.logo != null) {
            this.logo.spriteName = strName;
        }
    }

    public void setBoard(string strName) {
        if (this.board != null) {
            this.board.spriteName = strName;
        }
    }

    public void setText(string info)
    {
        if (this.label == null) {
            this.label = this.gameObject.GetComponentInChildren<UILabel>();
        }
        if (this.label != null) {
            this.label.text = info;
        }
    }

    protected override void onInit()
    {
        if (this.label == null) {
            this.label = this.gameObject.GetComponentInChildren<UILabel>();
        }
    }

	// Use this for initialization
	void Start ()
	{
	    if (this.label == null) {
            this.label = this.gameObject.GetComponentInChildren<UILabel>();
        }
	}
}
