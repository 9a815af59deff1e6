/*
 * Works out which version packages the game needs and starts installing or downloading them
 * through CGameFileUpdate. Awake publishes the singleton and Start reads the stored version into
 * the static version_current. check_for_install compares that version with the base package's and
 * either starts an install or reports that none is needed. start_update downloads the version
 * list, selects the packages that come after the current version, and sums their sizes. Large
 * updates wait for the player's confirmation in a message box; small ones begin at once with the
 * caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// One entry of the version list: a package version and its size in bytes, summed to decide whether
/// to ask before downloading.
/// </summary>
public struct Update_File_Info
{
    public string version;
    public int file_size;

    public static Update_File_Info create(string ver, int tsize)
    {
        Update_File_Info ret;
        ret.file_size = tsize;
        ret.version = ver;
        return ret;
    }
}

public class CGameVersion : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so getInstance returns null before any CGameVersion has woken.
    /// </summary>
    static CGameVersion g_instance;

    public static CGameVersion getInstance()
    {
        return g_instance;
    }

    string version_web_file = string.Empty;
    string version_basepackage = "0";
    /// <summary>
    /// Static so CGameUpdateView can read it through Version_Current; it stays "0" when no version
    /// file exists.
    /// </summary>
    static string version_current = "0";
    public static string Version_Current
    {
        get
        {
            return version_current;
        }
    }
    /// <summary>
    /// Both lists are kept in fields so version_start_update_file can start the download after the
    /// player confirms.
    /// </summary>
    List<Update_File_Info> update_file_lst;
    List<string> update_list;

    /// <summary>
    /// Holds the caller's callback while the size prompt is open.
    /// </summary>
    EVENT_ELEMENT start_update_callback;

    void Start()
    {
        version_current = get_local_version();
    }

    //下载版本文件
    public void start_update(EVENT_ELEMENT callback)
    {
        StartCoroutine(coroutine_start_update(GlobalPath.ASSET_UPGRADE_PATH + "version.txt", callback));
    }

    IEnumerator check_for_install(EVENT_ELEMENT callback_check_install, EVENT_ELEMENT callback_after_install)
    {
        // Reads the base package version shipped in StreamingAssets; if that read fails, the base
        // version is treated as "0", so no install is started.
        WWW www_stream = new WWW(GlobalPath.PATH_STREAMINGASSETS + "/base.rev");
        yield return www_stream;
        if (string.IsNullOrEmpty(www_stream.error))
        {
            version_basepackage = www_stream.text.Trim();
        }
        else
        {
            version_basepackage = "0";
        }

        DebugConsole.Log("CurrentVersion: " + version_current,1);
        DebugConsole.Log("BaseVersion: " + version_basepackage,1);
        // Versions compare as integers, so int.Parse throws if either text is not a whole number.
        if (int.Parse(version_current) < int.Parse(version_basepackage))
        {
            callback_check_install(true);
            // Reports the install as needed before starting it, so the view can show install
            // progress.
            CGameFileUpdate.getInstance().start_install_game(callback_after_install);
        }
        else
        {
            callback_after_install(false);
        }
    }

    public void start_install(EVENT_ELEMENT callback_check_install, EVENT_ELEMENT callback_after_install)
    {
        StartCoroutine(check_for_install(callback_check_install, callback_after_install));
    }

    public void refresh()
    {
        version_current = get_local_version();
    }

    private string get_local_version()
    {
        FileInfo fileinfo = new FileInfo(GlobalPath.FILE_PATH + "/version");
        if (fileinfo.Exists)
        {
            StreamReader sr = fileinfo.OpenText();
            // Besides returning the value, this also writes it to version_current.
            version_current = sr.ReadToEnd().Trim();
            sr.Close();
            return version_current;
        }
        else
        {
            return "0";
        }
    }

    void Awake()
    {
        g_instance = this;
    }

    private void update_call_back(object e)
    {
        version_current = get_local_version();
    }

    IEnumerator coroutine_start_update(string webfilePath, EVENT_ELEMENT callback)
    {
        CGameFileUpdate.info_updatefile_tag = "正在检查版本号";

        version_current = get_local_version();
        DebugConsole.Log("update url:" + webfilePath,1);
        WWW www = new WWW(webfilePath);
        yield return www;
        // On a download error the caller gets false, and no package list is built.
        if (www.error != null)
        {
            CMessageBox.getInstance().showMessageBox("出错了!请检查网络是否连接", "好滴", null);
            DebugConsole.LogError("version error:" + www.error + ">>" + webfilePath, 2, string.Empty, string.Empty);
            if (callback != null)
            {
                callback(false);
            }
            yield break;
        }

        CHttpHelper.SendInformationPoint(8, "0", " ");

        update_file_lst = new List<Update_File_Info>();
        update_list = get_update_list(www.text, version_current, ref update_file_lst);

     	//检查更新包大小，当大于2M时 需要确认

        float size = 0f;

        for(int i = 0; i < update_file_lst.Count; i++)
        {
            size += update_file_lst[i].file_size;
        }

        // Bytes become whole megabytes by truncation: 2.9 MB gives 2, so no prompt, while
        // 3,500,000 bytes gives 3 and asks first.
        size = (int)(size/(1024 * 1024));

        if(size > 2f)
        {
            // The callback is stored so that version_start_update_file, named in this call, can
            // pass it on.
            CMessageBox.show(string.Format("本次更新包大小为 {0}Mb ,建议在wifi环境下更新",size),"开始更新","Enter","version_start_update_file");
            start_update_callback = callback;

        }
        else
        {

            CGameFileUpdate.getInstance().start_update_file(update_list, callback);
        }
    }

    void version_start_update_file()
    {
        // Does nothing if no version list was parsed.
        if(update_list != null)
        {
            CGameFileUpdate.getInstance().start_update_file(update_list,start_update_callback);
        }
    }

    /// <summary>
    /// Returns the versions listed after current_version and fills update_file_lst with their
    /// entries. For listed versions 3, 4, 5: current 4 gives [5]; current 5 gives an empty list;
    /// current 7, not listed, gives all three.
    /// </summary>
    private List<string> get_update_list(string version_file, string current_version, ref List<Update_File_Info> update_file_lst)
    {
        List<string> lst_ret = new List<string>();
        List<string> lst = new List<string>();
        List<Update_File_Info> update_file_all_lst = new List<Update_File_Info>();

        if (version_file == null || version_file == string.Empty)
        {
            return lst_ret;
        }

        StringReader reader = new StringReader(version_file);

        // The first line is read and skipped; entries start on the second line.
        string first = reader.ReadLine();
        string line = string.Empty;
        while ((line = reader.ReadLine()) != null)
        {
            if (!(line.Trim() == string.Empty))
            {
                // The version is the text between the first ':' and the last ".zip", so
                // "a:5.zip,300" gives version "5" and size 300.
                string version = line.Substring(line.IndexOf(':') + 1);
                version = version.Substring(0, version.LastIndexOf(".zip"));
                int size = 0;
                // A size that does not parse stays 0 and adds nothing to the prompt total.
                int.TryParse(line.Substring(line.IndexOf(',') + 1), out size);

                update_file_all_lst.Add(Update_File_Info.create(version.Trim(), size));
                lst.Add(version.Trim());
            }
        }

        bool found_current = false;
        for (int i = 0; i < update_file_all_lst.Count; i++)
        {
            if (current_version == update_file_all_lst[i].version)
            {
                found_current = true;
            }
            else if (found_current)
            {
                lst_ret.Add(update_file_all_lst[i].version);
                update_file_lst.Add(update_file_all_lst[i]);
            }
        }
        // With the current version missing from the list, every package is downloaded, in list
        // order.
        if (!found_current)
        {
            lst_ret = lst;
            update_file_lst = update_file_all_lst;
        }

        return lst_ret;
    }

}
