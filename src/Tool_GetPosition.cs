/*
 * Shows this object's Unity position and its CMathX.FixIntVector conversion as on-screen labels.
 */
using UnityEngine;

public class Tool_GetPosition : MonoBehaviour
{
    void Start()
    {

    }
    void Update()
    {

    }

    void OnGUI()
    {
        GUILayout.Label("U3D坐标");
        GUILayout.Label(transform.position.ToString(), GUILayout.MinWidth(120));
        GUILayout.Label("服务器坐标");
        // Both constant vectors feed the conversion, so changing either changes every displayed
        // server coordinate.
        GUILayout.Label(CMathX.FixIntVector(transform.position.x, transform.position.y, transform.position.z, new Vector3(2, 100, 2), new Vector3(200, 50, 175)).ToString(), GUILayout.MinWidth(120));
    }
}
