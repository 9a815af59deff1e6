/*
 * Shakes the camera vertically by writing an alternating offset into the camera controller's
 * posOffset each time shakeRate seconds of effect time pass, shrinking the amplitude by
 * attenuation per step and zeroing the offset when the effect ends.
 */
using UnityEngine;

public class Efx_ScreenShake : BaseEffect
{
    public float shakeRange = 0.2f;
    public float shakeRate = 0.02f;
    public float attenuation = 0.02f;

    private float buf_timeShakeRate = 0.0f;
    private Vector3 buf_vectorShake = Vector3.zero;
    private float buf_shakeRange = 0;
    private float m_shakeSign = -1.0f;

    public override void play()
    {
        base.play();
        this.buf_shakeRange = this.shakeRange;
    }

    protected override void onEffectEnd()
    {
        TCameraController.getInstance().posOffset = Vector3.zero;
        this.buf_timeShakeRate = 0;
    }

    protected override void onUpdate()
    {
        buf_timeShakeRate += this.m_timedelta;
        if (buf_timeShakeRate > this.shakeRate)
        {
            // With the defaults the offsets run +0.18, -0.16, +0.14 and so on, reaching 0 after
            // ten steps.
            buf_shakeRange -= this.attenuation;
            buf_shakeRange = Mathf.Clamp(buf_shakeRange, 0.0f, this.shakeRange);
            m_shakeSign = -m_shakeSign;
            buf_vectorShake.y = m_shakeSign * buf_shakeRange;
            TCameraController.getInstance().posOffset.y = buf_vectorShake.y;
            buf_timeShakeRate = 0;
        }
    }
}
