/*
 * Destroys its GameObject immediately once duration seconds have passed since Start, which runs as
 * a coroutine.
 */
using UnityEngine;
using System.Collections;

public class SampleDestory : MonoBehaviour {

    public float duration = 5.0f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(duration);

        DestroyImmediate(this.gameObject);
    }
}
