/*
 * Caches one SoundPlayer per asset name, loading each on first request through the resource
 * manager and playing it when the load completes. A key mapped to null marks a load in flight, so
 * repeated requests during loading start no second load and play nothing. Start volumes requested
 * before loading finishes wait in tblStartVolume until the callback applies them. Periodically,
 * loaded players that are not playing go back to the resource pool and are forgotten, so the next
 * request loads them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSoundsManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake by the first instance to wake; getInstance relies on AddComponent running Awake
    /// to fill it.
    /// </summary>
    private static CSoundsManager g_instance = null;
    public Dictionary<string, SoundPlayer> tableAudio = new Dictionary<string, SoundPlayer>();
    public Dictionary<string, float> tblStartVolume = new Dictionary<string, float>();		// load target sound with start volume
    static public float volume = 1.0f;
    /// <summary>
    /// Counted in frames, not seconds: Update checks it against Time.frameCount, so 900 means every
    /// 900th frame.
    /// </summary>
    public float recoverRate = 900.0f;		// every 30s release no use sound source

    public static CSoundsManager getInstance()
    {
        if (CSoundsManager.g_instance == null)
        {
            GameObject go = new GameObject("CSoundsManager");
            return go.AddComponent<CSoundsManager>();
        }
        return CSoundsManager.g_instance;
    }

    /// <summary>
    /// play the sound
    /// </summary>
    /// <param name="_name"></param>
    public void playSound(string _name)
    {
        // Null or empty names are ignored.
        if (_name != string.Empty && _name != null)
        {
            if (tableAudio.ContainsKey(_name))
            {
                SoundPlayer sp = tableAudio[_name];
                if (sp != null) {
                    sp.play();
                }
            }
            else
            {
                // Reserves the name with null before loading, so calls arriving before the
                // callback take the branch above and find no player yet.
                tableAudio.Add(_name, null);
                CResourceManager.getInstance().loadAsyn(_name, this.loadAsynCallBack, 0, null, true);
            }
        }
    }

    /// <summary>
    /// play the sound with target volume
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="startVolume"></param>
    public void playSound(string _name, float startVolume)
    {
        if (_name != string.Empty && _name != null)
        {
            if (tableAudio.ContainsKey(_name))
            {
                SoundPlayer sp = tableAudio[_name];
                if (sp != null) {
                    sp.setVolume(startVolume);
                    sp.play();
                }
            }
            else {
                tableAudio.Add(_name, null);
                // The volume is stored only on a name's first request; a volume given while that
                // load is still pending is dropped.
                tblStartVolume.Add(_name, startVolume);
                CResourceManager.getInstance().loadAsyn(_name, this.loadAsynCallBack, 0, null, true);
            }
        }
    }

    /// <summary>
    /// batch play sound with split string
    /// </summary>
    /// <param name="strName"></param>
    public void batchPlaySound(string strName)
    {
        if (strName == null || strName == string.Empty) {
            return;
        }

        // Empty segments are removed, so "a;;b;" plays a and b.
        string[] items = strName.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        this.batchPlaySound(items);
    }

    /// <summary>
    /// batch play sound with split string[]
    /// </summary>
    /// <param name="strName"></param>
    public void batchPlaySound(string[] strName)
    {
        if (strName != null) {
            for (int i = 0; i < strName.Length; i++) {
                this.playSound(strName[i]);
            }
        }
    }

    /// <summary>
    /// Only a GameObject carrying a SoundPlayer with a clip replaces the null placeholder;
    /// otherwise the placeholder stays and later requests for that name play nothing.
    /// </summary>
    private void loadAsynCallBack(object oInfo)
    {
        AssetInfo info = (AssetInfo)oInfo;

        if (info.data != null) {
            GameObject go = info.data as GameObject;
            if (go != null) {
                SoundPlayer sp = go.GetComponent<SoundPlayer>();
                if (sp != null && sp.audioSource.clip != null) {
                    tableAudio[info.name] = sp;
                    if (tblStartVolume.ContainsKey(info.name)) {
                        sp.setVolume(tblStartVolume[info.name]);
                        // Removed after use so a later reload of the same name does not pick up an
                        // old volume.
                        this.tblStartVolume.Remove(info.name);
                    }
                    sp.play();
                }
            }
        }
    }

    /// <summary>
    /// stop the sound
    /// </summary>
    /// <param name="_name"></param>
    public void stopSound(string _name)
    {
        // Dictionary lookups throw on a null name here and in the other name-based methods below,
        // unlike playSound.
        if (tableAudio.ContainsKey(_name))
        {
            SoundPlayer sp = tableAudio[_name];
            if (sp != null) {
                sp.stop();
            }
        }
    }

    /// <summary>
    /// set over sound list volume
    /// </summary>
    /// <param name="value"></param>
    public void setVolume(float value) {
        // Stores the global level in the static field, then asks each loaded player to reapply its
        // volume; pending null entries are skipped.
        volume = value;
        foreach (KeyValuePair<string, SoundPlayer> entry in tableAudio) {
            if (entry.Value != null) {
                entry.Value.resetVolume();
            }
        }
    }

    /// <summary>
    /// set the special  sound volume
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_value"></param>
    public void setSoundVolume(string _name, float _value)
    {
        if (tableAudio.ContainsKey(_name))
        {
            SoundPlayer sp = tableAudio[_name];
            if (sp != null) {
                sp.setVolume(_value);
            }
        }
    }

    /// <summary>
    /// get the special  sound
    /// </summary>
    /// <param name="_name"></param>
    /// <returns></returns>
    public SoundPlayer getSound(string _name)
    {
        if (tableAudio.ContainsKey(_name))
        {
            return tableAudio[_name];
        }
        return null;
    }

    public void removeSound(string _name) {
        if (tableAudio.ContainsKey(_name)) {
            SoundPlayer sp = tableAudio[_name];
            // The entry is removed before the object is pooled, so the table never points at a
            // pooled player.
            this.tableAudio.Remove(_name);
            if (sp != null) {
                CResourcePool.getInstance().recoverObject(sp.gameObject, false, CRecyleType.Original);
            }
        }
    }

    public void releaseNoUseSound()
    {
        // Keys are gathered first because removing from a Dictionary while enumerating it throws;
        // pending null entries are left in place.
        List<string> removeLst = new List<string>();
        foreach (KeyValuePair<string, SoundPlayer> entry in tableAudio) {
            if (entry.Value != null && entry.Value.isPlay == false) {
                removeLst.Add(entry.Key);
            }
        }
        for (int i = 0; i < removeLst.Count; i++) {
            if (tableAudio[removeLst[i]] != null) {
                CResourcePool.getInstance().recoverObject(tableAudio[removeLst[i]].gameObject, false, CRecyleType.Original);
            }
            tableAudio.Remove(removeLst[i]);
        }
        removeLst.Clear();
    }

    #region Unity Mono stuff

    /// <summary>
    /// Float modulo on the frame count; with the default 900 this fires on frames 900, 1800 and so
    /// on.
    /// </summary>
    void Update()
    {
        // recover no use sound
        if (Time.frameCount % this.recoverRate == 0) {
            this.releaseNoUseSound();
        }
    }

    void Awake()
    {
        if (CSoundsManager.g_instance == null)
        {
            CSoundsManager.g_instance = this;
        }
    }

    void OnDestroy()
    {
        // After this every method that touches tableAudio throws, so the manager cannot be used
        // once destroyed.
        this.tableAudio.Clear();
        this.tableAudio = null;
    }

    #endregion

}
