using UnityEngine;
using System.Collections;
using System.Threading;

/// <summary>
/// Subclasses override ThreadFunction, which runs off the main thread, and OnFinish, which runs
/// from Update on the caller's thread once the job is done.
/// </summary>
public class FGThreadedJob
{

    // Custom bool value telling us is this thread already done doing??
    bool m_isDone = false;

    // A "secret" object to hold our job while the thread is doig its work.
    object m_handle = new object();


    // The actual thread :D
    // We CAN NOT touch unity properties and functions from any other thread other then the main one
    // without fear of crashing everything. The thread bellow is only used as a code executor.
    // It will not use any of Unity build in stuff just basic data types and custom Jobs :)
    Thread m_thread;

    public bool isDone
    {
        // Getter (will return TRUE if the jobs is finished)
        get
        {
            bool tmp;
            lock (m_handle)
            {
                tmp = m_isDone;
            }
            return tmp;
        }
        // Setter (will set the job as DONE or NOT DONE?)
        set
        {
            lock (m_handle)
            {
                m_isDone = value;
            }
        }
    }

    // Just remmember to call base.Start() when you overwrite this
    public virtual void Start()
    {
        StartWithThread();
    }

    // Use StartWithThread when your ThreadFunction bellow will take some time
    // to complete and you don't wait for it to finish (you don't call Wait())
    protected virtual void StartWithThread()
    {
        OnStart();

        m_thread = new Thread(Run);
        m_thread.Start();
    }

    protected virtual void StartNoThread()
    {
        OnStart();

        // Runs on the calling thread, so isDone is already true on return.
        Run();
    }

    // Abort is used to stop the thread in case its taking too long
    public virtual void Abort()
    {
        // m_thread is only set by StartWithThread.
        m_thread.Abort();
    }

    protected virtual void OnStart()
    {
    }

    // ThreadFunction is a code that will be called from inside of a thread
    protected virtual void ThreadFunction() { }

    // Finished is called when ThreadFunction is done and you are aware that
    // Update bellow has told you that job is done.
    protected virtual void OnFinish() { }

    // Update will return TRUE if the Job is done.
    public virtual bool Update()
    {
        // OnFinish runs on every Update call made after completion. WaitFor stops after the first
        // one.
        if (m_isDone)
        {
            OnFinish();
            return true;
        }
        return false;
    }

    // Sleep until job is done
    // Can be used for situations when you dont do a lot of work in the Start() function
    // and call this to wait for completion of the job
    // You can also use it with StartNoThread() :)
    public IEnumerator WaitFor()
    {
        while (!Update())
        {
            yield return null;
        }
    }

    private void Run()
    {
        ThreadFunction();
        // Set only after ThreadFunction returns. If it throws, isDone stays false and WaitFor
        // never ends.
        isDone = true;
    }
}
