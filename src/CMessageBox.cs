using UnityEngine;

/// <summary>
/// Message box under "UI Root": a label and one button. Clicking the button closes the box, then runs
/// the callback, or sends the method name to the GameObject of that name.
/// </summary>
public class CMessageBox
{
    static CMessageBox g_instance;
    GameObject m_box;
    UILabel m_label;
    UILabel m_buttonLabel;
    EventDelegate.Callback m_callback;
    string m_goName = string.Empty;
    string m_methodName = string.Empty;

    public static CMessageBox getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CMessageBox();
        }
        return g_instance;
    }

    /// <summary>
    /// Builds the box, hidden, under the current scene's "UI Root"; a scene load destroys it and the next
    /// show builds it again.
    /// </summary>
    public void init_MessageBox()
    {
        if (m_box != null)
        {
            return;
        }
        GameObject root = GameObject.Find("UI Root");
        m_box = new GameObject("MessageBox");
        if (root != null)
        {
            m_box.transform.parent = root.transform;
        }
        m_box.AddComponent<UIPanel>().depth = 100;
        m_label = NGUITools.AddChild(m_box, false).AddComponent<UILabel>();
        m_label.name = "label";
        GameObject button = NGUITools.AddChild(m_box, false);
        button.name = "button";
        button.AddComponent<BoxCollider>();
        m_buttonLabel = NGUITools.AddChild(button, false).AddComponent<UILabel>();
        EventDelegate.Add(button.AddComponent<UIButton>().onClick, onButton);
        m_box.SetActive(false);
    }

    public void showMessageBox(string text, string button, EventDelegate.Callback onClick)
    {
        open(text, button);
        m_callback = onClick;
        m_goName = m_methodName = string.Empty;
    }

    public static void show(string text, string button, string goName, string methodName)
    {
        CMessageBox box = getInstance();
        box.open(text, button);
        box.m_callback = null;
        box.m_goName = goName;
        box.m_methodName = methodName;
    }

    public static void show_error_box(string button, string goName, string methodName)
    {
        show(GlobalLanguage.LAN_ERROR_Script_Exception, button, goName, methodName);
    }

    void open(string text, string button)
    {
        init_MessageBox();
        m_label.text = text;
        m_buttonLabel.text = button;
        m_box.SetActive(true);
    }

    void onButton()
    {
        m_box.SetActive(false);
        if (m_callback != null)
        {
            m_callback();
        }
        else if (m_methodName != string.Empty)
        {
            GameObject go = GameObject.Find(m_goName);
            if (go != null)
            {
                go.SendMessage(m_methodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
