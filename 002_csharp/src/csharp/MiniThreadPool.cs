/*
 * Runs queued delegates on a fixed set of worker threads. Each ThreadTask owns one thread that
 * waits on its own lock for a single task. A separate allocator thread takes tasks off the shared
 * linked-list queue in FIFO order and hands each one to the first idle worker. Queue wakes the
 * allocator with a pulse, and Halt clears the running flags and pulses the allocator and every
 * worker so their loops can end. When no worker is idle, the task goes back to the head of the
 * queue and the allocator retries on its next pass. The queue is not empty at that point, so that
 * pass does not wait. The pool starts one thread more than its size: one per worker plus the
 * allocator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;
using System.Threading;
using System.Net.Sockets;

namespace DalviVex
{
class MiniThreadPool
{
    public delegate void ThreadFunction();

    ///////////////////////////////////////////////////////////////////////////

    public MiniThreadPool(int threads)
    {
        int i;

        // Bounds the loops that create, scan and stop workers. With threads = 0, every task is put
        // back at the head of the queue and none ever runs.
        mThreads = threads;

        mTaskQueue = new LinkedList<ThreadFunction>();
        mPool = new ThreadTask[ threads ];
        for (i=0; i<mThreads; i++)
        {
            mPool[i] = new ThreadTask();
        }

        // Each pass handles at most one task and blocks in Monitor.Wait while the queue is empty.
        mThreadAllocator = new Thread(new ThreadStart(() => {
            while (mRunning)
            {
                AllocateThreads();
            }
        }));
        mThreadAllocator.Start();
    }

    ///////////////////////////////////////////////////////////////////////////

    public void Queue(ThreadFunction task)
    {
        lock(mTaskQueue)
        {
            mTaskQueue.AddLast(task);
            // The pulse must be sent while holding the queue lock. It wakes the allocator if it is
            // waiting for work.
            Monitor.Pulse(mTaskQueue);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public void Halt()
    {
        // The flag is cleared before the pulse, so the woken allocator leaves its wait loop and
        // then its outer loop.
        mRunning = false;

        lock(mTaskQueue)
        {
            Monitor.Pulse(mTaskQueue);

            int i;
            for (i=0; i<mThreads; i++)
            {
                // Each worker's Stop clears its flag and pulses its own lock. A worker in the
                // middle of a task only stops once that task returns.
                mPool[i].Stop();
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    private bool mRunning = true;

    private LinkedList<ThreadFunction> mTaskQueue;
    private ThreadTask[] mPool;
    private Thread mThreadAllocator;
    private int mThreads;

    ///////////////////////////////////////////////////////////////////////////

    private void AllocateThreads()
    {
        ThreadFunction task = null;

        lock(mTaskQueue)
        {
            // Waiting inside a loop re-checks the condition after every wake-up and gives up once
            // Halt has run.
            while (mTaskQueue.Count==0 && mRunning)
            {
                Monitor.Wait(mTaskQueue);
            }

            // After Halt the queue may still hold tasks. This pass can take at most one of them.
            if (mTaskQueue.Count>0)
            {
                task = mTaskQueue.First.Value;
                mTaskQueue.RemoveFirst();
            }
        }

        if (task!=null)
        {
            bool allocated = false;

            int i;
            // First fit: the lowest-index idle worker gets the task, and the scan stops at the
            // first match.
            for (i=0; i<mThreads && !allocated; i++)
            {
                // A worker counts as available while its mTask is null. Run clears mTask only
                // after the task returns, so a worker that is busy is skipped.
                if (mPool[i].Available())
                {
                    mPool[i].SetTask(task);
                    allocated = true;
                }
            }

            // No thread available
            if (!allocated)
            {
                lock(mTaskQueue)
                {
                    // AddFirst puts the task back at the head, so FIFO order is kept. No pulse is
                    // needed because the allocator itself loops again.
                    mTaskQueue.AddFirst(task);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    private class ThreadTask
    {
        public ThreadTask()
        {
            // The worker thread starts as soon as the object is built and first blocks in Run's
            // Monitor.Wait until SetTask or Stop pulses it.
            mThread = new Thread(new ThreadStart(Run));
            mThread.Start();
        }

        public void SetTask(ThreadFunction func)
        {
            lock(mKey)
            {
                mTask = func;
                // Wakes this worker's thread, which is waiting on mKey.
                Monitor.Pulse(mKey);
            }
        }

        public void Run()
        {
            while (mRunning)
            {
                lock(mKey)
                {
                    if (mTask!=null)
                    {
                        // The task runs while mKey is held, so a SetTask or Stop on this worker
                        // waits until the task finishes.
                        mTask();
                        // Cleared only after the task returns, which keeps Available false for the
                        // whole run.
                        mTask = null;
                    }

                    // Once Stop has cleared the flag the thread skips the wait, so the while
                    // condition ends the loop.
                    if(mRunning)
                    {
                        // Wait releases mKey until SetTask or Stop pulses it.
                        Monitor.Wait(mKey);
                    }
                }
            }
        }

        public void Stop()
        {
            // Set before taking the lock. The pulse below then wakes a waiting Run so it can see
            // the change.
            mRunning = false;

            lock(mKey)
            {
                Monitor.Pulse(mKey);
            }
        }

        /// <summary>
        /// Only turns false after Stop. It does not show whether the thread has actually exited.
        /// </summary>
        public bool IsRunning()
        {
            return mRunning;
        }

        public bool Available()
        {
            return mTask==null;
        }

        ///////////////////////////////////////////////////////////////////////

        private Thread mThread;

        private ThreadFunction mTask;

        private bool mRunning = true;

        private object mKey = new object();
    }
}
}
