namespace LorbeDex
{
  using System;
  using System.Collections;


  /// <summary>
  /// A flag that waiters poll. A successful Wait clears it again, so one SetEvent releases at most
  /// one waiter.
  /// </summary>
  public class MateEvent
  {
    /// <summary>
    /// dummy object to allow locking
    /// </summary>
    private Queue mDummy;

    private bool mEvent;

    /// <summary>
    /// MateEvent object with the given initial state
    /// </summary>
    public MateEvent ( bool setValue )
    {
      mDummy = new Queue ( );
      mEvent = setValue;
    }

    // constructor without a parameter
    public MateEvent ( )
    {
      // Starts set, so the first Wait returns true at once.
      mDummy = new Queue ( );
      mEvent = true;
    }

    /// <summary>
    /// set the event, must be called before throwing object to waitng threads
    /// </summary>
    public void SetEvent ( )
    {
      System.Threading.Monitor.Enter ( mDummy.SyncRoot );
      mEvent = true;
      System.Threading.Monitor.Exit ( mDummy.SyncRoot );
    }
    ///<summary>
    ///  reset the event
    /// </summary>
    public void ResetEvent ( )
    {
      System.Threading.Monitor.Enter ( mDummy.SyncRoot );
      mEvent = false;
      System.Threading.Monitor.Exit ( mDummy.SyncRoot );
    }

    /// <summary>
    ///  Pause for some time till event fires 
    /// </summary>
    /// <param name="timeout">time in milli seconds </param>
    /// <returns> true on event or false on time out </returns>
    public bool Wait ( int timeout )
    {
      // Splits milliseconds into TimeSpan parts. For example, 3723004 gives 0 d, 1 h, 2 m, 3 s, 4
      // ms.
      int nMilliSeconds = timeout;
      int ms = timeout % 1000;
      nMilliSeconds /= 1000;
      int s = nMilliSeconds % 60;
      nMilliSeconds /= 60;
      int m = nMilliSeconds % 60;
      nMilliSeconds /= 60;
      int h = nMilliSeconds % 24;
      nMilliSeconds /= 24;
      int d = nMilliSeconds;
      TimeSpan ti = new TimeSpan ( d, h, m, s, ms );
      return Wait ( ti );
    }
    /// <summary>
    /// Pause for some time till event fires or timeout
    /// </summary>
    /// <param name="timeout">   time to wait since now </param>
    /// <returns>true on event or false on time out </returns>
    public bool Wait ( TimeSpan timeout )
    {
      DateTime startTime = DateTime.Now;
      DateTime endTime = startTime + timeout;
      bool ret = false;
      MU.OutputDebugString ( "[API]#57  开始等待" + DateTime.Now.ToLongTimeString ( ) + " " );
      // A zero or negative timeout skips the loop and returns false without looking at the flag.
      // Polling every 10 ms can add that much delay.
      while ( DateTime.Now < endTime )
      {
        System.Threading.Monitor.Enter ( mDummy.SyncRoot );
        if ( mEvent == true )
        {
          MU.OutputDebugString ( "[API]#65  收到了返回的数据， mEvent 为 true " );
          MU.OutputDebugString ( "[API]#66  结束等待" + DateTime.Now.ToLongTimeString ( ) + " " );
          // Cleared under the lock, so a second waiter cannot take the same signal.
          mEvent = false;
          System.Threading.Monitor.Exit ( mDummy.SyncRoot );
          return true;
        }
        System.Threading.Monitor.Exit ( mDummy.SyncRoot );
        System.Threading.Thread.Sleep ( 10 );
      }
      MU.OutputDebugString ( "[API]#70 public bool Wait(System.TimeSpan timeout), 完美超时！！！！！！" + DateTime.Now.ToLongTimeString ( ) + " " );
      return ret;
    }

  }
}
