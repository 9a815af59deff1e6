/// <summary>
/// Lazily creates one shared instance through getInstance and holds two dispatchers, which
/// createLuaMsgDispatcher and createUIEventDispatcher set, or replace if called again. Each
/// forwarding method passes its arguments unchanged to the matching dispatcher. If that dispatcher
/// has not been set, the method does nothing and reports nothing. release clears both dispatchers
/// and the instance, so the next getInstance returns a fresh object with no dispatchers until the
/// create methods run again. sendUIEvent passes pos 0 and sendType "NET" when the caller omits
/// them.
/// </summary>
public class CMessageTranslator
{
    private static CMessageTranslator g_instance;

    private IMsgTranslator luaMsgDispatch;
    private IUIEventTranslator uiEventDispatch;

    static public CMessageTranslator getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CMessageTranslator();
        }

        return g_instance;
    }
    public void createLuaMsgDispatcher(IMsgTranslator translator)
    {
        luaMsgDispatch = translator;
    }

    public void passToMain(string strID,object param)
    {
       if(luaMsgDispatch != null)
       {
            luaMsgDispatch.passToMain(strID,param);
       }
    }
    public void passToMainDirect(string strID, object param)
    {
        if (luaMsgDispatch != null)
        {
            luaMsgDispatch.passToMainDirect(strID, param);
        }
    }
    public void passToNet(string strID, object param)
    {
        if (luaMsgDispatch != null)
        {
            luaMsgDispatch.passToNet(strID, param);
        }
    }
    public void createUIEventDispatcher(IUIEventTranslator translator)
    {
        uiEventDispatch = translator;
    }

    public void sendUIEvent(string strViewName,string strEvent, UnityEngine.Transform transformTar, object param, int pos = 0, string sendType = "NET")
    {
        if (uiEventDispatch != null)
        {
            uiEventDispatch.sendEvent(strViewName,strEvent, transformTar, param, pos, sendType);
        }
    }
    public void updateUIInputByUser(string strViewName, IUpdateControl updateTarget, object objValue)
    {
        if (uiEventDispatch != null)
        {
            uiEventDispatch.updateUIInputByUser(strViewName, updateTarget, objValue);
        }
    }
    public void release()
    {
        uiEventDispatch = null;
        luaMsgDispatch = null;
        g_instance = null;
    }
}
