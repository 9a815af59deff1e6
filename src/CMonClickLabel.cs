/*
 * Turns a click on a label's link into a message. The URL under the last UI hit point is sent with
 * strEventID to the network side, the main side or both, as sendType selects.
 */
using UnityEngine;

public class CMonClickLabel : MonoBehaviour, IUpdateControl {

    public UILabel lblTarget;

    [SerializeField]
    public string sendType = UIButtonColor.SEND_TYPE.NET.ToString();

    [SerializeField]
    public string strEventID = string.Empty;

    [HideInInspector]
    [SerializeField]
    protected string m_strRefreshEvent = string.Empty;
    [HideInInspector]
    [SerializeField]
    protected string m_className = string.Empty;

    public string refreshEvent
    {
        set { m_strRefreshEvent = value; }
        get { return m_strRefreshEvent; }
    }

    public string className
    {
        set { m_className = value; }
        get { return m_className; }
    }


    void OnClick()
    {
        // Nothing happens without a label or an event id.
        if (lblTarget != null && strEventID != string.Empty)
        {
            string url = lblTarget.GetUrlAtPosition(UICamera.lastHit.point);
            // A click on plain label text, with no link under it, sends nothing.
            if( url == string.Empty || url == null )
            {
                return;
            }

            // sendType is compared with the enum names as strings, so any other text sends
            // nothing; BOTH passes both checks.
            if (sendType == UIButtonColor.SEND_TYPE.BOTH.ToString() || sendType == UIButtonColor.SEND_TYPE.NET.ToString())
            {
                CMessageTranslator.getInstance().passToNet(strEventID, url);
            }

            if (sendType == UIButtonColor.SEND_TYPE.BOTH.ToString() || sendType == UIButtonColor.SEND_TYPE.MAIN.ToString())
            {
                CMessageTranslator.getInstance().passToMain(strEventID, url);
            }
        }
    }
}
