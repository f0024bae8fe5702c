/*
 * Runs work away from the Unity main thread. FGAsyncFile reads or writes one file on a ThreadPool
 * thread, and the caller polls IsBusy, IsDone and ContainData, then takes the buffer from GetData.
 * FGAsyncTask runs AsyncThread on its own thread while OnMainThread runs as a coroutine on the
 * executor, and returns to READY only when both have finished. State is kept in plain fields
 * written by the worker and read by the caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;

public class FGAsyncFile
{
    System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal;

    private byte[] data;
    private string path;
    private bool busy = false;
    private bool done = false;

    public FGAsyncFile()
    {
    }
    public void SetPriority(System.Threading.ThreadPriority priority)
    {
        this.priority = priority;
    }
    public void WriteCurrentData(string path)
    {
        WriteBytes(path, data);
    }
    /// <summary>
    /// The buffer being written becomes the current data, and path and bytes travel as the job's
    /// state, so the worker uses this call's values.
    /// </summary>
    public void WriteBytes(string path, byte[] bytes)
    {
        data = null;
        busy = true;
        done = false;
        this.path = path;
        data = bytes;
        ThreadPool.QueueUserWorkItem(ThreadWriteBytes, new KeyValuePair<string, byte[]>(path, bytes));
    }

    private void ThreadWriteBytes(object stateInfo)
    {
        KeyValuePair<string, byte[]> job = (KeyValuePair<string, byte[]>)stateInfo;   // the path and bytes of this call

        Thread.CurrentThread.Priority = this.priority;
        try {

            // The parent folder is created first; an existing folder is left as is.
            Directory.CreateDirectory(Directory.GetParent(job.Key).ToString());
            File.WriteAllBytes(job.Key, job.Value);

        }
        catch (Exception)
        {
            data = null;   // not written: ContainData tells, as after a failed read
        }

        // Set whatever the outcome, so after IsDone the caller checks ContainData to know whether
        // it worked.
        done = true;
        busy = false;
    }

    /// <summary>
    /// The buffer stays null until the read ends; a missing or unreadable file, caught as
    /// IOException, leaves it null.
    /// </summary>
    public void ReadBytes(string path)
    {
        data = null;
        busy = true;
        done = false;
        this.path = path;
        ThreadPool.QueueUserWorkItem(ThreadReadBytes);
    }
    private void ThreadReadBytes(object stateInfo)
    {

        Thread.CurrentThread.Priority = this.priority;

        try
        {
            data = File.ReadAllBytes(path);

        }
        catch (System.IO.IOException)
        {
        }


        done = true;
        busy = false;
    }
    /// <summary>
    /// Drops the buffer only; the flags keep their values.
    /// </summary>
    public void Dispose()
    {
        data = null;
    }
    public bool IsBusy()
    {
        return busy;
    }
    public bool IsDone()
    {
        return done;
    }
    public bool ContainData()
    {
        return (data != null);
    }
    public byte[] GetData()
    {
        return data;
    }

    public void SetData(byte[] data)
    {
        this.data = data;
    }

}

public abstract class FGAsyncTask
{

    public enum AsyncTaskState
    {
        READY,
        RUNNING
    }

    /// <summary>
    /// RUNNING from start until both the thread and the coroutine end, or until Abort.
    /// </summary>
    private AsyncTaskState currentTaskState = AsyncTaskState.READY;
    private MonoBehaviour executor;
    private Thread thread;
    private System.Threading.ThreadPriority priority;
    IEnumerator RoutineTaskContainer;
    IEnumerator RoutineTask;

    protected abstract void AsyncThread(); // Call by thread, don't mess with unity rendering and unity engine (might crash!)
    protected abstract IEnumerator OnMainThread(); // StartCoroutine(onMainThread()) in mono behaviour start.
    protected abstract void OnAbort();

    public FGAsyncTask(MonoBehaviour gameObjectExecutor)
    {
        executor = gameObjectExecutor;
    }

    public FGAsyncTask(MonoBehaviour gameObjectExecutor , System.Threading.ThreadPriority priority)
    {
        executor = gameObjectExecutor;
        this.priority = priority;
    }

    /// <summary>
    /// Ignored while running. The coroutine is started before the thread so RoutineTask is already
    /// set; otherwise a thread that ends first would find it null and mark the task READY too soon.
    /// </summary>
    public void start()
    {
        if (GetState() == AsyncTaskState.RUNNING)
        {
            return;
        }
        currentTaskState = AsyncTaskState.RUNNING;

        thread = new System.Threading.Thread(ProcessAsyncThread);
        // With the one-argument constructor this is the default value, ThreadPriority.Lowest.
        thread.Priority = this.priority;
        executor.StartCoroutine(RoutineTaskContainer = RoutineMainThread());
        thread.Start();
    }

    /// <summary>
    /// Does nothing when READY; otherwise stops the coroutine, aborts the thread, calls OnAbort and
    /// returns to READY.
    /// </summary>
    public void Abort()
    {
        if (GetState() == AsyncTaskState.READY)
        {
            return;
        }
        if(RoutineTaskContainer != null)
            executor.StopCoroutine(RoutineTaskContainer);
        RoutineTaskContainer = null;
        RoutineTask = null;
        if (thread != null)
            thread.Abort();
        thread = null;
        this.OnAbort();
        currentTaskState = AsyncTaskState.READY;
    }

    public AsyncTaskState GetState()
    {
        return currentTaskState;
    }

    public System.Threading.Thread GetAsyncThread()
    {
        return thread;
    }

    /// <summary>
    /// Each side clears its own marker and sets READY only if the other is already done: a thread
    /// ending first leaves RUNNING, and the coroutine's end then sees thread null and sets READY.
    /// </summary>
    private void ProcessAsyncThread()
    {
        this.AsyncThread();
        thread = null;
        if (RoutineTask == null)
        {
            currentTaskState = AsyncTaskState.READY;
        }
    }

    private IEnumerator RoutineMainThread()
    {
        RoutineTask = this.OnMainThread();
        yield return RoutineTask;
        RoutineTask = null;
        if (thread == null)
        {
            currentTaskState = AsyncTaskState.READY;
        }
    }
}
