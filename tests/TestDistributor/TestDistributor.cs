using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Distributing;

/// <summary>
/// Saves what it receives as its storage, so the program hears of it. A snippet named "fail" fails
/// the call, "critical" fails it critically, "crash" throws an unexpected exception.
/// Its uninstall is saved too.
/// </summary>
public sealed class TestDistributor : Distributor
{
	public override string DisplayName
	{
		get { return "Test Distributor"; }
	}

	public override void Sync(DistributedSnippet[] snippets)
	{
		SaveStorage(new Dictionary<string, string> {{"synced", string.Join(",", snippets.Select(s => s.Name))}});
	}

	public override void SnippetUpdated(DistributedSnippet snippet)
	{
		if (snippet.Name == "fail")
			throw new DistributorInvocationException("fail", false);
		if (snippet.Name == "critical")
			throw new DistributorInvocationException("critical", true);
		if (snippet.Name == "crash")
			throw new InvalidOperationException("crash");
		SaveStorage(new Dictionary<string, string> {{"updated", snippet.Name}, {"domain", AppDomain.CurrentDomain.FriendlyName}});
	}

	public override void Uninstall()
	{
		SaveStorage(new Dictionary<string, string> {{"uninstalled", DisplayName}});
	}

	public override void SnippetTrashed(DistributedSnippet snippet)
	{
		SaveStorage(new Dictionary<string, string> {{"trashed", snippet.Name}});
	}
}
