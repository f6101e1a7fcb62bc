/*
 * Runs one distributor's installation as a single step. Start takes a lock keyed by the
 * distributor id, creates a ProgressRunner, and forwards its integer reports to the base
 * sub-progress and its string result to RunnerOnCompleted. That handler disposes the runner, frees
 * the lock and passes the outcome to the handlers added with AddCompletedListener.
 */
using System;

/// <summary>Installation step which runs a distributor.</summary>
internal sealed class InstallStep : InstallStepBase
{
    /// <summary>Distributor.</summary>
    private readonly DistributorModel _distributor;

    /// <summary>Runner of the installation.</summary>
    private ProgressRunner _runner;

    /// <summary>Name.</summary>
    private string _name;

    /// <summary>Description.</summary>
    private string _description;

    /// <summary>Version.</summary>
    private Version _version;

    /// <summary>Initializes a new instance of the InstallStep class.</summary>
    public InstallStep(
        DistributorCatalog catalog,
        OperationHost host,
        SettingsFileStore settings,
        LockedKeySet locks,
        string cacheDirectory,
        DistributorModel distributor)
        : base(catalog, host, settings, locks, cacheDirectory)
    {
        _distributor = distributor;
        // The name is also the key in the shared lock set, so two steps for the same distributor
        // id exclude each other.
        this.Name = _distributor.DistributorId;
    }

    /// <inheritdoc />
    public sealed override string Name
    {
        get { return _name; }
        protected set { _name = value; }
    }

    /// <inheritdoc />
    public override string Description
    {
        get { return _description; }
        protected set { _description = value; }
    }

    /// <inheritdoc />
    public sealed override Version Version
    {
        get { return _version; }
        protected set { _version = value; }
    }

    /// <inheritdoc />
    public override int StepCount
    {
        // With one step, OverallProgress equals the sub-progress: step 1 and sub-progress 40 give
        // (0 + 40) / 1 = 40.
        get { return 1; }
    }

    /// <summary>Starts the installation unless one is already running for this name.</summary>
    public void Start()
    {
        // If the lock is already held, only the start message is reported and no runner is
        // created.
        if (!this.locks.TryAcquire(this.Name))
        {
            this.ReportStart();
            return;
        }

        _runner = new ProgressRunner(_distributor, this.catalog, this.settings, this.host);
        _runner.Subscribe(new Action<int>(this.ReportSubProgress));
        _runner.Subscribe(new Action<string>(this.RunnerOnCompleted));

        // Step 1 with null sub-progress makes OverallProgress read 0 when the progress listeners
        // are called, before the runner starts.
        this.ProgressStep(1);
        this.SubProgress(null);
        this.RaiseCompleted();
        _runner.Start();
    }

    /// <summary>Handles completion of the installation run.</summary>
    private void RunnerOnCompleted(string error)
    {
        _runner.Dispose();
        // Freeing the lock here lets a later Start for the same name run again.
        this.locks.Release(this.Name);

        // An empty error string counts as success and is reported as null.
        if (!String.IsNullOrEmpty(error))
        {
            this.RaiseProgress(error);
            return;
        }

        this.RaiseProgress(null);
    }
}
