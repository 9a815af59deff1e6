/*
 * Freezes a skinned mesh's current pose into a static mesh object. create_skinMeshObj bakes a copy
 * of the shared mesh and builds a material from the named shader, or Diffuse when that shader is
 * not found, with the renderer's main texture. create_meshObj wraps the mesh and material in a new
 * GameObject.
 */
using UnityEngine;

public class MeshBaker
{
    public static GameObject create_skinMeshObj(SkinnedMeshRenderer skinRender, string shaderName, string objName = "meshObj")
    {
        // Baking into an instantiated copy leaves the shared mesh asset untouched.
        Mesh msMesh = (Mesh)GameObject.Instantiate(skinRender.sharedMesh);
        skinRender.BakeMesh(msMesh);

        Shader msShader = Shader.Find(shaderName);
        if (msShader == null)
        {
            msShader = Shader.Find("Diffuse");
        }

        Material msMat = new Material(msShader);
        msMat.mainTexture = skinRender.material.mainTexture;

        return create_meshObj(msMesh, msMat, objName);
    }


    public static GameObject create_meshObj(Mesh mesh, Material mat, string objName = "meshObj")
    {
        GameObject goRender = new GameObject(objName);

        MeshFilter filter = goRender.AddComponent<MeshFilter>();
        filter.mesh = mesh;

        MeshRenderer render = goRender.AddComponent<MeshRenderer>();
        render.material = mat;

        return goRender;
    }
}
