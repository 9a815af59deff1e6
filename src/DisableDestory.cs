/*
 * Destroys its GameObject whenever this component is disabled, including when the object is
 * deactivated.
 */
using UnityEngine;

public class DisableDestory : MonoBehaviour {

	void OnDisable () {
        Destroy(gameObject);
	}
}
