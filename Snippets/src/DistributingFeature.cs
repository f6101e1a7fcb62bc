using System;
using System.Collections.ObjectModel;
using Snippets.Distributing.SettingsFiles;
using Snippets.Distributing.Updates;

/// <summary>
/// The add-ins feature as the rest of the program sees it (registered as <see cref="SnippetManager"/>).
/// </summary>
internal interface DistributingFeature
{
	bool Enabled { get; }

	/// <summary>
	/// Mounts the add-ins and feeds the enabled ones; does nothing when already enabled.
	/// </summary>
	void Enable();

	void Disable();

	/// <summary>
	/// Asks the online gallery again.
	/// </summary>
	void RefreshDistributors();

	/// <summary>
	/// Whether the file is an add-in package to install.
	/// </summary>
	bool IsDistributorFile(string path);

	/// <summary>
	/// The installs and updates under way.
	/// </summary>
	ReadOnlyObservableCollection<InstallStepBase> Operations { get; }

	/// <summary>
	/// The operation under way with this name, or null.
	/// </summary>
	InstallStepBase GetDistributor(string key);

	/// <summary>
	/// Starts installing the add-in package file.
	/// </summary>
	LocalInstallation CreateSnippetOperation(string path);

	/// <summary>
	/// Starts installing the gallery's version of the add-in with this id; null when the gallery has none.
	/// </summary>
	OnlineDistributorOperation CreateOnlineUpdate(string name);

	/// <summary>
	/// The mounted add-ins.
	/// </summary>
	ReadOnlyObservableCollection<DistributorModel> Distributors { get; }

	bool IsSnippetEnabled(DistributorModel distributor);

	/// <summary>
	/// Switches the add-in on.
	/// </summary>
	void EnableSnippet(DistributorModel distributor);

	/// <summary>
	/// Switches the add-in off.
	/// </summary>
	void DisableSnippet(DistributorModel distributor);

	/// <summary>
	/// Switches the add-in off, unmounts it and deletes its file; its settings file stays.
	/// </summary>
	void UninstallSnippet(DistributorModel distributor);

	void AddSnippetStateChanged(Action<DistributorModel> handler);

	void RemoveSnippetStateChanged(Action<DistributorModel> handler);

	StandardFilter GetFilter(DistributorModel distributor);

	void SetFilter(DistributorModel distributor, StandardFilter filter);

	void AddSnippetFilterChanged(Action<DistributorModel> handler);

	void RemoveSnippetFilterChanged(Action<DistributorModel> handler);

	/// <summary>
	/// True from switching the add-in on until it first reports back; shown as a warning.
	/// </summary>
	bool IsSnippetActivating(DistributorModel distributor);

	void AddActivationHandler(Action<DistributorModel> handler);

	void RemoveActivationHandler(Action<DistributorModel> handler);

	/// <summary>
	/// Gallery entries of add-ins not installed.
	/// </summary>
	ReadOnlyObservableCollection<OnlineDistributor> AvailableDistributors { get; }

	/// <summary>
	/// Gallery entries newer than the mounted add-in of the same id.
	/// </summary>
	ReadOnlyObservableCollection<OnlineDistributor> UpdatedDistributors { get; }

	/// <summary>
	/// The gallery entry with this id, or null.
	/// </summary>
	OnlineDistributor FindOnlineDistributor(string name);
}
