using UnityEngine;

/// <summary>
/// Viewport addon allows you to use UI and other elements with a 3D camera as the render target.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
    /// <summary>
    /// The source of the information. If not specified, the main camera is used.
    /// </summary>
    public Camera sourceCamera;

    /// <summary>
    /// Top left corner, specified as a transform. Alternatively you can resize the attached camera's viewport rect manually.
    /// </summary>
    public Transform topLeft;

    /// <summary>
    /// Bottom right corner, specified as a transform. Alternatively you can resize the attached camera's viewport rect manually.
    /// </summary>
    public Transform bottomRight;

    /// <summary>
    /// Ratio of the height of your display area. It will be used to adjust the orthographic size of the viewport camera.
    /// </summary>
    public float fullSize = 1f;

    Camera mCam;

    /// <summary>
    /// Cache the camera and the source.
    /// </summary>
    void Start ()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    /// <summary>
    /// Update the camera's rectangle.
    /// </summary>
    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen points are normalized to 0..1 viewport units, with y measured from the
            // bottom. For a 1000x500 screen, p0=(100,400) and p1=(600,100) give x 0.1, y 0.2,
            // width 0.5 and height 0.6.
            Rect rect = new Rect(p0.x / Screen.width, p1.y / Screen.height,
                (p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

            // The orthographic size follows the region height, so fullSize 1 with height 0.6 gives
            // 0.6.
            float size = fullSize * rect.height;

            // Assign only on change so the camera is not reset every frame.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
