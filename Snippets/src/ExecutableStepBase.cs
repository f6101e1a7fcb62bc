using System;
using System.Threading.Tasks;

/// <summary>
/// One step of an installation, run once on a background thread: its progress listeners get 0..100,
/// then its finish listeners get null on success or the error's message.
/// </summary>
internal abstract class ExecutableStepBase : IDisposable
{
	private Action<int> _progress;
	private Action<string> _finished;

	public void Subscribe(Action<int> progress)
	{
		_progress += progress;
	}

	public void Subscribe(Action<string> finished)
	{
		_finished += finished;
	}

	public void Start()
	{
		Task.Factory.StartNew(Run);
	}

	private void Run()
	{
		Exception error = null;
		try
		{
			LogStart();
			Execute();
		}
		catch (Exception e)
		{
			error = e;
		}

		Finish(error);
		var finished = _finished;
		if (finished != null)
			finished(error == null ? null : error.Message);
	}

	/// <summary>
	/// The step's work; an exception fails the step.
	/// </summary>
	protected abstract void Execute();

	protected virtual void LogStart()
	{
	}

	/// <summary>
	/// Called after Execute with its exception, or null.
	/// </summary>
	protected virtual void Finish(Exception exception)
	{
	}

	protected void NotifyProgress(int percent)
	{
		var progress = _progress;
		if (progress != null)
			progress(percent);
	}

	/// <summary>
	/// Drops the listeners.
	/// </summary>
	public virtual void Dispose()
	{
		_progress = null;
		_finished = null;
	}
}
