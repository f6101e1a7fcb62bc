using System;
using System.Threading;

/// <summary>Base of installation steps.</summary>
internal abstract class InstallStepBase
{
    protected readonly DistributorCatalog catalog;
    protected readonly OperationHost host;
    protected readonly SettingsFileStore settings;
    protected readonly LockedKeySet locks;
    protected readonly string cacheDirectory;
    private Action<InstallStepBase, string> _progress;
    private Action _completed;
    private DistributorModel _owner;
    private int _progressStep;
    private int? _subProgress;

    /// <summary>Initializes a new instance of the InstallStepBase class.</summary>
    protected InstallStepBase(
        DistributorCatalog catalog,
        OperationHost host,
        SettingsFileStore settings,
        LockedKeySet locks,
        string cacheDirectory)
    {
        this.catalog = catalog;
        this.host = host;
        this.settings = settings;
        this.locks = locks;
        this.cacheDirectory = cacheDirectory;

        // Step 0 means nothing has started yet; OverallProgress reads 0 then.
        this.ProgressStep(0);
        this.SubProgress(null);
    }

    /// <summary>Gets or sets the owning distributor.</summary>
    public DistributorModel Owner
    {
        get { return _owner; }
        protected set { _owner = value; }
    }

    /// <summary>Adds handler which is called with the final message: null on success, else the error.</summary>
    public void AddCompletedListener(Action<InstallStepBase, string> handler)
    {
        // Lock-free add: retry the compare-exchange until the delegate read is still the current
        // one, so concurrent subscriptions are kept.
        Action<InstallStepBase, string> handlerPrevious = _progress;
        Action<InstallStepBase, string> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<InstallStepBase, string> handlerSwap = (Action<InstallStepBase, string>)Delegate.Combine(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _progress, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Removes handler which is called with the final message.</summary>
    public void RemoveCompletedListener(Action<InstallStepBase, string> handler)
    {
        Action<InstallStepBase, string> handlerPrevious = _progress;
        Action<InstallStepBase, string> handlerNew;
        do
        {
            handlerNew = handlerPrevious;
            Action<InstallStepBase, string> handlerSwap = (Action<InstallStepBase, string>)Delegate.Remove(handlerNew, handler);
            handlerPrevious = Interlocked.CompareExchange(ref _progress, handlerSwap, handlerNew);
        }
        while (handlerPrevious != handlerNew);
    }

    /// <summary>Calls handlers with a progress message.</summary>
    protected void RaiseProgress(string message)
    {
        // The delegate is copied to a local so a concurrent remove cannot null it between the
        // check and the call.
        Action<InstallStepBase, string> progress = _progress;
        if (progress != null)
        {
            progress(this, message);
        }
    }

    /// <summary>Reports the start message.</summary>
    protected void ReportStart()
    {
        this.RaiseProgress(StringTable.Get(-644047077));
    }

    /// <summary>Reports the item currently processed.</summary>
    protected void ReportCurrentItem()
    {
        this.RaiseProgress(String.Format(StringTable.Get(-644047636), this.Description));
    }

    /// <summary>Gets the progress step.</summary>
    public Int32 ProgressStep()
    {
        return _progressStep;
    }

    /// <summary>Sets the progress step.</summary>
    protected void ProgressStep(Int32 value)
    {
        _progressStep = value;
    }

    /// <summary>Gets the progress within the current step.</summary>
    public Nullable<Int32> SubProgress()
    {
        return _subProgress;
    }

    /// <summary>Sets the progress within the current step.</summary>
    protected void SubProgress(Nullable<Int32> value)
    {
        _subProgress = value;
    }

    /// <summary>Adds handler which is called when the progress state is raised.</summary>
    public void AddProgressListener(Action handler)
    {
        Action statedChangedPrevious = _completed;
        Action statedChangedNew;
        do
        {
            statedChangedNew = statedChangedPrevious;
            Action statedChangedSwap =
              (Action)Delegate.Combine(statedChangedNew, handler);
            statedChangedPrevious = Interlocked.CompareExchange(ref _completed, statedChangedSwap, statedChangedNew);
        }
        while (statedChangedPrevious != statedChangedNew);
    }

    /// <summary>Removes handler which is called when the progress state is raised.</summary>
    public void RemoveProgressListener(Action handler)
    {
        Action statedChangedPrevious = _completed;
        Action statedChangedNew;
        do
        {
            statedChangedNew = statedChangedPrevious;
            Action statedChangedSwap = (Action)Delegate.Remove(statedChangedNew, handler);
            statedChangedPrevious = Interlocked.CompareExchange(ref _completed, statedChangedSwap, statedChangedNew);
        }
        while (statedChangedPrevious != statedChangedNew);
    }

    /// <summary>Calls the handlers; failures of handlers are logged.</summary>
    protected void RaiseCompleted()
    {
        // A handler exception is logged and swallowed, so the remaining handlers of the list after
        // the failing one do not run, but the caller goes on.
        try
        {
            Action stated = _completed;
            if (stated != null)
            {
                stated();
            }
        }
        catch (Exception exception)
        {
            Logger.Info(StringTable.Get(-644047803), exception);
        }
    }

    /// <summary>Sets the progress within the current step and calls the handlers.</summary>
    protected void ReportSubProgress(int value)
    {
        // Each runner progress update stores the value and then notifies the completed listeners.
        this.SubProgress(new Nullable<Int32>(value));
        this.RaiseCompleted();
    }

    /// <summary>Gets or sets the name.</summary>
    public abstract String Name { get; protected set; }

    /// <summary>Gets or sets the description.</summary>
    public abstract string Description { get; protected set; }

    /// <summary>Gets or sets the version.</summary>
    public abstract Version Version { get; protected set; }

    /// <summary>Gets the number of installation steps.</summary>
    public abstract int StepCount { get; }

    /// <summary>Gets overall progress of current installation</summary>
    public Double OverallProgress
    {
        get
        {
            var installationCount = this.StepCount;
            var installationNumber = this.ProgressStep();
            var distributorProgress = this.SubProgress();
            // Missing sub-progress counts as 0 within the current step.
            var currentDistributorProgress = distributorProgress.HasValue ? distributorProgress.Value : 0;
            // Steps are 1-based: with Count 4, step 3 and sub-progress 50 give (200 + 50) / 4 =
            // 62.5. Step 0 counts as step 1, so the progress runs from 0 to 100.
            return
              ((100d * Math.Max(installationNumber - 1, 0)) + currentDistributorProgress) / installationCount;
        }
    }
}
