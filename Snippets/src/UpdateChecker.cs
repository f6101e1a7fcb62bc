using System;
using System.Threading;
using System.Threading.Tasks;
using Snippets.Distributing;
using Snippets.Distributing.Updates;

/// <summary>
/// Provides auto update functionality for distributors.
/// </summary>
internal sealed class UpdateChecker : IUpdateChecker
{
    private readonly IOnlineDistributorSource _source;
    private Timer _timer;
    private int _checkingForUpdates;

    private event Action<OnlineDistributor[]> Updated;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateChecker"/> class.
    /// </summary>
    /// <param name="source">The online distributor source.</param>
    public UpdateChecker(IOnlineDistributorSource source)
    {
        _source = source;
    }

    public void AddUpdatedHandler(Action<OnlineDistributor[]> handler)
    {
        Updated += handler;
    }

    public void RemoveUpdatedHandler(Action<OnlineDistributor[]> handler)
    {
        Updated -= handler;
    }

    /// <summary>
    /// Handlers run on the timer or task thread, not the UI thread.
    /// </summary>
    private void OnUpdated(OnlineDistributor[] distributors)
    {
        Action<OnlineDistributor[]> handler = Updated;
        if (handler != null)
        {
            handler(distributors);
        }
    }

    /// <summary>
    /// Start update checking, this would also trigger first check for updates;
    /// </summary>
    public void Start()
    {
        // The timer's first tick comes only after one interval, so an immediate background check
        // follows.
        _timer = new Timer(
            TimerTick,
            null,
            DefaultSettings.UPDATE_TIMER_INTERVAL_MS,
            DefaultSettings.UPDATE_TIMER_INTERVAL_MS);

        CheckInBackground();
    }

    /// <summary>
    /// Stop update checking.
    /// </summary>
    public void Stop()
    {
        _timer.Dispose();
    }

    /// <summary>
    /// Ticks are frequent, but a check runs only when never done (MinValue) or when the
    /// calendar-day gap reaches NEW_DAY_TIMER_INTERVAL; with one day, a check at 23:50 allows the
    /// next at 00:00.
    /// </summary>
    private void TimerTick(object state)
    {
        try
        {
            DateTime lastCheckDate = ServiceLocator.Resolve<SettingsStore>().DistributingLastUpdatesCheck;
            if (lastCheckDate == DateTime.MinValue ||
                (DateTime.Today - lastCheckDate.Date) >= DefaultSettings.NEW_DAY_TIMER_INTERVAL)
            {
                CheckForUpdates();

                // The date is stored only after a check without exception, so a failed check is
                // retried on the next tick.
                ServiceLocator.Resolve<SettingsStore>().DistributingLastUpdatesCheck = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error in TimerTick", ex);
        }
    }

    /// <summary>
    /// Async check for updates. Can be called at application's main UI thread.
    /// </summary>
    public void CheckInBackground()
    {
        // Runs on the thread pool so the UI thread is not blocked; the handler catches everything
        // so no exception is left unobserved, which on .NET 4.0 ends the process.
        Task.Factory.StartNew(CheckForUpdatesHandler);
    }

    /// <summary>
    /// A call made while a previous check has not finished is skipped; the finally block resets the
    /// flag so an exception does not block later checks.
    /// </summary>
    private void CheckForUpdates()
    {
        // Checked and set in one step, so a tick and a background check cannot both start one.
        if (Interlocked.Exchange(ref _checkingForUpdates, 1) == 1)
        {
            return;
        }

        try
        {
            Logger.Error("*** Check for updates ***");
            OnlineDistributor[] distributors = _source.GetOnlineDistributors();
            OnUpdated(distributors);
        }
        finally
        {
            Interlocked.Exchange(ref _checkingForUpdates, 0);
        }
    }

    private void CheckForUpdatesHandler()
    {
        try
        {
            CheckForUpdates();
        }
        catch (Exception ex)
        {
            Logger.Error("Error in CheckForUpdatesAsync", ex);
        }
    }
}
