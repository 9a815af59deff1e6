/*
 * Wraps an AudioSource for one-shot or looping playback, with its volume scaled by
 * CSoundsManager.volume. play activates the object and starts the source. stop clears isPlay and
 * deactivates the object, and in ONCE mode FixedUpdate does the same once the source is no longer
 * playing.
 */
using UnityEngine;


public class SoundPlayer : MonoBehaviour {
    public enum PlayerMode : int
    {
        ONCE = 0,
        LOOP,
    }
    public AudioSource audioSource;
    public PlayerMode playerMode;
    //是否在awake时播放
    public bool isPlayAwake;
    private bool m_isPlay;
    private float volume = 1f;
    public string clipName
    {
        get
        {
            return getClipName();
        }
    }
    public bool isPlay
    {
        get
        {
            return m_isPlay;
        }
    }
    void Awake()
    {
        if (audioSource == null)
        {
            audioSource = this.gameObject.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = this.gameObject.AddComponent<AudioSource>();
            }
            // playOnAwake is turned off only for a source found or added here, not for one
            // assigned in the inspector.
            audioSource.playOnAwake = false;
        }
        if (playerMode == PlayerMode.LOOP)
        {
            audioSource.loop = true;
        }
        else {
            audioSource.loop = false;
        }
        if (isPlayAwake)
        {
            audioSource.Play();
        }
    }
    public string getClipName()
    {
        if (audioSource.clip == null)
        {
            return string.Empty;
        }
        else
        {
            return audioSource.clip.name;
        }
    }
    public void play()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        // The effective volume is this player's volume times the global one: 0.5 × 0.8 gives 0.4.
        audioSource.volume = this.volume * CSoundsManager.volume;
        audioSource.Play();
        m_isPlay = true;
    }
    public void stop()
    {
        m_isPlay = false;
        audioSource.Stop();
        this.gameObject.SetActive(false);
    }

    public void resetVolume()
    {
        // Applied only while playing; a volume set while stopped is stored and used by the next
        // play.
        if (isPlay)
        {
            audioSource.volume = this.volume * CSoundsManager.volume;
        }
    }
    public void setVolume(float _value)
    {
        this.volume = _value;
        resetVolume();
    }
    public void setMode(PlayerMode _mode)
    {
        // Changes only the loop flag; a sound already playing is not restarted.
        playerMode = _mode;
        if (_mode == PlayerMode.LOOP)
        {
            audioSource.loop = true;
        }
        else {
            audioSource.loop = false;
        }
    }
    void FixedUpdate()
    {
        // In ONCE mode the object switches itself off whenever its source is not playing,
        // including when it was activated but never started.
        if (playerMode == PlayerMode.ONCE && !audioSource.isPlaying)
        {
            m_isPlay = false;
            this.gameObject.SetActive(false);
        }
    }
}
