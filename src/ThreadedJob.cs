using System.Threading;

/// <summary>
/// Base for work run on its own thread: ThreadFunction runs on the worker thread, and the owner
/// polls Update from the main thread, which calls OnFinished there once the work is done.
/// </summary>
public class ThreadedJob
{
    private bool m_IsDone = false;
    private object m_Handle = new object();
    private Thread m_Thread = null;

    public bool IsDone
    {
        get
        {
            bool tmp;
            lock (m_Handle)
            {
                tmp = m_IsDone;
            }
            return tmp;
        }
        set
        {
            lock (m_Handle)
            {
                m_IsDone = value;
            }
        }
    }

    public virtual void Start(System.Threading.ThreadPriority a_Priority)
    {
        m_Thread = new Thread(Run);
        m_Thread.Priority = a_Priority;
        // A background thread does not keep the program alive if the job is still running at quit.
        m_Thread.IsBackground = true;
        m_Thread.Start();
    }

    protected virtual void ThreadFunction() { }

    protected virtual void OnFinished() { }

    /// <summary>
    /// Returns true once the job is done, calling OnFinished on that first true only.
    /// </summary>
    public virtual bool Update()
    {
        if (IsDone)
        {
            if (m_Thread != null)
            {
                m_Thread = null;
                OnFinished();
            }
            return true;
        }
        return false;
    }

    private void Run()
    {
        // IsDone is set even when ThreadFunction throws, so a poller never waits forever.
        try
        {
            ThreadFunction();
        }
        finally
        {
            IsDone = true;
        }
    }
}
