/*
 * Runs queued Actions one at a time and in FIFO order on a single consumer thread. QueueAction
 * enqueues under the queue's lock and pulses the consumer. ConsumeActions waits while the queue is
 * empty, dequeues one action, and runs it outside the lock so producers are not blocked. Halt
 * clears the running flag and pulses; the consumer then runs at most one more action and exits,
 * leaving anything else in the queue unrun.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DalviVex
{
using Action = System.Action;
public class ProducerConsumerQueue
{
    public ProducerConsumerQueue()
    {
        mSharedQueue = new Queue<Action>();

        // Each pass runs at most one action. The loop ends after Halt clears mRunning.
        mConsumerThread = new Thread(new ThreadStart(() => {
            while (mRunning)
            {
                ConsumeActions();
            }
        }));
        mConsumerThread.Start();
    }

    ///////////////////////////////////////////////////////////////////////////

    public void QueueAction(Action action)
    {
        lock (mSharedQueue)
        {
            mSharedQueue.Enqueue(action);
            // Sent under the lock, as Monitor requires. It wakes the consumer if it is waiting on
            // an empty queue.
            Monitor.Pulse(mSharedQueue);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public void Halt()
    {
        // Cleared before the pulse so the woken consumer sees it and stops waiting.
        mRunning = false;

        lock (mSharedQueue)
        {
            Monitor.Pulse(mSharedQueue);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    private bool mRunning = true;

    private Queue<Action> mSharedQueue;
    private Thread mConsumerThread;

    ///////////////////////////////////////////////////////////////////////////

    private void ConsumeActions()
    {
        Action action = null;

        lock (mSharedQueue)
        {
            // The loop re-checks after every wake-up and stops waiting once Halt has run, even if
            // the queue is empty.
            while (mSharedQueue.Count == 0 && mRunning)
            {
                Monitor.Wait(mSharedQueue);
            }

            if (mSharedQueue.Count > 0)
            {
                action = mSharedQueue.Dequeue();
            }
        }

        if (action != null)
        {
            // Called after the lock is released. An exception thrown here is not caught in this
            // method.
            action();
        }
    }
}
}
