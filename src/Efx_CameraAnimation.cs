/*
 * Starts a camera animation clip from this object's position and rotation when played, and on stop
 * halts any running camera animation before the base stop logic runs.
 */
using UnityEngine;

public class Efx_CameraAnimation : BaseEffect
{
    public string clipName = string.Empty;
    public float recover = 0.3f;

    protected override void onEffectPlay()
    {
        CCameraMotion.getInstance().playCameraAnimation(this.clipName, this.transform.position, this.transform.eulerAngles, this.recover, false, null);
    }

    public override void stop()
    {
        if (CCameraMotion.getInstance().IsAnimation)
            CCameraMotion.getInstance().stopAnimation();
        base.stop();
    }
}
