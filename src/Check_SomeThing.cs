/*
 * Context-menu helper that logs the shader name of each non-null shared material on this object's
 * Renderer.
 */
using UnityEngine;

public class Check_SomeThing : MonoBehaviour
{
    [ContextMenu("test")]
    private void test()
    {
        Renderer render = base.GetComponent<Renderer>();
        if (render != null)
        {
            foreach (Material material in render.sharedMaterials)
            {
                if (material == null) continue;
                UnityEngine.Debug.Log(material.shader.name);
            }
        }
    }
}
