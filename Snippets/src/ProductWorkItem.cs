using System;

/// <summary>
/// A call that installs or uninstalls an add-in in its target product. What such a call reports is
/// a message to the user, not an error of the add-in.
/// </summary>
internal sealed class ProductWorkItem : WorkItem
{
	public ProductWorkItem(Action call)
		: base(call)
	{
	}
}
