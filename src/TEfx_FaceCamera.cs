/*
 * Copies the main camera's rotation once per enable and does not follow later camera turns.
 */
using UnityEngine;

public class TEfx_FaceCamera : MonoBehaviour {

	void OnEnable() {
		transform.eulerAngles = Camera.main.transform.eulerAngles; 
	}

}
