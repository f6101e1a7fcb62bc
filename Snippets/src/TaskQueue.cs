using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Snippets.Distributing;

/// <summary>Queue of work items processed one after another in the background.</summary>
internal sealed class TaskQueue
{
    private readonly DistributorModel _owner;
    private readonly ConcurrentQueue<WorkItem> _items;
    private readonly object _syncRoot;
    private bool _isRunning;
    private Action<DistributorModel, string, bool> _message;
    private Action<DistributorModel> _finished;

    /// <summary>Initializes a new instance of the TaskQueue class.</summary>
    /// <param name="owner">Distributor which owns the queue.</param>
    public TaskQueue(DistributorModel owner)
    {
        _owner = owner;
        _items = new ConcurrentQueue<WorkItem>();
        _syncRoot = new object();
        _isRunning = false;
    }

    /// <summary>Adds handler which is called when a message is reported.</summary>
    public void AddMessageHandler(Action<DistributorModel, string, bool> handler)
    {
        // Lock-free add: retry until no other thread replaced the delegate between the read and
        // the swap, so concurrent adds are not lost.
        Action<DistributorModel, string, bool> handlerPrevious = _message;
        Action<DistributorModel, string, bool> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<DistributorModel, string, bool> handlerSwap = (Action<DistributorModel, string, bool>)Delegate.Combine(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _message, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Removes handler which is called when a message is reported.</summary>
    public void RemoveMessageHandler(Action<DistributorModel, string, bool> handler)
    {
        Action<DistributorModel, string, bool> handlerPrevious = _message;
        Action<DistributorModel, string, bool> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<DistributorModel, string, bool> handlerSwap = (Action<DistributorModel, string, bool>)Delegate.Remove(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _message, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Calls handlers with a message.</summary>
    /// <param name="message">Message text.</param>
    /// <param name="isError">Whether the message describes an error.</param>
    public void RaiseMessage(string message, bool isError)
    {
        // The field is read once, so a concurrent remove cannot leave a null delegate to call.
        Action<DistributorModel, string, bool> handler = _message;
        if (handler != null)
        {
            handler(_owner, message, isError);
        }
    }

    /// <summary>Adds handler which is called when processing is finished.</summary>
    public void AddFinishedHandler(Action<DistributorModel> handler)
    {
        Action<DistributorModel> handlerPrevious = _finished;
        Action<DistributorModel> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<DistributorModel> handlerSwap = (Action<DistributorModel>)Delegate.Combine(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _finished, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Removes handler which is called when processing is finished.</summary>
    public void RemoveFinishedHandler(Action<DistributorModel> handler)
    {
        Action<DistributorModel> handlerPrevious = _finished;
        Action<DistributorModel> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<DistributorModel> handlerSwap = (Action<DistributorModel>)Delegate.Remove(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _finished, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Calls handlers when processing is finished.</summary>
    public void RaiseFinished()
    {
        Action<DistributorModel> handler = _finished;
        if (handler != null)
        {
            handler(_owner);
        }
    }

    /// <summary>Gets the distributor which owns the queue.</summary>
    public DistributorModel Owner()
    {
        return _owner;
    }

    /// <summary>Adds a work item and starts processing if it is not running.</summary>
    /// <param name="item">Work item.</param>
    public void Enqueue(WorkItem item)
    {
        // The item is queued before the lock, so a worker that is still draining can pick it up
        // without a new task being started.
        _items.Enqueue(item);
        lock (_syncRoot)
        {
            // Only one worker task runs at a time, which keeps items executing strictly in order.
            if (!_isRunning)
            {
                _isRunning = true;
                Task.Factory.StartNew(this.ProcessQueue);
            }
        }
    }

    /// <summary>Gets whether the queue is empty and not processing.</summary>
    public bool IsIdle()
    {
        // Both values are read without the lock, so the result can be stale while another thread
        // enqueues.
        return _items.Count == 0 && !_isRunning;
    }

    /// <summary>Executes queued work items until the queue is empty; a critical failure empties it.</summary>
    private void ProcessQueue()
    {
        WorkItem item;
        while (true)
        {
            // The worker ends under the lock Enqueue takes, so an item queued meanwhile is either
            // dequeued here or finds the flag cleared and starts a new worker.
            lock (_syncRoot)
            {
                if (!_items.TryDequeue(out item))
                {
                    _isRunning = false;
                    return;
                }
            }

            try
            {
                item.Execute();
            }
            catch (DistributorInvocationException exception)
            {
                // Failures from product items are reported as plain messages, all others as
                // errors.
                var isError = !(item is ProductWorkItem);
                this.RaiseMessage(exception.Message, isError);
                // A critical failure stops processing: the remaining items are dropped rather than
                // run, then listeners are told it finished; what they queue then still runs.
                if (exception.IsCritical)
                {
                    QueueHelper.Clear<WorkItem>(_items);
                    this.RaiseFinished();
                }
            }
            catch (Exception exception)
            {
                // Unexpected exceptions are always treated as critical: logged with the owner
                // name, reported as an error, and the queue is emptied.
                Logger.Info(StringTable.Get(-644046957), this.Owner().DistributorId, exception);
                this.RaiseMessage(String.Format(StringTable.Get(-644047014), this.Owner().DistributorId), true);
                QueueHelper.Clear<WorkItem>(_items);
                this.RaiseFinished();
            }
        }
    }
}
