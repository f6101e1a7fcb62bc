using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Windows;
using Snippets.Distributing;

/// <summary>
/// One mounted add-in: its AppDomain, the <see cref="Host"/> in it and the router of its callbacks.
/// What the add-in says about itself is read once here, so it stays readable after the AppDomain is
/// unloaded. Compared by reference.
/// </summary>
public sealed class DistributorModel
{
	// Kept as object: a FrameworkElement field would pull WPF into every use of the model.
	private object _customPreferencesControl;

	public DistributorModel(string assemblyPath, AppDomain appDomain, Host host, CallbacksRouter callbacks)
	{
		AssemblyPath = assemblyPath;
		AppDomain = appDomain;
		Host = host;
		Callbacks = callbacks;
		DistributorId = host.DistributorId;
		Version = host.Version;
		DisplayName = host.DisplayName;
		Icon = host.Icon;
		IsStaticApp = host.IsStaticApp;
	}

	/// <summary>
	/// The add-in's file in the mount folder.
	/// </summary>
	public string AssemblyPath { get; private set; }

	public AppDomain AppDomain { get; private set; }

	public Host Host { get; private set; }

	public CallbacksRouter Callbacks { get; private set; }

	/// <summary>
	/// The distributor's class name; keys its settings and storage files and its installs.
	/// </summary>
	public string DistributorId { get; private set; }

	public Version Version { get; private set; }

	public string DisplayName { get; private set; }

	/// <summary>
	/// Image file bytes, or null for no icon.
	/// </summary>
	public byte[] Icon { get; private set; }

	public bool IsStaticApp { get; private set; }

	/// <summary>
	/// The add-in's own preferences control, created in its AppDomain on first use; null when it has
	/// none. UI thread only.
	/// </summary>
	public FrameworkElement CustomPreferencesControl
	{
		get
		{
			if (_customPreferencesControl == null)
			{
				var contract = Host.CreatePreferencesControl() as INativeHandleContract;
				if (contract != null)
					_customPreferencesControl = FrameworkElementAdapters.ContractToViewAdapter(contract);
			}
			return (FrameworkElement) _customPreferencesControl;
		}
	}
}
