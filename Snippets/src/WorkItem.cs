using System;

/// <summary>
/// One call into an add-in, run in order by the add-in's <see cref="TaskQueue"/>.
/// </summary>
internal class WorkItem
{
	private readonly Action _call;

	public WorkItem(Action call)
	{
		_call = call;
	}

	public void Execute()
	{
		_call();
	}
}
