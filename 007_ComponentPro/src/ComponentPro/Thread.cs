using System.Threading;
using System.Threading.Tasks;
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace ComponentPro
{
  /// <summary>
  /// Emulates System.Threading.Thread on top of a long-running task, since the platform has no
  /// thread type.
  /// </summary>
  public class Thread
  {
    private ThreadState state;
    private bool isBackground;
    private int managedThreadId;
    private string name;
    private static ManualResetEvent sleepEvent;
    private readonly ManualResetEvent doneEvent;
    private bool isAlive;
    private readonly bool isDummy;
    private readonly Action action;
    private readonly Action<object> actionWithParameter;
    private object parameter;
    /// <summary>
    /// One static lock shared by every instance guards isAlive and state.
    /// </summary>
    private static object syncRoot = new object();

    #region Constructor And Destructor

    // Thread constructor that can get the current thread
    private Thread(int managedThreadId)
    {
      ManagedThreadId = managedThreadId;

      isDummy = true;
      isAlive = true;
    }

    /// <summary>
    /// Creates new Thread object that will execute action.
    /// </summary>
    /// <param name="action"></param>
    public Thread(Action action)
    {
      this.action = action;

      doneEvent = new ManualResetEvent(false);

      isDummy = false;
      isAlive = false;
    }

    /// <summary>
    /// Creates new Thread object that will execute action.
    /// </summary>
    /// <param name="actionWithParameter"></param>
    public Thread(Action<object> actionWithParameter)
    {
      this.actionWithParameter = actionWithParameter;

      doneEvent = new ManualResetEvent(false);

      isDummy = false;
      isAlive = false;
    }
    #endregion

    #region Methods implemented for this class
    /// <summary>
    /// Executed on the task; sets the id first so callers see it before the action runs.
    /// </summary>
    void Run()
    {
      // Important to be run first so if task is executed but still 
      // this thread did not get the so ManagedThreadId
      // is set prior to start of action

      state = ThreadState.Started;

      ManagedThreadId = Environment.CurrentManagedThreadId;

      try
      {
        if (action != null)
        {
          action();
        }
        else
        {
          actionWithParameter(parameter);
        }
      }
      finally
      {
        // Stopped and not-alive are published under the lock so Start's check sees a consistent
        // pair.
        lock (syncRoot)
        {
          isAlive = false;

          state = ThreadState.Stopped;
        }

        // Signalled even when the action throws, so Join never waits forever on a failed thread.
        doneEvent.Set();
      }
    }

    // Sleep simulation for our TaskThread
    public static void Sleep(int timeout)
    {
      // If we used just new ManualResetEvent (without static) it wouldn't work.
      // ManualResetEvent would have been destructed before our method would expire, thus also
      // thread would have never expired.

      // So we need this static ManualResetEvent which will be alive all the time.

      // http://stackoverflow.com/questions/3660301/sleep-using-task-and-taskcompletionsource

      ManualResetEvent mre = sleepEvent;

      if (mre == null)
      {
        lock (syncRoot)
        {
          if (sleepEvent == null)
          {
            mre = new ManualResetEvent(false);

            sleepEvent = mre;
          }
          else
          {
            mre = sleepEvent;
          }
        }
      }

      // The shared event is never set, so WaitOne simply times out after the given milliseconds.
      mre.WaitOne(timeout);
    }

    // Used for thread.Abort();
    public void Abort()
    {
      // So basicly it means "SetHandle" on ManualResetEvent so the task can complete.
      // This of course does not mean the "destroy" it.
      doneEvent.Set();

      state = ThreadState.Aborted;
    }
    #endregion

    #region Properties implemented for this class
    // Some properties of Thread class like Name, or IsAlive, or ManagedId
    public bool IsAlive => isAlive;

    public ThreadState ThreadState
    {
      get => state;
    }

    /// <summary>
    /// Each call returns a new dummy object; compare ManagedThreadId, not references.
    /// </summary>
    public static Thread CurrentThread => new Thread(Environment.CurrentManagedThreadId);

    public bool IsBackground
    {
      get => isBackground;
      set => isBackground = value;
    }

    public int ManagedThreadId
    {
      get => managedThreadId;
      private set => managedThreadId = value;
    }

    public string Name
    {
      get => name;
      set => name = value;
    }

    #endregion

    #region Internal methods only for this class
    // for internal use only
    internal bool Join(int millisecondsTimeout)
    {
      if (isDummy)
        throw new NotSupportedException("Unable to join dummy thread.");

      // Returns false when the timeout elapses before the action finishes.
      return doneEvent.WaitOne(millisecondsTimeout);
    }

    // Start normal thread
    public void Start()
    {
      // This will instantiate new operating thread object that will call Run.

      lock (syncRoot)
      {
        // A thread that finished can be started again because Run clears isAlive.
        if (isAlive)
          throw new NotSupportedException("The thread is already running.");

        isAlive = true;
      }

      new Task(Run, TaskCreationOptions.LongRunning).Start();
    }

    public void Start(object stateParameter)
    {
      // This will instantiate new operating thread object that will call Run.

      lock (syncRoot)
      {
        if (isAlive)
          throw new NotSupportedException("The thread is already running.");

        isAlive = true;
      }

      // Set after marking alive but before the task starts, so Run reads the supplied value.
      parameter = stateParameter;

      new Task(Run, TaskCreationOptions.LongRunning).Start();
    }

    #endregion
  }
}
