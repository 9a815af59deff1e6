/*
 * Installs and updates game files from zip packages. Each zip holds a version list plus one .patch
 * file per changed file, and the list decides whether each target under FILE_PATH is added,
 * patched in place or deleted. start_install_game unpacks the bundled base.zip from the data
 * package, and start_update_file downloads named zips from the upgrade address one at a time. Both
 * run their work on a CMyThread, yield until it ends and then pass the result to the callback. The
 * worker thread writes shared static progress fields that the static properties combine for
 * display, and install_zip unpacks into FILE_CACHE_PATH and removes that folder once the list has
 * been handled.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CGameFileUpdate : MonoBehaviour
{
    /// <summary>
    /// The action for each file entry comes from the list's first column: A, D or M, with anything
    /// else UNKNOW, which handle_zipfile leaves untouched.
    /// </summary>
    enum FILE_TYPE
    {
        MODIFY = 0, DELETE = 1, ADD = 2, UNKNOW = 3
    }
    static CGameFileUpdate g_instance;
    //当前下载文件的tag
    static WebDownloader downloader;
	public static string info_updatefile_tag = string.Empty;		//处理资源包显示的字符串信息
    Dictionary<string, FILE_TYPE> m_dic_files;
    List<string> m_lst_folders;

    static float progress_single;       //第i个文件的下载进度
    static float zip_progress_download;
    /// <summary>
    /// Overall unzip progress from on_unzip_progress, from 0 to 1.
    /// </summary>
    static float zip_progress_total;
    static float zip_progress_single;
    /// <summary>
    /// Fraction of list entries that handle_zipfile has processed.
    /// </summary>
    static float zip_progress_handle;
    static string zip_progress_file = string.Empty;
	static Dictionary<string, int> ci;

    int zip_unzip_per_frame = 5;
    int zip_handle_per_frame = 40;

	public static CGameFileUpdate getInstance()
	{
		if (g_instance == null) 
		{
			g_instance = new CGameFileUpdate();
		}
	
		return g_instance;
	}
	
	public static float Download_Progress_ZIP
	{
        get 
        {
            if (downloader != null)
            {
                return downloader.Progress;
            }
            return 0; 
        }
	}
	
	public static float Download_Speed
	{
		get 
		{   
            // Returns -1 when there is no downloader or its progress has reached 1, so a display
            // can tell that there is no live speed.
            if (downloader != null && downloader.Progress < 1f)
            {
                return downloader.Speed;
		    }	
            return -1;	
        }
	}
	
	public static float Single_Progress
	{
        get 
        {
            // The download's progress while it runs; after it, the unzip and install progress.
            if (downloader != null && downloader.Progress < 1f)
            {
                return downloader.Progress;
            }
            return progress_single;
        }
	}
	
	public static float Total_Progress
	{
		get
		{
            // Averages three parts that each range from 0 to 1; when an update ends all three are 1.
            return (Download_Progress_ZIP + zip_progress_total + zip_progress_handle) / 3.0f;
		}
	}
	
	public static float Install_Progress
	{
		get
		{
            // Average of unzip and handling progress: unzip done and half the entries handled
            // gives (1 + 0.5) / 2 = 0.75.
            return (zip_progress_total + zip_progress_handle) / 2.0f;
        }
	}

    string unzip_password
    {
        get { return String.Empty; }
    }

    int unzip_buffersize
    {
        // 409,600 bytes, passed as the buffer size to fy_unzip_init.
        get { return 1024*400; }
    }

    FILE_TYPE stringToEnum(string str)
    {
        if (str == "A") return FILE_TYPE.ADD;               //文件增加
        else if (str == "D") return FILE_TYPE.DELETE;       //文件删除
        else if (str == "M") return FILE_TYPE.MODIFY;       //文件modify
        else return FILE_TYPE.UNKNOW;
    }

    void Awake()
    {
        // Forces a garbage collection and unloads unused assets before the update work starts; the
        // last instance to wake becomes g_instance.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        g_instance = this;
    }

    /// <summary>
    /// Returns 1 when the file is missing or empty and 0 otherwise; on 0 it replaces m_dic_files
    /// and m_lst_folders, which check_folder and handle_zipfile then read.
    /// </summary>
    public int create_update_file_dic(string path)
    {
        FileInfo fi = new FileInfo(path);
        if (!fi.Exists)
        {
            DebugConsole.LogWarn(String.Format("unzip :zip file [{0}] not exist! ", path), 3);
            return 1;
        }

        StreamReader sr = fi.OpenText();
        string all = sr.ReadToEnd();
        sr.Dispose();
        sr.Close();


        //解析删除文件json包的关键项
        if(all == null || all == string.Empty)
        {
            return 1;
        }
        
        m_dic_files = new Dictionary<string, FILE_TYPE>();
        m_lst_folders = new List<string>();

        StringReader sr_temp = new StringReader(all);
        string data = string.Empty;
        // The first line is read and dropped.
        string first = sr_temp.ReadLine(); 
        //首行决定解析模式 暂时不用
        while ((data = sr_temp.ReadLine()) != null)
		{
            if (data != string.Empty)
            {
                // Each later line is split on spaces with empty parts removed, as action, kind and
                // path: for example M f data/a.bin becomes a modify entry for data/a.bin, and A d
                // maps becomes a folder to create.
                string[] fields = data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Lines with fewer than three fields are skipped, and extra fields are ignored, so
                // a path containing a space keeps only its first part.
                if (fields.Length < 3)
                    continue;
                

                // Only folders that are not deleted ("D d") are created.
                if (fields[1] == "d" && fields[0] != "D")
                {
                    //字典项插入
                    m_lst_folders.Add(fields[2]);
                }
                else if (fields[1] == "f")
                {
                    // Dictionary.Add throws on a path that appears twice, and nothing in this
                    // method catches it.
                    m_dic_files.Add(fields[2], stringToEnum(fields[0]));
                }
			}
		}

        return 0;
    }

    /// <summary>
    /// Treats a missing or zero-length file as absent and deletes it; deleting a file that does not
    /// exist does not throw.
    /// </summary>
    bool check_file_exist(string path)
    {
        FileInfo file_temp = new FileInfo(path);
        //zip文件不完整
        if (file_temp.Exists && file_temp.Length > 0)
        {
            return file_temp.Exists;
        }
        else
        {
            file_temp.Delete();
            return false;
        }
    }

    int install_zip(string ZipFilePath)
    {
        DebugConsole.Log("install_zip -- begin install zipfile : " + ZipFilePath);
        string cachefolderPath = GlobalPath.FILE_CACHE_PATH;
        string filefolderPath = GlobalPath.FILE_PATH + "/";
        // Returns -3 for a missing zip, the unzip code when unpacking fails, -4 when the version
        // list cannot be read, and otherwise handle_zipfile's result, which is 0 or 1.
        int retcode = 0;

        FileInfo fi = new FileInfo(ZipFilePath);
        if (!fi.Exists)
        {
            DebugConsole.LogWarn(String.Format("install_unzip -- zip file{0} not exist! ", ZipFilePath), 3);
            return -3;
        }

        info_updatefile_tag = "正在安装 (此过程不消耗流量)";
        //解压json包体
        if ((retcode = unzip_file(ZipFilePath, cachefolderPath)) != 0)
        {
            return retcode;
        }

        DebugConsole.Log("install_zip -- loading version");
        // The list is the file named version at the cache root, with the name joined directly onto
        // the cache path.
        if (create_update_file_dic(cachefolderPath + "version") != 0)
        {
            deleteCacheFolder(new DirectoryInfo(cachefolderPath));
            return -4;
        }
        // Folders are created before files are moved in, because FileInfo.MoveTo in
        // handle_file_add needs the target folder to exist.
        check_folder(filefolderPath);
        DebugConsole.Log("install_zip -- handling zipfile");
        retcode = handle_zipfile(cachefolderPath, filefolderPath);
        DebugConsole.Log("install_zip -- delete cache folder");

        deleteCacheFolder(new DirectoryInfo(cachefolderPath));
        DebugConsole.Log("install_zip -- install game thread end");
        return retcode;
    }

    int thread_install_game()
    {
        // This first path is replaced after unpacking by one built directly on the cache path.
        string zippath = GlobalPath.FILE_CACHE_PATH + "/base.zip";
        string cachefolderPath = GlobalPath.FILE_CACHE_PATH;
        
        DebugConsole.Log("running in thread");
        //解压程序资源
        string pathfolder = String.Empty;
        string platform_dataPath = GlobalPath.PATH_DATA;
        string assetFileName = "assets/base.zip";
		info_updatefile_tag = "正在初始化资源";
		CHttpHelper.SendInformationPoint (4, "0", " ");
        // Unpacks only the entry assets/base.zip from the data package at PATH_DATA into the
        // cache; if no base.zip arrives there, install_zip returns -3.
        unzip_file(platform_dataPath, cachefolderPath, true, assetFileName);

        //解压完成后，替换压缩包路径
        zippath = cachefolderPath + "base.zip";
		CHttpHelper.SendInformationPoint (5, "0", " ");
        return install_zip(zippath);
    }

    public void start_install_game(EVENT_ELEMENT callback)
    {
        StartCoroutine(coroutine_start_install_game(callback));
    }

    IEnumerator coroutine_start_install_game(EVENT_ELEMENT callback)
    {
        DebugConsole.Log("start_install_game begin");
        CMyThread thread = new CMyThread();
        // The install runs on a worker thread while this coroutine checks once per frame whether
        // it has ended.
        thread.start(thread_install_game);
        yield return StartCoroutine(thread.check_run_end());
		CHttpHelper.SendInformationPoint (6, "0", " ");
        if (callback != null)
        {
            // This callback gets true when the install failed (a nonzero code), the opposite sense
            // from the callback in coroutine_start_update_file.
            callback(thread.retcode != 0);
        }
        DebugConsole.Log("start_install_game end");
    }

    public void start_update_file(List<string> zipList, EVENT_ELEMENT callback)
    {
		CHttpHelper.SendInformationPoint (9, "0", " ");
        StartCoroutine(coroutine_start_update_file(zipList, callback));
    }

    IEnumerator coroutine_start_update_file(List<string> zipList, EVENT_ELEMENT callback)
    {
        DebugConsole.Log("start_update_file");
        CMyThread thread = new CMyThread();
        thread.start(thread_update_file, zipList);
        yield return StartCoroutine(thread.check_run_end());

        //这里有个传入和传出的问题，传出消息T和错误消息F
        if (callback != null)
        {
            // Here true means every zip was downloaded and installed.
            callback(thread.retcode == 0);
        }
        DebugConsole.Log("start_update_file end");
    }

    void checkCacheFolder(string url)
    {
        DirectoryInfo di = new DirectoryInfo(url);
        if (!di.Exists)
        {
            di.Create();
        }
    }

    /// <summary>
    /// Downloads and installs each named zip in order and stops at the first nonzero code; the
    /// progress fields are reset to 0 for each zip and set to 1 only after all of them succeed.
    /// </summary>
    int thread_update_file(System.Object obj)
    {
        List<string> zipList = (List<string>)obj;
		string webaddress = GlobalPath.ASSET_UPGRADE_PATH;
		string cachefolderPath = GlobalPath.FILE_CACHE_PATH;

        int retcode = 0;
        for (int i = 0; i < zipList.Count; ++i)
        {
            zip_progress_download = 0f;
            zip_progress_total = 0f;
            progress_single = 0f;
            zip_progress_handle = 0f;

            // For the name patch1 the request goes to ASSET_UPGRADE_PATH + patch1.zip, and
            // install_zip looks for FILE_CACHE_PATH + patch1.zip.
            string web_path = webaddress + zipList[i] + ".zip";
            string path_zip = cachefolderPath + zipList[i] + ".zip";
            //下载中：
            info_updatefile_tag = "正在下载资源" + string.Format("  [{0}/{1}]  ", i + 1, zipList.Count);
            //检查缓存目录 并创建缓存目录
            checkCacheFolder(cachefolderPath);
            // The checkCacheFolder call just above matters from the second zip on, because
            // install_zip deleted the cache folder after the previous one.
            if ( (retcode = download_zip(web_path, cachefolderPath)) != 0)
            {
                return retcode;
            }

            //安装中
            if ((retcode = install_zip(path_zip)) != 0)
            {
                return retcode;
            }
        }

        if (zipList.Count == 0)
        {
            info_updatefile_tag = "更新完成";
        }
        //退出时将进度条归置
        zip_progress_download = 1f;
        zip_progress_total = 1f;
        progress_single = 1f;
        zip_progress_handle = 1f;
        info_updatefile_tag = "正在初始化";
        return 0;
    }

    int download_zip(string web_path, string savefilepath)
    {
        int retcode = 0;
        
        // Kept in the static field so the progress and speed properties can read it from the main
        // thread while the worker thread runs.
        downloader = new WebDownloader();
        DebugConsole.Log("DownLoad Asset:" + web_path);
        downloader.download(web_path, savefilepath, false);
        
        //高延迟：等待资源下载完成
        if ((retcode =  downloader.SyncDownLoad (this, isOverLord:true)) != 0)
        {
            DebugConsole.LogError(downloader.GetErrMsg());
            return retcode ;
        }

        return 0;
    }

    /// <summary>
    /// Deletes files first, then subfolders recursively, then the folder itself, since
    /// DirectoryInfo.Delete without the recursive flag fails on a folder that is not empty. A
    /// missing folder returns 0.
    /// </summary>
    int deleteCacheFolder(DirectoryInfo di)
    {
        if (di.Exists == false)
        {
            return 0;
        }
        FileInfo[] fileList = di.GetFiles();
        for (int i = 0; i < fileList.Length; ++i)
        {
            fileList[i].Delete();
        }
        DirectoryInfo[] dirList = di.GetDirectories();
        for (int i = 0; i < dirList.Length; ++i)
        {
            deleteCacheFolder(dirList[i]);
        }
        //必须先清空文件
        di.Delete();
        return 0;
    }

    /// <summary>
    /// The counts are in ten-thousandths, so p1 = 2500 gives a total progress of 0.25.
    /// </summary>
    public static void on_unzip_progress(int p1, int p2, string filename)
    {
        zip_progress_total = p1 / 10000f;
        zip_progress_single = p2 / 10000f;
        progress_single = zip_progress_single;
        zip_progress_file = filename;
    }
    
    /// <summary>
    /// Returns -10 when the unzip handle cannot be created, the find code when the named entry
    /// cannot be found, a negative code after an unzip error, and 0 otherwise.
    /// </summary>
    int unzip_file(string zipfilePath, string unzipfolderPath, bool unzip_jar_file = false, string fileName = "")
    {
        DebugConsole.Log("unzip_file in cocourent mode");
        int retcode = 0;

        DirectoryInfo tempdi = new DirectoryInfo(unzipfolderPath);
        if (!tempdi.Exists)
        {
            tempdi.Create();
        }
        
        // A zero handle means initialisation failed, and there is nothing to clean up yet.
        IntPtr ipzip = FYPatchDLL.fy_unzip_init(zipfilePath, unzipfolderPath, unzip_password, unzip_buffersize);
        if(ipzip == System.IntPtr.Zero)
        {
            DebugConsole.Log(string.Format("unzip_file error1 : {0}", FYPatchDLL.fy_unzip_get_errmsg_wrap()));
            return -10;
        }

        // With unzip_jar_file set, fileName is looked up first, and a nonzero result frees the
        // handle and returns that code.
        if (unzip_jar_file)
        {
            DebugConsole.LogWarn("寻找安装包", 3);
            retcode = FYPatchDLL.fy_unzip_find(ipzip, fileName, 1);
            if (retcode != 0)
            {
                FYPatchDLL.fy_unzip_cleanup(ipzip);
                DebugConsole.Log(string.Format("unzip error2 : {0} {1}", retcode, fileName));
                return retcode;
            }
        }

        int number = 0;

        // Each call reports progress through on_unzip_progress; the loop continues while the
        // result is positive.
        while ((retcode = FYPatchDLL.fy_unzip_next_wrap(ipzip, on_unzip_progress)) > 0)
        {
            if (++number > zip_unzip_per_frame)
            {
                number = 0;
            }
        }

        if(retcode < 0)
        {
            DebugConsole.Log(string.Format("unzip error 3: {0}",FYPatchDLL.fy_unzip_get_errmsg_wrap()));
        }
        // Cleanup runs after both success and error, and the progress fields are set to 1 in
        // either case.
        FYPatchDLL.fy_unzip_cleanup(ipzip);
        //退出时将进度条归置
        progress_single = 1f;
        zip_progress_single = 1f;
        zip_progress_total = 1f;
        return retcode;
    }
    
    /// <summary>
    /// Creates each listed folder under headPath and skips names that resolve outside it; the names
    /// are appended directly, so headPath needs a trailing separator.
    /// </summary>
    void check_folder(string headPath)
    {
        if (m_lst_folders != null && m_lst_folders.Count > 0)
        {
            for (int i = 0; i < m_lst_folders.Count; i++)
            {
                if (!is_inside_folder(headPath, headPath + m_lst_folders[i]))
                {
                    DebugConsole.LogWarn(String.Format("check folder :folder [{0}] is outside the file folder! ", m_lst_folders[i]), 3);
                    continue;
                }
                DirectoryInfo tempdi = new DirectoryInfo(headPath + m_lst_folders[i]);

                if (!tempdi.Exists)
                {
                    tempdi.Create();
                }
            }
        }

    }
    /// <summary>
    /// Returns 1 when a file could not be added or patched; the other entries are still handled.
    /// </summary>
    int handle_zipfile(string cachefolderPath, string filefolderPath)
    {
        int retcode = 0;
        int number = 0;
        int index = 0;
        int count = m_dic_files.Count;
        foreach (KeyValuePair<string, FILE_TYPE> item in m_dic_files)
        {
            // The patch name flattens the path: data/ui/a.bin becomes data#ui#a.bin.patch at the
            // cache root.
            string patch_name = item.Key.Replace('/', '#') + ".patch";
            
            // Entries whose target or patch path resolves outside its folder are logged and
            // skipped, but they still count toward progress.
            if (!is_inside_folder(filefolderPath, filefolderPath + item.Key) || !is_inside_folder(cachefolderPath, cachefolderPath + patch_name))
            {
                DebugConsole.LogWarn(String.Format("handle zipfile :file [{0}] is outside the file folder! ", item.Key), 3);
            }
            else
            switch(item.Value)
            {
                case FILE_TYPE.MODIFY:
                    // The result of a delete is not OR-ed in, so a file that is already missing
                    // does not fail the install.
                    retcode |= handle_file_modify(cachefolderPath + patch_name, filefolderPath + item.Key);
                    break;
                case FILE_TYPE.ADD:
                    retcode |= handle_file_add(cachefolderPath + patch_name, filefolderPath + item.Key);
                    break;
                case FILE_TYPE.DELETE:
                    handle_file_delete(filefolderPath + item.Key);
                    break;
            }
            
            ++number;
            ++index;
            //处理zip包时的进度显示
            progress_single = (float)index / (float)count;
            zip_progress_handle = progress_single;
            if (++number >= zip_handle_per_frame)
            {
                number = 0;
            }
        }
        zip_progress_handle = progress_single = 1f;
        return retcode;
    }
    /// <summary>
    /// The same prefix test as isInsideFolder: full paths, a root with a trailing separator and an
    /// ordinal comparison.
    /// </summary>
    bool is_inside_folder(string folderPath, string path)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }
    /// <summary>
    /// Moves the cache patch file into place as the new file and deletes any existing target first,
    /// because MoveTo does not overwrite. Returns 1 if the cache file is missing.
    /// </summary>
    int handle_file_add(string cacheFilePath, string filePath)
    {
        FileInfo cache_FI = new FileInfo(cacheFilePath);

        if (!cache_FI.Exists)
        {
            DebugConsole.LogWarn(String.Format("file add :cache file [{0}] not exist! ", cacheFilePath), 3);
            return 1;
        }
        //如果文件存在更新
        FileInfo raw_FI = new FileInfo(filePath);
        if (raw_FI.Exists)
        {
            raw_FI.Delete();
        }
        cache_FI.MoveTo(filePath);
        return 0;
    }
    /// <summary>
    /// Returns 1 when the file is already gone; handle_zipfile ignores this result.
    /// </summary>
    int handle_file_delete(string filePath)
    {
        FileInfo raw_FI = new FileInfo(filePath);
        if (!raw_FI.Exists)
        {
            DebugConsole.LogWarn(String.Format("file delete :file [{0}] not exist! ", filePath), 3);
            return 1;
        }
        else
        {
            raw_FI.Delete();
        }
        return 0;
    }
    /// <summary>
    /// Returns 1 if the patch file is missing, if the patch call reports a failure or if it throws,
    /// and 0 otherwise.
    /// </summary>
    int handle_file_modify(string cacheFilePath, string targetFilePath)
    {
        FileInfo cache_FI = new FileInfo(cacheFilePath);
        if (!cache_FI.Exists)
        {
            DebugConsole.LogWarn(String.Format("file modify :cache file [{0}] not exist! ", cacheFilePath), 3);
            return 1;
        }
        else
        {
            try
            {
                // Patches in place, writing the result back over the source path. A failure is
                // logged and returns 1.
                if (FYPatchDLL.applypatch(targetFilePath, targetFilePath, cacheFilePath) != 0)
                {
                    DebugConsole.LogError(FYPatchDLL.geterror_msg_wrap());
                    return 1;
                }
            }
            catch (Exception e)
            {
                DebugConsole.LogError(e.Message);
                return 1;
            }
        }
        return 0;
    }
}
