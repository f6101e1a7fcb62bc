using System;
using System.Threading;

/// <summary>
/// Runs ProcessQueue on its own background thread, again and again: after each pass it waits
/// RetryDelay or until Wake is called, whichever comes first. TimeSpan.MaxValue waits until woken.
/// </summary>
internal abstract class QueueProcessorBase
{
	private readonly object _lockObject = new object();
	private readonly AutoResetEvent _wakeEvent = new AutoResetEvent(false);
	/// <summary>
	/// The thread of the current run, or null when stopped. A thread that is no longer the current
	/// one ends after its pass.
	/// </summary>
	private Thread _thread;

	protected abstract TimeSpan RetryDelay { get; }

	protected abstract string Name { get; }

	protected virtual void Log(string format, params object[] args)
	{
		Logger.Debug(format, args);
	}

	protected abstract void ProcessQueue();

	/// <summary>
	/// Starts the loop; does nothing when it already runs.
	/// </summary>
	public void Start()
	{
		lock (_lockObject)
		{
			if (_thread != null)
				return;

			_thread = new Thread(Run) { IsBackground = true, Name = Name };
			_thread.Start();
		}
	}

	/// <summary>
	/// Ends the loop: a waiting thread ends at once, a running pass is finished first.
	/// </summary>
	public void Stop()
	{
		lock (_lockObject)
		{
			_thread = null;
		}
		_wakeEvent.Set();
	}

	/// <summary>
	/// Ends the current wait so the next pass runs now.
	/// </summary>
	public void Wake()
	{
		_wakeEvent.Set();
	}

	public bool IsRunning()
	{
		lock (_lockObject)
		{
			return _thread != null;
		}
	}

	private bool IsCurrent()
	{
		lock (_lockObject)
		{
			return _thread == Thread.CurrentThread;
		}
	}

	private void Run()
	{
		Log("{0} started", Name);
		while (IsCurrent())
		{
			try
			{
				ProcessQueue();
			}
			catch (Exception ex)
			{
				Log("{0} failed: {1}", Name, ex);
			}

			if (!IsCurrent())
				break;

			var delay = RetryDelay;
			if (delay == TimeSpan.MaxValue || delay.TotalMilliseconds > int.MaxValue)
				_wakeEvent.WaitOne(Timeout.Infinite);
			else
				_wakeEvent.WaitOne(delay);
		}
		Log("{0} stopped", Name);
	}
}
