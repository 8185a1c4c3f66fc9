/*
 * Runs queued device tasks one at a time on a single background thread. Callers add a task with
 * I(ITK), which puts it in the nested TaskQueue; Z then starts the worker if none is alive and
 * signals it. The worker AB waits on the shared AutoResetEvent, drains the queue, and records the
 * running task in current so that kh and kg can see it. I() empties the queue and calls AB on each
 * removed task and on the running one. Dispose clears the queue, sets stopping, wakes and joins
 * the worker, and closes the event.
 */
#define TRACE
using System;
using System.Collections;
using System.Threading;
using ZALRELIN.Device;
using System.Diagnostics;

namespace A
{
public  class  BackgroundTaskQueue : System.IDisposable
  {
    #region Classes
    /// <summary>
    /// Wraps a non-generic Queue so that every member takes a Monitor lock on SyncRoot. Callers can
    /// lock SyncRoot themselves to group several calls, because Monitor lets the same thread enter
    /// again.
    /// </summary>
    public  class TaskQueue : ICollection
      {
        #region Fields
        private Queue items;
        private object syncRoot;
        #endregion
        #region Constructors
        public TaskQueue()
        { items=new Queue();
          // The lock object is captured once here and stays the same even after I(ITK) replaces
          // items with a new Queue.
          syncRoot=items.SyncRoot;
        }
        #endregion
        #region C# : void I()
        public  void I()
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          { System.Array pending=items.ToArray();
            items.Clear();
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        #endregion
        #region C# : object ki()
        public  object ki()
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          {
            // Queue.Clone makes a shallow copy, so later adds and removes on the live queue do not
            // change the returned queue.
            return items.Clone();
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }

        #endregion
        #region C# : bool I(ITK I)
        /// <summary>
        /// Removes every occurrence of the task by reference and rebuilds the queue in its original
        /// order. For example, A,B,A minus A leaves B and returns true; the result is false when
        /// the task was absent.
        /// </summary>
        public  bool I(ITK task)
        { bool removed=false;
          object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          { Queue remaining=new Queue();
            for(;items.Count>0;)
            { object item=items.Dequeue();
              if(item!=(object)task)
              {
                remaining.Enqueue(item);
              }
              else
                removed=true;
            }

            items=remaining;
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
          return removed;
        }
        #endregion
        #region C# : bool Z(ITK I)
        public  bool Z(ITK task)
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          {
            return items.Contains(task);
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        #endregion
        #region C# : ITK kj()
        public  ITK kj()
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so callers check
            // Count first.
            return (ITK)items.Dequeue();
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        #endregion
        #region C# : void kk(ITK I)
        public  void kk(ITK task)
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          { items.Enqueue(task);
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        #endregion
        #region C# : ITK Z()
        public  ITK Z()
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          {
            return (ITK)items.Peek();
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        #endregion
        public  void CopyTo(Array array,int index)
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          { items.CopyTo(array,index);
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        public  IEnumerator GetEnumerator()
        { object sync=syncRoot;
          System.Threading.Monitor.Enter(sync);
          try
          {
            // The lock covers only creating the enumerator; it is released before the caller
            // iterates.
            return items.GetEnumerator();
          }
          finally
          { System.Threading.Monitor.Exit(sync); }
        }
        public  int Count { get{ object sync=syncRoot; System.Threading.Monitor.Enter(sync); try { return items.Count; } finally { System.Threading.Monitor.Exit(sync); } } }
        public  bool IsSynchronized { get{ return true; } }
        public  object SyncRoot { get{ return syncRoot; } }
      }
    #endregion
    #region Fields
    private  string threadName="";
    private  TaskQueue queue;
    private  Thread worker=null;
    /// <summary>
    /// Created lazily by Z and closed by Dispose; it is set each time a task is added, to wake the
    /// worker.
    /// </summary>
    private  AutoResetEvent signal=null;
    /// <summary>
    /// The task the worker is running, or null between tasks; kh and kg read it.
    /// </summary>
    private  IDeviceTask current=null;
    /// <summary>
    /// Once this is set, both worker loops exit; nothing in the class clears it.
    /// </summary>
    private  bool stopping=false;
    #endregion
    #region Constructors
    public  BackgroundTaskQueue() :this("") {}
    public  BackgroundTaskQueue(string name) { threadName=name; queue=new TaskQueue(); }
    #endregion
    #region IDisposable
    public  void Dispose() { I(true); }
    /// <summary>
    /// The order of steps matters. The queue is cleared first so the woken worker finds no more
    /// work, stopping is set before Set so the worker leaves its loop, and Join waits for the
    /// worker before the event is closed.
    /// </summary>
    protected  void I(bool disposing)
    { queue.I();
      AutoResetEvent waitEvent=signal;
      if(worker!=null)
      { Thread thread=worker;
        worker=null;
        stopping=true;
        if(thread.IsAlive)
        { waitEvent.Set();
          thread.Join();
          waitEvent.Reset();
        }
      }
      waitEvent=signal;
      if(waitEvent!=null)
      { signal=null;
        waitEvent.Close();
      }
    }
    #endregion
    #region C# : void I()
    /// <summary>
    /// Holds the queue's SyncRoot while draining, so adds through kk wait until it finishes. Each
    /// removed task gets AB through KTK; then the worker is woken and kg does the same for the
    /// running task.
    /// </summary>
    public  void I()
    { lock(queue.SyncRoot)
      {
        for(;queue.Count>0;)
        { ITK task=queue.kj();
          ((KTK)task).AB();
        }
      }
      AutoResetEvent waitEvent=signal;
      if(waitEvent!=null)
        waitEvent.Set();
      kg();
    }

    #endregion
    #region C# : void I(ITK I)
    public  void I(ITK task)
    { queue.kk(task);
      Z();
    }

    #endregion
    #region C# : void Z()
    /// <summary>
    /// Starts a new worker only when none exists or the last one has ended, because AB sets worker
    /// to null when it exits.
    /// </summary>
    private  void Z()
    { if(signal==null)
        signal=new AutoResetEvent(false);
      if(worker==null||!worker.IsAlive)
      { worker=new Thread(AB);
        worker.Name=threadName;
        worker.IsBackground=true;
        // Apartment state can only be requested before Start.
        bool apartmentSet=worker.TrySetApartmentState(ApartmentState.MTA);
        worker.Start();
      }
      // Reset then Set leaves the event signaled once, so a waiting worker wakes and the event
      // resets itself as it releases that worker.
      signal.Reset();
      signal.Set();
    }

    #endregion
    #region C# : void AB()
    /// <summary>
    /// Each wake drains the whole queue, so several adds signaled before the worker runs are
    /// handled in one pass. An exception from a task is traced, and the loop moves on to the next
    /// task.
    /// </summary>
    private  void AB()
    {
      try
      { while(!stopping && signal.WaitOne())
        {
          while(!stopping && queue.Count>0)
          { ITK task=queue.kj();
            current=task;
            try
            { task.IB(true);
            }
            catch(Exception taskError)
            { Trace.WriteLine(string.Format(KHB.I(889),taskError.Message));
            }
            finally
            { current=null; }
          }
        }
      }
      catch(Exception error)
      { Trace.WriteLine(string.Format(KHB.I(889),error.Message));
      }
      // Clearing worker lets the next Z start a fresh thread.
      worker=null;
    }
    #endregion
    #region C# : bool kh(ITK I)
    /// <summary>
    /// Compares by reference with the running task; returns false when nothing is running.
    /// </summary>
    public  bool kh(ITK task) { return task==(object)current; }
    #endregion
    #region C# : bool kg()
    public  bool kg()
    { IDeviceTask running=current;
      if(running!=null)
      {
	running.AB();
	return true;
      }
      return false;
    }

    #endregion
    public  TaskQueue Pending { get{ return queue; } }
  }
}
