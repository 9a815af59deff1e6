/*
 * Declares the state of a tween on one material: its duration, source and target float and color,
 * elapsed time, end flag and callback. Update does nothing.
 */
using UnityEngine;

public class MatrialTweener : MonoBehaviour 
{
    class NodeTween
    {
        private Material m_mat;
        private float duration;
        private float source_value;
        private float target_value;
        private Color source_color;
        private Color target_color;
        private float buf_time;

        public bool isOver;
        private EVENT_ELEMENT callBack;
    }




	// Update is called once per frame
	void Update () {
	
	}
}
