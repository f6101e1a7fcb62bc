using System;

/// <summary>
/// Decides how long to wait before the next attempt to process the queue.
/// </summary>
internal sealed class RetryBackoff
{
	private TimeSpan _delay;
	private bool _failing;

	public RetryBackoff()
	{
		_delay = DefaultSettings.SyncInterval;
		_failing = false;
	}

	public TimeSpan GetDelay()
	{
		return _delay;
	}

	public void MarkSucceeded()
	{
		_failing = false;
		_delay = DefaultSettings.SyncInterval;
	}

	public void MarkRetryLater()
	{
		_failing = false;
		_delay = DefaultSettings.RetryLaterDelay;
	}

	public void MarkIdle()
	{
		_failing = false;
		_delay = TimeSpan.MaxValue;
	}

	/// <summary>
	/// With a first retry delay of 1 minute and a maximum of 8, failures give 1, 2, 4, 8, 8
	/// minutes.
	/// </summary>
	public void MarkFailed()
	{
		if (_failing)
		{
			//Double the delay on each further failure, up to the maximum
			_delay = TimeSpan.FromMinutes(_delay.TotalMinutes * 2d);
			if (_delay > DefaultSettings.MaxRetryDelay)
			{
				_delay = DefaultSettings.MaxRetryDelay;
			}
		}
		else
		{
			_failing = true;
			_delay = DefaultSettings.FirstRetryDelay;
		}
	}
}
