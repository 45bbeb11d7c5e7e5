using System;
using System.Threading;

namespace MyThread
{


	/// <summary>
	/// Base class for a worker thread. ThreadMain is expected to loop while mRunning is true, and
	/// end only clears that flag.
	/// </summary>
	internal abstract class CThread : IMateThread
	{
	//***************************
	//	THREAD - Member Variables
	//***************************
	ThreadStart mThreadStart;
	Thread mThread;
	protected volatile bool mRunning;

	//***************************
	//	THREAD - Member Methods
	//***************************
	protected abstract void ThreadMain();

	public CThread()
		{
			mRunning = false;
		}
		protected void SetThreadPriority(int higher)
		{
			switch (higher)
			{
				case 1:
					mThread.Priority = ThreadPriority.AboveNormal;
					break;
				
				case -1:
					mThread.Priority = ThreadPriority.BelowNormal;
					break;
				
				default:
					mThread.Priority = ThreadPriority.Normal;
					break;
			}
		}

		public int Start()
		{
			// Returns 1 if the thread is already running, otherwise 0, so a second thread is never
			// started over the first.
			if (mRunning || (mThread != null && mThread.IsAlive))
				return 1;
			mRunning = true;

			mThreadStart = new ThreadStart(ThreadMain);
			mThread = new Thread(mThreadStart);
			mThread.Name = "mainCommThreadForAPI-" + DateTime.Now.Millisecond;
			mThread.Start();

			return 0;
		}

		public void end()
		{
			mRunning = false;
		}

		// Performs an unfriendly stop of a thread that refuses to stop normally
		public int kill()
		{
			if (!mRunning)
				return 0;

			mRunning = false;

			// Signal the thread to stop waiting for another event
			mThread.Interrupt();
			// Interrupt only wakes a thread that is blocked in a wait or sleep. Join then blocks
			// until ThreadMain returns.
			mThread.Join();

			return 0;
		}
	}
}
