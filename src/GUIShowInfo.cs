/*
 * Draws the text in info as an IMGUI label that follows this object on screen, projected each
 * frame through the main camera with offset added.
 */
using UnityEngine;

/// <summary>
/// GUI 字样
/// </summary>
public class GUIShowInfo : MonoBehaviour {

    public bool IsActive = true;
    public Font font_const;	
	/// <summary>
	/// 内容
	/// </summary>
	public string info=string.Empty;	
	public float size_weight_fit=0.3f;
	public float size_height_fit=0.1f;
	public float size=12f;
	
    public Vector3 offset=Vector3.zero;
	private Vector3 _pos=Vector3.zero;
	private Vector3 _pos_screen;
	
	private Rect rect_label_info;
	
	void Start() {	
		// The label size is a fraction of the screen plus one pixel, fixed at Start, so later
		// resolution changes do not resize it.
		rect_label_info = new Rect(0, 0, Screen.width*size_weight_fit+1, Screen.height*size_height_fit+1);		
	}	
	void Update () {	
		if (IsActive)
        {
            _pos_screen = Camera.main.WorldToScreenPoint(_pos + this.gameObject.transform.position + offset);

            rect_label_info.x = _pos_screen.x;
            // Screen coordinates grow upward from the bottom while GUI rectangles grow downward
            // from the top, hence the flip.
            rect_label_info.y = Screen.height - _pos_screen.y;
        }
	}//End Update()
	
	public void OnGUI(){
		if(IsActive)
        {
            if (font_const != null)
            {
                GUI.skin.font = font_const;
            }
            GUI.Label(rect_label_info, "<size=" + size + ">" + info + "</size>");


		}
	}//End OnGUI()
	
}
