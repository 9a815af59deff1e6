/*
 * Empty component: Start and Update have no body.
 */
using UnityEngine;

public class IMGE_Blur : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}

}
