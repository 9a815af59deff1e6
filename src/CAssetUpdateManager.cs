/*
 * Downloads changed assets one after another into the persistent file folder, deletes obsolete
 * ones, keeps the local version table in step, and then loads the next scene. startAssetUpdate
 * runs the download pass first and the delete pass second. The download pass builds a list from
 * the version manager's update table and starts a coroutine that fetches one asset per run, then
 * starts itself again for the next index. Update copies the live request's progress each frame so
 * a progress UI can read the single-file and whole values. The finished flag blocks a second
 * download pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CAssetUpdateManager : MonoBehaviour {
	
    /// <summary>
    /// Set only by the first Awake; later instances leave it pointing at the first one.
    /// </summary>
    public static CAssetUpdateManager Instance;                  //单例模式

    private float _time_downLoad_buf;

    /// <summary>
    /// Set back to true when the list is empty or its last asset is saved, which turns later
    /// updateAssetFromNetwork calls into no-ops.
    /// </summary>
    private bool m_isDownloadFinish = true;		                    //是否下载完成
    private bool m_isDownloading;			
    /// <summary>
    /// Position in m_assetList of the asset being fetched; reset to 0 per pass and advanced only
    /// after a successful save, so a retry fetches the same asset again.
    /// </summary>
    private int m_index;						                    //asset索引
    private List<string> m_assetList;	                            //更新的asset列表
    private WWW www;					                            //www
	
    private float m_progress_unit;                                  //当前资源下载进度
    /// <summary>
    /// Fraction of the list saved so far: with 4 assets, after the third save it is 3 / 4 = 0.75.
    /// </summary>
    private float m_progress_whole;                                 //总体下载进度

    public float time_downLoadDelta = 60.0f;                        //两次下载的时间间隔



    #region =============== public porperty ===============

    public bool IsDownloadFinsh
    {
        get { return m_isDownloadFinish; }
    }

    public float DownloadProgress_Single
    {
        get { return m_progress_unit; }
    }

    public float DownloadProgress_Whole
    {
        get { return m_progress_whole; }
    }

    #endregion


    #region =============== singleton ===============

    public static CAssetUpdateManager getInstance()
    {
        return Instance;
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #endregion

    #region =============== MonoBehaviour interface ===============

    /// <summary>
    /// Start clears the finished flag set by its initialiser, so updateAssetFromNetwork returns at
    /// once if it runs before Start.
    /// </summary>
    void Start()
    {
        m_isDownloadFinish = false;
        m_isDownloading = false;
    }

    void Update()
    {
        // Runs every frame so DownloadProgress_Single follows the active request.
        updateProgress();
    }
    #endregion

    #region ============================ asset update ============================

    /// <summary>
    /// 资源更新入口
    /// </summary>
    public void startAssetUpdate()
    {
        // The delete pass runs as soon as the downloads have been started, not after they finish,
        // because the downloading itself continues in a coroutine.
        updateAssetFromNetwork();
        deleteUselessAsset();
    }
   


    void updateProgress()
    {
        // Progress is only copied while downloading, so after the pass ends the last value stays.
        if (m_isDownloading)
        {
            if(www != null)
            {
                m_progress_unit = www.progress;
            }
            else
            {
                m_progress_unit = 0;
            }
        }
    }
	
	/// <summary>
    /// 删除过时的资源，不分私有公共,空间换更新速度
	/// </summary>
    public void deleteUselessAsset()
    {
        if (CVersionManager.Instance.table_deleteAsset == null)
        {
            return;
        }
        int instanceID = gameObject.GetInstanceID();
        foreach (KeyValuePair<string, string> elem in CVersionManager.Instance.table_deleteAsset)
        {
            string assetName = elem.Key;

            DebugConsole.Log("delete: " + assetName);
            // Names whose full path resolves outside FILE_PATH, such as one starting with ../, are
            // skipped, so nothing outside that folder is deleted.
            if (!isInsideFolder(GlobalPath.FILE_PATH + "/", GlobalPath.FILE_PATH + "/" + assetName))
            {
                continue;
            }
            

            FileInfo file = new FileInfo(GlobalPath.FILE_PATH + "/" + assetName);
            // A listed file that is already gone is skipped and its local version entry is left as
            // it is.
            if (file.Exists)
            {
                file.Delete();
				if(CVersionManager.Instance.table_localAssetVer[assetName] != null)
					CVersionManager.Instance.table_localAssetVer.Remove(assetName);
            }
		}
	}

    /// <summary>
    /// 下载更新的资源
    /// </summary>
    public void updateAssetFromNetwork()
    {
        if (m_isDownloadFinish)
        {
            return;
        }

        if (CVersionManager.Instance.table_updateAsset == null)
        {
		    return;
        }

        m_index = 0;
        m_isDownloading = true;
        // The update table's version entry is not a file, so it is not downloaded; it is copied to
        // the local table when the pass ends.
        const string versionKey = "version";

        //加入需要更新的列表
        m_assetList = new List<string>();
        foreach (KeyValuePair<string, string> elem in CVersionManager.Instance.table_updateAsset)
        {
            string assetName = elem.Key;
            if (assetName != versionKey && isInsideFolder(GlobalPath.FILE_PATH + "/", GlobalPath.FILE_PATH + "/" + assetName))
            {
                m_assetList.Add(assetName);
            }
        }

        //如果没有需要下载的文件
        if (m_assetList.Count == 0)
        {
            // With nothing to fetch, the pass completes at once: the web version becomes the local
            // one, the version is saved, both progress values read 1 and the scene load is
            // scheduled.
            m_isDownloadFinish = true;
            m_isDownloading = false;
			CVersionManager.Instance.table_localAssetVer["version"] = CVersionManager.Instance.table_webAssetVer["version"];
			CVersionManager.Instance.updateLocalVersion();
            m_progress_whole = 1.0f;
            m_progress_unit = 1.0f;

            CTimer.getInstance().addTimer(1, new EVENT_ELEMENT(StartGame), true, 1);
			return;
        }

        m_progress_whole = 0;
        m_progress_unit = 0;

        // Progress restarts from 0, and the slider is shown only when at least one asset will be
        // fetched.
        UIDownLoadSlider.Instance.setActive(true);
        //开始下载
        StartCoroutine(IDownLoadSingleAsset());
    }
    
    /// <summary>
    /// 下载单个资源
    /// </summary>
    /// <returns></returns>
    IEnumerator IDownLoadSingleAsset()
    {
        DebugConsole.Log("下载:" + m_assetList[m_index], 1);

        // The coroutine waits here for the request to finish; www stays assigned, so
        // updateProgress can read its progress in the meantime.
        yield return www = new WWW(GlobalPath.ASSET_UPGRADE_PATH + m_assetList[m_index]);

        if (www.error != null)
        {
            DebugConsole.Log(www.error + ":" + m_assetList[m_index], 1);

            // On a request error the index is not advanced; the message box's retry button calls
            // reDownLoadSingleAsset, which fetches the same asset again.
            CMessageBox.getInstance().showMessageBox("更新错误：请求下载更新资源失败", "重新请求", new EventDelegate.Callback(reDownLoadSingleAsset));
        }
        else
        {
            //保存到本地持久化沙盒目录
            if (saveByteAsset(www.bytes, GlobalPath.FILE_PATH + "/" + m_assetList[m_index]))
            {
                //更新本地版本
                if (CVersionManager.Instance.table_localAssetVer.ContainsKey(m_assetList[m_index]))
                {
                    // The version comes from the update table, so the local table marks this asset
                    // as current even if the pass is cut short later.
                    CVersionManager.Instance.table_localAssetVer[m_assetList[m_index]] = CVersionManager.Instance.table_updateAsset[m_assetList[m_index]];
                }
                else
                {
                    CVersionManager.Instance.table_localAssetVer.Add(m_assetList[m_index], CVersionManager.Instance.table_updateAsset[m_assetList[m_index]]);
                }

                m_index++;
                m_progress_whole = (float)m_index / (float)(m_assetList.Count);


                // Each next asset runs in a new coroutine after the finished request is disposed;
                // the chain ends once m_index reaches the list size.
                if (m_index < m_assetList.Count)
                {
                    www.Dispose();
                    StartCoroutine(IDownLoadSingleAsset());
                }
                else
                {
                    //先更新本地版本，以保证下次启动时不必下载完成，直接启动
                    CVersionManager.Instance.table_localAssetVer["version"] = CVersionManager.Instance.table_webAssetVer["version"];
                    CVersionManager.Instance.updateLocalVersion();
                    //下载结束
                    m_isDownloadFinish = true;
                    m_isDownloading = false;

                    CTimer.getInstance().addTimer(1, new EVENT_ELEMENT(StartGame), true, 1);
                }
            }
            
        }
    }

    void StartGame(object e)
    {
        // Loads the scene at build index 1.
        Application.LoadLevel(1);
        
    }

    /// <summary>
    /// 重新请求
    /// </summary>
    protected void reDownLoadSingleAsset()
    {
        // Disposes the failed request before the retry; m_index still points at the asset that
        // failed.
        www.Dispose();
        StartCoroutine(IDownLoadSingleAsset());
    }

    private bool isInsideFolder(string folderPath, string path)
    {
        // Both paths go through Path.GetFullPath, so .. segments are resolved before the check.
        // The root gets a trailing separator, so a sibling folder whose name only begins with the
        // root's name does not match as a prefix. The comparison is ordinal and case-sensitive.
        string root = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        return Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// 保存资源文件
    /// </summary>
    /// <param name="_byte"></param>
    /// <param name="_path_fullname"></param>
    /// <returns></returns>
    protected bool saveByteAsset(byte[] _byte, string _path_fullname)
    {
        try
        {
            // A null byte array returns false without showing a message.
            if (_byte == null)
            {
                return false;
            }

            //如果”处于子目录中的文件“不存在即创建
            DirectoryInfo di = new DirectoryInfo(_path_fullname.Substring(0, _path_fullname.LastIndexOf('/')));
            if (!di.Exists)
            {
                di.Create();
            }
            FileInfo file = new FileInfo(_path_fullname);
            // FileInfo.Create truncates an existing file, so an older copy is overwritten.
            FileStream fileStream = file.Create();
            fileStream.Write(_byte, 0, _byte.Length);
            fileStream.Close();
            return true;
        }
        catch (System.Exception e)
        {
            // Any exception shows its message with a button that retries the current asset through
            // reDownLoadSingleAsset.
            CMessageBox.getInstance().showMessageBox("存储错误:"+e.Message,"OK",new EventDelegate.Callback(reDownLoadSingleAsset));
            return false;
        }
    }

    /// <summary>
    /// 游戏终止更新本地版本
    /// </summary>
    void OnApplicationQuit()
    {
        // Saves the local version table when the game quits in the middle of a pass, so assets
        // that were already saved are recorded as current.
        if (m_isDownloading)
        {
            CVersionManager.Instance.updateLocalVersion();
        }
    }
    #endregion
}
