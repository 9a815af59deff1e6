using System;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// Downloads one file over HTTP into a folder, under the URL's file name. SyncDownLoad blocks the calling
/// (worker) thread until the file is saved; Progress and Speed can be read from other threads meanwhile.
/// </summary>
public class WebDownloader
{
    string m_url;
    string m_folder;
    string m_errMsg = string.Empty;
    volatile float m_progress;
    volatile float m_speed;

    public float Progress { get { return m_progress; } }
    public float Speed { get { return m_speed; } }

    public string GetErrMsg()
    {
        return m_errMsg;
    }

    public void download(string url, string folder, bool isAsync)
    {
        m_url = url;
        m_folder = folder;
        m_progress = 0f;
        m_speed = 0f;
    }

    /// <summary>
    /// Returns 0 once the file is saved, -1 with the error message otherwise.
    /// </summary>
    public int SyncDownLoad(MonoBehaviour owner, bool isOverLord)
    {
        string savePath = Path.Combine(m_folder, Path.GetFileName(new Uri(m_url).LocalPath));
        try
        {
            Directory.CreateDirectory(m_folder);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(savePath))
            {
                long total = response.ContentLength, done = 0;
                byte[] buffer = new byte[16384];
                DateTime start = DateTime.Now;
                for (int n; (n = input.Read(buffer, 0, buffer.Length)) > 0; )
                {
                    output.Write(buffer, 0, n);
                    done += n;
                    double seconds = (DateTime.Now - start).TotalSeconds;
                    m_speed = seconds > 0 ? (float)(done / seconds) : 0f;
                    if (total > 0)
                    {
                        m_progress = (float)done / total;
                    }
                }
            }
            m_progress = 1f;
            return 0;
        }
        catch (Exception e)
        {
            m_errMsg = "download " + m_url + " failed: " + e.Message;
            return -1;
        }
    }
}
