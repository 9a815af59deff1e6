/*
 * Plays the named sound through the sound manager when the effect starts.
 */
using UnityEngine;

public class Efx_SoundPlayer : BaseEffect
{
    public string strName = string.Empty;

    protected override void onEffectPlay()
    {
        CSoundsManager.getInstance().playSound(this.strName);
    }
}
