/*
 * Loads asset bundles from local files and keeps them in two static pools: one whose entries stay
 * until removed or released, and a buffer pool whose entries a timer unloads once they go unused.
 * Synchronous calls load at once. loadObjectAsyn queues AssetInfo requests, and Update feeds them
 * one at a time to the start_Asyn_Load coroutine. That coroutine calls each request's callback and
 * then check_asyn_load_list to pop it. When the queue empties, the end-point callback set by
 * setEndPoint fires once. getInstance creates the component lazily, and its Start begins the GC
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// One load request and its result, carried by value. start_Asyn_Load works on a copy and hands
/// that copy, with data filled in, to callback. id and param are not read by the loader and only
/// ride along to the callback.
/// </summary>
public struct AssetInfo
{
    public string name;
    public int id;
    public object param;
    public bool isClone;
    public string bundle_name;
    public string path;
    public object data;
    public EVENT_ELEMENT callback;
    /// <summary>
    /// Drops param, data and callback so they can be collected; name, path and the value fields
    /// stay set.
    /// </summary>
    public void release()
    {
        param = null;
        data = null;
        callback = null;
    }
}

/// <summary>
/// Countdown before a buffered bundle is freed: update lowers curLevel by one per GC tick down to
/// zero, and reset restores baseLevel when the bundle is used again.
/// </summary>
public class GCPriority
{
    public static class EM_Level
    {
        public const int LV_DELETE_NOW = 0;
    }
    public int curLevel;
    public int baseLevel;
    public GCPriority(int level)
    {
        baseLevel = level;
        curLevel = level;
    }
    public void reset()
    {
        curLevel = baseLevel;
    }
    public void update()
    {
        if (curLevel > 0)
            curLevel--;
    }
}

public class CAssetBundleManager : MonoBehaviour
{
    private static CAssetBundleManager g_instance;
    /// <summary>
    /// Bundles loaded with isStatic false. Each key also has a GCPriority in m_dicGCTick, and
    /// loadAssetBundleFromBuffer and checkForGCTick index both maps by the same name.
    /// </summary>
    static Dictionary<string, AssetBundle> m_dicBundleBufferPool = new Dictionary<string, AssetBundle>();
    static Dictionary<string, GCPriority> m_dicGCTick = new Dictionary<string, GCPriority>();
    /// <summary>
    /// Bundles loaded with isStatic true; the GC tick never touches them, so they stay until
    /// removeStaticBundle or release.
    /// </summary>
    static Dictionary<string, AssetBundle> m_dicBundleStaticPool = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// FIFO queue of async loads; item 0 is the one in progress and stays in the list until
    /// check_asyn_load_list removes it.
    /// </summary>
    List<AssetInfo> m_LstLoaderList = new List<AssetInfo>();
    /// <summary>
    /// Items enqueued since the queue was last empty; it is reset to zero only when the queue
    /// empties, and it is the denominator of getGlobalProgress.
    /// </summary>
    int m_loaderListMaxCount;
    float m_fUnitProgress;
    float m_fGlobalProgress;
    bool m_isUnitLoading;
    WWW www = null;

    EVENT_VOID EP_callBack = null;
    object EP_param;

    public static int timerGCRate = 5;
    bool m_tickflag = true;
    #region Core
    public int loadCount
    {
        get
        {
            return m_LstLoaderList.Count;
        }
    }
    /// <summary>
    /// On first use, creates a GameObject carrying this component; Unity then runs Start, which
    /// begins the GC tick.
    /// </summary>
    public static CAssetBundleManager getInstance()
    {
        if (CAssetBundleManager.g_instance == null)
        {
            GameObject go = new GameObject("CAssetBundleManager");
            g_instance = go.AddComponent<CAssetBundleManager>();
        }
        return g_instance;
    }
    /// <summary>
    /// Returns 1 when no download is running, which includes the time an asset loads from a bundle
    /// that is already pooled.
    /// </summary>
    public float getUnitProgress()
    {
        if (www != null)
            return www.progress;
        return 1;
    }
    /// <summary>
    /// The item in progress still counts as remaining: with 4 enqueued and 1 done, 3 are left and 1
    /// - 3/4 gives 0.25. An empty queue reports 1.
    /// </summary>
    public float getGlobalProgress()
    {
        if (m_LstLoaderList.Count > 0)
        {
            if (m_loaderListMaxCount == 0)
                return 1;
            return 1 - (float)m_LstLoaderList.Count / (float)m_loaderListMaxCount;
        }
        return 1;
    }
    public void callGC()
    {
        System.GC.Collect();
    }
    public void callCachingClear()
    {
        Caching.CleanCache();
    }
    public void callUnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Tick
    // Use this for initialization
    void Start()
    {
        m_tickflag = true;
        StartCoroutine(start_timer_gc_tick());
    }
    IEnumerator start_timer_gc_tick()
    {
        if (!m_tickflag) yield break;
        while (m_tickflag)
        {
            // A new WaitForSeconds is built on each pass, so a change to timerGCRate applies from
            // the next wait.
            yield return new WaitForSeconds(timerGCRate);
            checkForGCTick();
        }
        yield break;
    }

    /// <summary>
    /// Looks up each material's shader again by name with Shader.Find. Inactive children are
    /// included because GetComponentsInChildren is passed true.
    /// </summary>
    void check_render(UnityEngine.Object obj)
    {
        // Only names with "ava", "sce" or "obj" reach the shader pass.
        if (obj.name.IndexOf("ava") == -1 && obj.name.IndexOf("sce") == -1 && obj.name.IndexOf("obj") == -1)
            return;

        GameObject go = obj as GameObject;
        if (obj != null)
        {
            Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
            if (renders == null)
                return;
            else
            {
                for (int i = 0; i < renders.Length; ++i)
                {
                    if (renders[i].GetType() == typeof(ParticleSystemRenderer)) continue;
                    // sharedMaterials are the material assets themselves, so the change reaches
                    // every renderer sharing them, not just this clone.
                    Material[] ms = renders[i].sharedMaterials;
                    if (ms == null) continue;
                    for (int j = 0; j < ms.Length; ++j)
                    {
                        if (ms[j] == null) continue;
                        ms[j].shader = Shader.Find(ms[j].shader.name);

                    }
                }
            }
        }
    }
    /// <summary>
    /// A new buffered bundle starts at level 1. The first tick takes it to 0 and the second unloads
    /// it, so an unused bundle lives 5 to 10 seconds at the default rate. Any
    /// loadAssetBundleFromBuffer hit resets the countdown.
    /// </summary>
    void checkForGCTick()
    {
        if (m_dicBundleBufferPool.Count == 0)
            return;


        List<string> freeBundleList = new List<string>();
        foreach (KeyValuePair<string, GCPriority> pair in m_dicGCTick)
        {
            if (pair.Value.curLevel == GCPriority.EM_Level.LV_DELETE_NOW)
            {
                freeBundleList.Add(pair.Key);
            }
            else
                pair.Value.update();
        }

        for (int i = 0; i < freeBundleList.Count; i++)
        {
            if (m_dicBundleBufferPool.ContainsKey(freeBundleList[i]))
            {
                // Unload(false) frees the bundle but leaves objects already loaded from it alive;
                // UnloadUnusedAssets below then releases the unreferenced ones.
                m_dicBundleBufferPool[freeBundleList[i]].Unload(false);
                m_dicBundleBufferPool.Remove(freeBundleList[i]);
                m_dicGCTick.Remove(freeBundleList[i]);
            }
        }
        if (freeBundleList.Count > 0)
        {
            callUnloadUnusedAssets();
            freeBundleList.Clear();
        }
    }
    #endregion

    #region AssetBundle load

    //unload from memmery when if not use
    public void unLoadStaticBundle(string strName, bool unLoadUseAsset = false)
    {
        removeStaticBundle(strName, unLoadUseAsset);
    }
    /// <summary>
    /// Removes the entry before unloading, and an unknown name does nothing. With unLoadUseAsset
    /// true, objects loaded from the bundle are destroyed too.
    /// </summary>
    public void removeStaticBundle(string strName, bool unLoadUseAsset = false)
    {
        if (m_dicBundleStaticPool.ContainsKey(strName))
        {
            AssetBundle ab = m_dicBundleStaticPool[strName];
            m_dicBundleStaticPool.Remove(strName);
            ab.Unload(unLoadUseAsset);
        }
    }
    /// <summary>
    /// Takes the text after the last '/' and drops the last extension: "data/ava/ava_hero.ab" gives
    /// "ava_hero". A name with no '.' makes Substring throw. Same-named files in different folders
    /// share one pool key.
    /// </summary>
    string get_bundle_name(string strPath)
    {
        string bundle_name = strPath.Substring(strPath.LastIndexOf('/') + 1);
        bundle_name = bundle_name.Substring(0, bundle_name.LastIndexOf('.'));
        return bundle_name;
    }
    /// <summary>
    /// Checks the static pool first, then the buffer pool, and returns null when neither holds the
    /// name. A buffer hit resets the bundle's GC countdown, which is what keeps a bundle in use
    /// alive.
    /// </summary>
    public AssetBundle loadAssetBundleFromBuffer(string bundle_name)
    {


        AssetBundle ab = null;
        if (m_dicBundleStaticPool.ContainsKey(bundle_name))
        {
            ab = m_dicBundleStaticPool[bundle_name];
        }
        else if (m_dicBundleBufferPool.ContainsKey(bundle_name))
        {
            ab = m_dicBundleBufferPool[bundle_name];
            m_dicGCTick[bundle_name].reset();
        }
        return ab;
    }


    /// <summary>
    /// isStatic picks the pool only for a fresh load; a bundle already buffered is returned and
    /// stays buffered. The loop runs at most once, since both branches break.
    /// </summary>
    public AssetBundle loadAssetBundle(string strPath, bool isStatic = true)
    {

        string bundle_name = get_bundle_name(strPath);

        AssetBundle ab = loadAssetBundleFromBuffer(bundle_name);
        while (ab == null)
        {
            ab = AssetBundle.CreateFromFile(strPath);
            if (ab != null)
            {
                if (isStatic)
                    m_dicBundleStaticPool.Add(bundle_name, ab);
                else
                {
                    m_dicBundleBufferPool.Add(bundle_name, ab);
                    m_dicGCTick.Add(bundle_name, new GCPriority(1));
                }
                break;
            }
            else
            {
                // A missing or unreadable file logs a warning and returns null without pooling
                // anything.
                DebugConsole.LogWarn(string.Format("AssetBundle not exist :{0} ", strPath), 3);
                break;
            }
        }
        return ab;
    }

    //load from buffer
    public void loadAssetBundleAsyn(string path, EVENT_ELEMENT callBack, bool isStatic = true)
    {
        // A pooled bundle reaches callBack within this call; otherwise the callback runs in a
        // later frame.
        string bundle_name = get_bundle_name(path);
        AssetBundle ab = loadAssetBundleFromBuffer(bundle_name);
        if (ab != null)
            callBack(ab);
        else
        {
            // Two async requests for the same uncached bundle both load it; the second to finish
            // uses the one the first pooled.
            StartCoroutine(start_Asyn_assetbundle(path, bundle_name, callBack, isStatic));
        }
    }
    IEnumerator start_Asyn_assetbundle(string path, string bundle_name, EVENT_ELEMENT callBack, bool isStatic = true)
    {

        //load from ab cache
        WWW www = new WWW("file:///" + path);
        yield return www;
        if (www.error == null || www.error == string.Empty)
        {
            if (callBack != null)
            {
                // Another load may have pooled the same bundle during the wait; that one is handed on.
                AssetBundle ab = loadAssetBundleFromBuffer(bundle_name);
                if (ab != null)
                    callBack(ab);
                else if ((ab = www.assetBundle) != null)
                {
                    if (isStatic)
                        m_dicBundleStaticPool.Add(bundle_name, ab);
                    else
                    {
                        m_dicBundleBufferPool.Add(bundle_name, ab);
                        m_dicGCTick.Add(bundle_name, new GCPriority(1));
                    }
                    callBack(ab);
                }
                else
                {
                    DebugConsole.LogWarn(string.Format("Streaming AssetBundle not exist :{0} ", path), 3);
                }
            }
        }
        else
        {
            DebugConsole.LogWarn(string.Format("WWW error :{0} ", www.error), 3);
        }

        www.Dispose();
    }

    //====================load object asyn ========================
    public void setEndPoint(EVENT_VOID ecall)
    {
        // With an empty queue the callback runs now and is cleared; otherwise check_asyn_load_list
        // calls it when the last item is removed.
        EP_callBack = ecall;
        if (m_LstLoaderList.Count == 0 && EP_callBack != null)
        {
            EP_callBack();
            EP_callBack = null;
        }
    }
    /// <summary>
    /// The bundle goes into the buffer pool, so the GC tick frees it once it stops being used.
    /// Returns null when the bundle or asset is missing.
    /// </summary>
    public UnityEngine.Object loadObject(string strPath, string assetName, bool isClone = true)
    {
        UnityEngine.Object obj = null;

        AssetBundle ab = loadAssetBundle(strPath, false);
        if (ab != null)
        {
            UnityEngine.Object asset = ab.Load(assetName, typeof(GameObject));
            if (asset != null)
            {
                if (isClone)
                {
                    // Instantiate appends "(Clone)" to the name, so the name is set back to
                    // assetName after the shader pass.
                    obj = UnityEngine.Object.Instantiate(asset);

                    check_render(obj);
                    obj.name = assetName;
                }
                else
                {
                    obj = asset;
                }
            }
            else
            {
                DebugConsole.LogWarn(string.Format("Object {0} not exist in AssetBundle ", assetName), 3);
            }
        }
        return obj;
    }

    /// <summary>
    /// Enqueues the request, which Update starts on a later frame; each enqueue raises the progress
    /// denominator.
    /// </summary>
    public void loadObjectAsyn(AssetInfo ai)
    {
        m_LstLoaderList.Add(ai);
        m_loaderListMaxCount++;
    }
    public void loadObjectAsyn(string path, string assetName, EVENT_ELEMENT eCall, int id = 0, object param = null, bool isClone = true)
    {
        AssetInfo ai = new AssetInfo();
        ai.path = path;
        ai.name = assetName;
        ai.id = id;
        ai.param = param;
        ai.isClone = isClone;
        ai.callback = eCall;
        m_LstLoaderList.Add(ai);
        m_loaderListMaxCount++;
    }
    /// <summary>
    /// One queue item per run; m_isUnitLoading stops Update from starting another until
    /// check_asyn_load_list clears it.
    /// </summary>
    IEnumerator start_Asyn_Load()
    {
        m_isUnitLoading = true;
        // Struct copy of the head item; data set below lives only in this copy, which is what the
        // callback receives.
        AssetInfo aInfo = m_LstLoaderList[0];
        string bundle_name = get_bundle_name(aInfo.path);

        AssetBundle tmpBundle = loadAssetBundleFromBuffer(bundle_name);
        if (tmpBundle == null)
        {
            // Kept in the field so getUnitProgress can report this download.
            www = new WWW("file:///" + aInfo.path);
            yield return www;
            if (www.error == null || www.error == string.Empty)
            {
                // Another load may have pooled the same bundle during the wait; that one is used.
                tmpBundle = loadAssetBundleFromBuffer(bundle_name);
                if (tmpBundle == null && (tmpBundle = www.assetBundle) != null)
                {
                    m_dicBundleBufferPool.Add(bundle_name, tmpBundle);
                    m_dicGCTick.Add(bundle_name, new GCPriority(1));
                }
            }
            else
            {
                DebugConsole.LogWarn(string.Format("Streaming AssetBundle not exist :{0} ", aInfo.path), 3);
            }
            www.Dispose();
            www = null;
        }



        if (tmpBundle != null)
        {
            AssetBundleRequest ab_request = tmpBundle.LoadAsync(aInfo.name, typeof(GameObject));
            yield return ab_request;
            UnityEngine.Object tload = ab_request.asset;
            if (tload != null)
            {
                if (aInfo.isClone)
                {
                    UnityEngine.Object clone = UnityEngine.Object.Instantiate(tload);
                    check_render(clone);
                    clone.name = aInfo.name;
                    aInfo.data = clone;
                }
                else
                {
                    aInfo.data = tload;
                }
            }
            else
            {
                DebugConsole.LogWarn(string.Format("AssetBundleRequest :{0} fail to loadAsync at path({1}) not exist", aInfo.name, aInfo.path), 3);
            }
        }

        if (aInfo.data == null)
        {
            // A missing bundle or asset still yields an object: a CResourceDefault placeholder
            // chosen by the name's prefix, or null if no placeholder applies.
            aInfo.data = CResourceDefault.getInstance().createDefault(aInfo.name);
        }
        if (aInfo.callback != null)
        {
            // check_asyn_load_list runs only after this returns, so an exception here leaves
            // m_isUnitLoading true and Update starts no further item.
            aInfo.callback(aInfo);
            //eCall回调函数内部回收
        }
        check_asyn_load_list();
    }
    /// <summary>
    /// Pops the finished head item. If that empties the queue, the end point fires once and the
    /// progress count resets. m_isUnitLoading is cleared last so that the next Update may start the
    /// following item.
    /// </summary>
    void check_asyn_load_list()
    {
        if (m_LstLoaderList.Count > 0)
        {
            m_LstLoaderList[0].release();
            m_LstLoaderList.RemoveAt(0);

            if (m_LstLoaderList.Count <= 0)
            {
                m_LstLoaderList.Clear();
                if (EP_callBack != null)
                {
                    EP_callBack();
                    EP_callBack = null;
                }
                m_loaderListMaxCount = 0;
            }

            m_isUnitLoading = false;
        }
    }
    void Update()
    {
        // Polled every frame; the flag keeps at most one start_Asyn_Load running.
        if (m_LstLoaderList.Count > 0 && m_isUnitLoading == false)
        {
            StartCoroutine(start_Asyn_Load());
        }
    }

    #endregion
    /// <summary>
    /// Unloads buffered bundles and empties the pool and tick map, so later loads read them again.
    /// </summary>
    public void unloadBuffer()
    {//remove the cache of all the unitybundle and reload when need.

        foreach (KeyValuePair<string, AssetBundle> pair in m_dicBundleBufferPool)
        {
            if (pair.Value != null)
                pair.Value.Unload(false);

        }
        // The tick map is cleared with the pool so that both keep the same keys.
        m_dicBundleBufferPool.Clear();
        m_dicGCTick.Clear();
    }
    /// <summary>
    /// Stops the tick loop once its current wait ends, drops queued requests, and unloads both
    /// pools with Unload(true), which also destroys objects loaded from them. Clearing g_instance
    /// makes the next getInstance build a new component over the now empty static pools.
    /// </summary>
    public void release()
    {
        m_tickflag = false;
        for (int i = 0; i < m_LstLoaderList.Count; i++)
        {
            m_LstLoaderList[i].release();
        }
        m_LstLoaderList.Clear();

        foreach (KeyValuePair<string, AssetBundle> pair in m_dicBundleBufferPool)
        {
            if (pair.Value != null)
                pair.Value.Unload(true);

        }

        foreach (KeyValuePair<string, AssetBundle> pair in m_dicBundleStaticPool)
        {
            if (pair.Value != null)
                pair.Value.Unload(true);

        }
        m_dicBundleBufferPool.Clear();
        m_dicBundleStaticPool.Clear();
        m_dicGCTick.Clear();
        g_instance = null;
    }
}
