/*
 * Checks a server version number and brings downloaded asset bundles in line with a server
 * manifest. Awake loads the local manifest (version.txt) into table_localAssetVer, creating it
 * from sourceVersion if it is missing, and shows its version. A double tap in Update starts the
 * check, guarded so only one request runs at a time. If the server version matches, scene 1 loads
 * a second later through CTimer. Otherwise the server manifest is fetched, compared entry by entry
 * into update and delete tables, and CAssetUpdateManager takes over. Every failure shows a message
 * box whose button calls checkForWebVersion again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

public class CVersionManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored.
    /// </summary>
    public static CVersionManager Instance;

    #region ui
    public UILabel label;
    public UILabel label_info;
    #endregion


    //本地版本资源 <AssetBundleName,VersionCode>
    public Dictionary<string, string> table_localAssetVer;
    //远程版本资源 <AssetBundleName,VersionCode>
    public Dictionary<string, string> table_webAssetVer;
    //需要更新的资源 <AssetBundleName,VersionCode>
    public Dictionary<string, string> table_updateAsset;
    //需要删除的资源 <AssetBundleName,VersionCode>
    public Dictionary<string, string> table_deleteAsset;

    //需要加载的资源名称队列
    List<string> list_assetToLoad;
    //需要删除的资源名称队列
    List<string> list_assetToDelete;

    /// <summary>
    /// Set by the first double tap and not cleared here; retries go through the message box buttons
    /// instead.
    /// </summary>
    public bool isStart = false;

    private string m_web_version = string.Empty;
    private string m_current_version = string.Empty;
    public string CurrentVersion
    {
        get
        {
            return m_current_version;
        }
    }

    /// <summary>
    /// Version written to a new local manifest when none exists.
    /// </summary>
    public string sourceVersion = "1.00";

    public List<string> ListAssetToLoad
    {
        get
        {
            return list_assetToLoad;
        }
    }

    public List<string> ListAssetToDelete
    {
        get
        {
            return list_assetToDelete;
        }
    }

    /// <summary>
    /// Blocks a second request while a version check or manifest download is running; every outcome
    /// of both coroutines clears it.
    /// </summary>
    bool m_isGettingVersion = false;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        m_current_version = getCurrentVersion();
        if(label != null)
        {
            label.text = "version_" + m_current_version;
        }
    }

    void Start()
    {
        DebugConsole.Log("正在检查更新");
        UIDownLoadSlider.Instance.setActive(false);
    }

    void Update()
    {
        // CMainwork ticks CTimer only in scene 1; here this flow ticks the timers it and
        // CAssetUpdateManager add to load scene 1.
        CTimer.getInstance().onUpdate();
        if (!isStart && InputMotion.DeviceInputDoubleDown())
        {
            isStart = true;
            label_info.gameObject.SetActive(false);
            checkForWebVersion();
        }
    }

    public string getCurrentVersion()
    {
        // The manifest holds key=value lines: a "version" entry plus one version per asset bundle
        // name.
        FileInfo version_tableFile = new FileInfo(GlobalPath.FILE_PATH + "/version.txt");
        string code = sourceVersion;
        table_localAssetVer = new Dictionary<string, string>();
        //本地存在清单文件 从现有清单中读取
        if (version_tableFile.Exists)
        {
            StreamReader reader = new StreamReader(version_tableFile.FullName);

            StringReader sr = new StringReader(reader.ReadToEnd());
            table_localAssetVer = CFileTable.getFileTable(sr);
            // Throws KeyNotFoundException if the manifest has no "version" entry.
            code = table_localAssetVer["version"];

            sr.Close();
            sr.Dispose();
            reader.Close();
            reader.Dispose();
        }
        //本地不存在清单文件 从配置项中读取并创建清单文件
        else
        {
            // On first run the manifest is written with the version line only, so every server
            // bundle counts as new.
            StreamWriter writer = version_tableFile.CreateText();
            writer.WriteLine("version=" + sourceVersion);

            table_localAssetVer.Add("version", sourceVersion);
            code = sourceVersion;
            writer.Close();
            writer.Dispose();

        }

        return code;
    }

    public void checkForWebVersion()
    {
        if (!m_isGettingVersion)
        {
            m_isGettingVersion = true;//只允许开启一个请求
            StartCoroutine(IcheckForWebVersion(GlobalPath.ASSET_UPGRADE_PATH + "version/version.php"));
        }
    }

    IEnumerator IcheckForWebVersion(string _path)
    {
        WWW www = new WWW(_path);
        yield return www;

        if (www.error != null)
        {
            m_isGettingVersion = false;
            DebugConsole.Log(www.error);
            CMessageBox.getInstance().showMessageBox("请求错误：无法获取版本号", "重新获取", checkForWebVersion);
            www.Dispose();

        }
        else
        {
            if (www.text == string.Empty)
            {
                m_isGettingVersion = false;
                www.Dispose();
                CMessageBox.getInstance().showMessageBox("版本错误:空的版本号", "重新获取", checkForWebVersion);

            }
            else
            {
                m_web_version = www.text;

                DebugConsole.Log("最新版本:" + m_web_version);

                // Versions compare as raw text, not as numbers, so "1.0" and "1.00" count as
                // different and trigger an update.
                if (CurrentVersion != m_web_version)
                {
                    //如果本地的版本号与服务器的版本号不同就可以进行更新
                    DebugConsole.Log("正在请求更新....");
                    StartCoroutine(downloadAssetTable(GlobalPath.ASSET_UPGRADE_PATH + "version/version.txt"));
                }
                else
                {
                    //否则就不用更新
                    m_isGettingVersion = false;
                    // One-shot timer that loads scene 1 after one second; it fires because Update
                    // ticks CTimer.
                    CTimer.getInstance().addTimer(1.0f, new EVENT_ELEMENT(StartGame), true, 1);
                }
                www.Dispose();

            }
        }

    }

    private void StartGame(object e)
    {
        Application.LoadLevel(1);
    }

    IEnumerator downloadAssetTable(string _path_file)
    {
        WWW www = new WWW(_path_file);
        yield return www;
        if (www.error != null)
        {
            m_isGettingVersion = false;
            DebugConsole.Log(www.error);
            CMessageBox.getInstance().showMessageBox("更新错误：无法获取更新列表", "重新请求", checkForWebVersion);

            www.Dispose();
        }
        else
        {
            if (www.text != string.Empty)
            {
                // The tables must be filled before CAssetUpdateManager starts, as it works from
                // this object's update and delete tables.
                updateVersionTable(www.text);

                m_isGettingVersion = false;
                DebugConsole.Log("开始更新资源");
                UIDownLoadSlider.Instance.setActive(true);
                CAssetUpdateManager.getInstance().startAssetUpdate();
            }
            else
            {
                m_isGettingVersion = false;
                CMessageBox.getInstance().showMessageBox("更新错误：空的更新列表 ", "重新请求", checkForWebVersion);

            }
            www.Dispose();

        }

    }



    /// <summary>
    /// Builds table_updateAsset from server entries that are new or differ locally, and
    /// table_deleteAsset from local entries the server lacks. Local {a=1, b=2, d=1} against server
    /// {a=1, b=3, c=1} gives update {b=3, c=1} and delete {d=1}.
    /// </summary>
    private void updateVersionTable(string _versiontabletext)
    {
        table_webAssetVer = new Dictionary<string, string>();
        StringReader sr = new StringReader(_versiontabletext.Trim());
        table_webAssetVer = CFileTable.getFileTable(sr);
        sr.Close();

        table_deleteAsset = new Dictionary<string, string>();
        table_updateAsset = new Dictionary<string, string>();


        foreach (KeyValuePair<string, string> kvp in table_webAssetVer)
        {
            string strKey = kvp.Key;
            string strValue = kvp.Value;
            strKey.Trim();
            strValue.Trim();

            // The version line is skipped, so it never counts as an asset to update.
            if (strKey == "version")
                continue;

            if (table_localAssetVer.ContainsKey(strKey))
            {
                //镜像中服务器端的AssetName匹配
                string clientValue = table_localAssetVer[strKey];
                if (clientValue != strValue)
                {
                    table_updateAsset.Add(strKey, strValue);
                }
            }
            else
            {
                table_updateAsset.Add(strKey, strValue);
            }

        }

        //1.2加入客户端比服务器多出汇编情况判断,用于删除无效汇编
        foreach (KeyValuePair<string, string> kvp in table_localAssetVer)
        {
            string strKey = kvp.Key;
            string strValue = kvp.Value;
            strKey.Trim();
            strValue.Trim();

            // The local "version" key is marked for deletion only if the server manifest has no
            // "version" entry.
            if (!table_webAssetVer.ContainsKey(strKey))
            {
                table_deleteAsset.Add(strKey, strValue);
            }

        }


    }
    /// <summary>
    /// Rewrites the local manifest from table_localAssetVer as key=value lines, the format
    /// getCurrentVersion reads back; it does nothing while the table is null.
    /// </summary>
    public void updateLocalVersion()
    {
        if (table_localAssetVer != null)
        {
            FileInfo pFile = new FileInfo(GlobalPath.FILE_PATH + "/version.txt");
            StreamWriter sw = pFile.CreateText();
            foreach (KeyValuePair<string, string> kvp in table_localAssetVer)
            {
                string strKey = kvp.Key;
                string strValue = kvp.Value;

                string strLine = strKey + "=" + strValue;
                sw.WriteLine(strLine);

            }
            sw.Close();
            sw.Dispose();

        }

    }

}
