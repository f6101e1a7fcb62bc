using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Hands queued items to a handler one at a time, in order, on a pool thread, so the caller
/// does not wait for the work. A failing item is logged and the next one is handled.
/// </summary>
internal sealed class BatchWriter<T>
{
	private readonly Action<T> _handler;
	private readonly Queue<T> _items = new Queue<T>();
	private readonly object _syncRoot = new object();
	private bool _isRunning;
	private bool _isStopped;

	public BatchWriter(Action<T> handler)
	{
		_handler = handler;
	}

	/// <summary>
	/// Queues an item; after Stop items are ignored.
	/// </summary>
	public void Enqueue(T item)
	{
		lock (_syncRoot)
		{
			if (_isStopped)
				return;

			_items.Enqueue(item);
			if (!_isRunning)
			{
				_isRunning = true;
				ThreadPool.QueueUserWorkItem(_ => ProcessQueue());
			}
		}
	}

	/// <summary>
	/// Waits until every queued item has been handled.
	/// </summary>
	public void Flush()
	{
		lock (_syncRoot)
		{
			while (_isRunning)
				Monitor.Wait(_syncRoot);
		}
	}

	/// <summary>
	/// Takes no more items and waits until the queued ones have been handled.
	/// </summary>
	public void Stop()
	{
		lock (_syncRoot)
		{
			_isStopped = true;
		}
		Flush();
	}

	private void ProcessQueue()
	{
		while (true)
		{
			T item;
			lock (_syncRoot)
			{
				if (_items.Count == 0)
				{
					_isRunning = false;
					Monitor.PulseAll(_syncRoot);
					return;
				}
				item = _items.Dequeue();
			}

			try
			{
				_handler(item);
			}
			catch (Exception ex)
			{
				Logger.Error("BatchWriter: handling a queued item failed: {0}", ex);
			}
		}
	}
}
