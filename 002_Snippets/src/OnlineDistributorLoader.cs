/// <summary>
/// Checks the online gallery while the distributing feature is enabled.
/// </summary>
internal sealed class OnlineDistributorLoader : OnlineDistributorHub
{
	private readonly ISnippetManager _manager;
	private readonly UpdateChecker _checker;

	public OnlineDistributorLoader(ISnippetManager manager)
	{
		_manager = manager;
		_checker = new UpdateChecker(new OnlineDistributorProvider());
	}

	/// <summary>
	/// Checks now and then on the checker's timer.
	/// </summary>
	public override void Start()
	{
		_checker.Start();
	}

	public override void Stop()
	{
		_checker.Stop();
	}

	public override void Refresh()
	{
		_checker.CheckInBackground();
	}
}
