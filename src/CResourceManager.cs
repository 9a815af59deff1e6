/*
 * Resolves asset names to bundle file paths by their prefix and serves objects from three sources
 * in turn: CResourcePool, then the bundle through CAssetBundleManager, then a CResourceDefault
 * placeholder. load does this synchronously. loadAsyn answers from the pool at once or queues the
 * request with CAssetBundleManager, which later delivers the filled AssetInfo to the callback. It
 * is a plain lazily created singleton, not a component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CResourceManager
{
    static Dictionary<string, int> bo;

    private static CResourceManager g_instance;
    public static CResourceManager getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CResourceManager();
        }
        return g_instance;
    }
    public Texture getPackageTexture(string packName, string texName)
    {
        TexturePackage tp =  getPackage<TexturePackage>(packName);
        if (tp != null)
            return tp.getTexture(texName);
        return null;
    }
    /// <summary>
    /// Loads the bundle into the static pool, where it stays until removed. Returns component T
    /// from the bundle's main asset, or null when the bundle, main asset or component is missing.
    /// </summary>
    public T getPackage<T>(string packName) where T : UnityEngine.Component
    {
        AssetBundle ab = loadAssetBundle(packName, true);
        if (ab != null)
        {
            GameObject go = (GameObject)ab.mainAsset;
            if (go != null)
                return go.GetComponent<T>();
        }

        return null;
    }
    /// <summary>
    /// A pooled object is activated and given to eCall within this call; otherwise eCall runs from
    /// the queue in a later frame. Exceptions, including ones from eCall, are logged and not
    /// rethrown.
    /// </summary>
    public void loadAsyn(string strName, EVENT_ELEMENT eCall, int nid = 0, object param = null, bool isClone = true)
    {

        try
        {
            if (strName == null || strName == string.Empty)
            {
                DebugConsole.LogWarn("ResourceManager.loadAsys()>asset name is null", 3);
                return;

            }

            AssetInfo ai = new AssetInfo();
            ai.path = get_asset_path(strName);
            ai.id = nid;
            ai.isClone = isClone;
            ai.param = param;
            ai.name = strName;
            ai.callback = eCall;
            ai.data = findInPool(strName);
            if (ai.data != null)
            {
                GameObject go = ai.data as GameObject;
                if (!go.activeSelf)
                    go.SetActive(true);
                eCall(ai);
            }
            else
            {
                CAssetBundleManager.getInstance().loadObjectAsyn(ai);
            }
        }
        catch (System.Exception e)
        {
            DebugConsole.LogError(e.Message,2);
            DebugConsole.LogError(e.StackTrace,2);
        }
    }
    public Object load(string strName, bool isClone = true)
    {
        if (strName == null || strName == string.Empty)
        {
            DebugConsole.LogWarn("ResourceManager.load()>asset name is null", 3);
            return null;
        }

        GameObject go = null;
        if ((go = findInPool(strName)) == null)
        {
            // The implicit bool of UnityEngine.Object is false for null or destroyed objects, so
            // either case falls through to the placeholder.
            if (!(go = findInBundle(strName, isClone)))
            {
                go = CResourceDefault.getInstance().createDefault(strName);
            }
        }

        if (go != null)
            go.SetActive(true);
        else
            DebugConsole.LogWarn("CResourceMoanager.load()> can not find asset to load : " + strName,3);

        return go;
    }
    public void recoverObject(GameObject Obj, bool uninstallMonoBehaviour = false, int priorityLevel = CRecyleType.Original)
    {
        CResourcePool.getInstance().recoverObject(Obj, uninstallMonoBehaviour, priorityLevel);
    }

    /// <summary>
    /// strName is an asset name mapped through get_asset_path; loadAssetBundleAtPath takes a ready
    /// file path instead.
    /// </summary>
    public AssetBundle loadAssetBundle(string strName, bool isStatic = true)
    {
        return CAssetBundleManager.getInstance().loadAssetBundle(get_asset_path(strName), isStatic);
    }
    public AssetBundle loadAssetBundleAtPath(string strPath, bool isStatic = true)
    {
        return CAssetBundleManager.getInstance().loadAssetBundle(strPath, isStatic);
    }
    public void setAsynEndPoint(object param, EVENT_VOID eCall)
    {

        CAssetBundleManager.getInstance().setEndPoint(eCall);
    }

    GameObject findInPool(string strName)
    {
        return (GameObject)CResourcePool.getInstance().findObject(strName);
    }
    GameObject findInBundle(string strName, bool isClone)
    {
        string strPath = get_asset_path(strName);
        return (GameObject)CAssetBundleManager.getInstance().loadObject(strPath, strName, isClone);
    }
    #region Operations
    /// <summary>
    /// tType acts as the prefix for get_file_path, and no extension is added before the file is
    /// checked on disk.
    /// </summary>
    public static bool checkAssetExist(string tType,string fileName)
    {
        string path =  get_file_path(tType, fileName);
        System.IO.FileInfo fi = new System.IO.FileInfo(path);
        if(fi.Exists)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does in one call what callGC, callCachingClear and callUnloadUnusedAssets on
    /// CAssetBundleManager do separately.
    /// </summary>
    public static void cleanCache()
    {
        System.GC.Collect();
        Caching.CleanCache();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The text before the first '_' picks the folder: "ava_hero" gives PATH_AVATAR + "/ava_hero" +
    /// Extension. A name without '_' has an empty prefix and falls to PATH_ASSETBUNDLE. A null or
    /// empty name only logs a warning and is not rejected.
    /// </summary>
    private static string get_asset_path(string strName)
    {
        if (strName == null || strName == string.Empty)
            DebugConsole.LogWarn("CResourceManager.parseName(); param is Invalid",3);

        string prefix = string.Empty;
        int underscore = strName.IndexOf('_');
        if (underscore != -1)
        {
            prefix = strName.Substring(0, underscore);
        }
        string path =  get_file_path(prefix, strName);
        return path + GlobalPath.Extension;
    }

    private static string get_file_path(string tag, string strName)
    {
        switch (tag)
        {
            // Every efx name maps to the same file, PATH_EFFECT + "/efx". All effects therefore
            // come from one bundle, and loadObject tells them apart by asset name.
            case "efx":
                return GlobalPath.PATH_EFFECT + "/efx";
            case "ava":
                return GlobalPath.PATH_AVATAR + "/" + strName;
            case "obj":
                return GlobalPath.PATH_OBJECT + "/" + strName;
            case "sce":
                return GlobalPath.PATH_SCENE + "/" + strName;
            case "tex":
                return GlobalPath.PATH_TEX + "/" + strName;
            case "wav":
                return GlobalPath.PATH_WAV + "/" + strName;
            case "sky":
                return GlobalPath.PATH_SKY + "/" + strName;
            case "cfg":
                return GlobalPath.PATH_CONFIGURE + "/" + strName;
            case "ui":
                return GlobalPath.PATH_UI + "/" + strName;
            case "anim":
                return GlobalPath.PATH_ANIM + "/" + strName;
            default:
                return GlobalPath.PATH_ASSETBUNDLE + "/" + strName;

        }
    }
    #endregion
}
