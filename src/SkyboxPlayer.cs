/*
 * Makes its material the scene skybox while enabled and clears the skybox when disabled.
 */
using UnityEngine;

public class SkyboxPlayer : MonoBehaviour
{
    public Material matSkyBox;

    void OnEnable()
    {
        RenderSettings.skybox = matSkyBox;
    }

    void OnDisable()
    {
        RenderSettings.skybox = null;
    }
}
