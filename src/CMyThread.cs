/*
 * Runs one delegate on a new background thread and keeps its integer result for the main thread. A
 * caller starts it, then yields on the check_run_end coroutine, which waits a frame at a time
 * while the running flag is set, and then reads retcode. thread_run stores the result before it
 * clears the flag and the delegate fields.
 */
using System;
using System.Threading;
using System.Collections;

class CMyThread
{
    INVOKE_VOID m_VoidFunc;
    INVOKE_PARAM m_ParamFunc;
    
    bool m_bIsRunning;
    object m_Param;

    Thread m_Thread;

    int m_RetCode;

    public CMyThread()
    {
        m_bIsRunning = false;
        m_VoidFunc = null;
        m_ParamFunc = null;
        m_Thread = null;
    }

    public int retcode
    {
        get { return m_RetCode; }
    }
    //每次只执行一个函数
    public bool start(INVOKE_VOID Func)
    {

        // While a run is active, this overload refuses to start another and returns false.
        if (m_bIsRunning)
        {
            return false;
        }
        m_bIsRunning = true;
        m_VoidFunc = Func;

        m_Thread = new Thread(new ThreadStart(thread_run));

        m_Thread.Start();
        
        return true;
    }

    public bool start(INVOKE_PARAM Func, System.Object e)
    {
        m_bIsRunning = true;
        m_ParamFunc = Func;
        m_Param = e;

        m_Thread = new Thread(new ThreadStart(thread_run));

        m_Thread.Start();

        return true;
    }

    void thread_run()
    {
        if (m_VoidFunc != null)
        {
            m_RetCode = m_VoidFunc();
        }
        else if (m_ParamFunc != null)
        {
            m_RetCode = m_ParamFunc(m_Param);
        }
        m_bIsRunning = false;
        m_ParamFunc = null;
        m_VoidFunc = null;
        m_Param = null;
    }

    public IEnumerator check_run_end()
    {
        while (m_bIsRunning)
        {
            yield return null;
        }
    }



}
