/*
 * Mounts add-in files, each in its own AppDomain that holds a Host created there, and keeps the
 * mounted ones in an observable list. Remount and Mount load files through MountDistributor under
 * one lock, which adds each loaded add-in to the list. Unmounting removes the model from the list
 * and then unloads its domain. ProbeDistributor loads a file and unloads it again at once, and
 * ShouldUpdate compares a version against the mounted add-in with the same id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Snippets.Distributing;

/// <summary>
/// Controls mounting of hosts.
/// </summary>
internal sealed class DistributorCatalog : IDistributorRegistry
{
	private readonly string _mountDirectory;
	private readonly ObservableCollection<DistributorModel> _imports;
	/// <summary>
	/// Held by every mount and unmount, so list changes and domain loads and unloads do not
	/// interleave.
	/// </summary>
	private readonly object _sync;
	private ReadOnlyObservableCollection<DistributorModel> _rimports;

	/// <summary>
	/// Constructs the import controller.
	/// </summary>
	public DistributorCatalog(string mountDirectory)
	{
		_mountDirectory = mountDirectory;
		_imports = new ObservableCollection<DistributorModel>();
		Imports = new ReadOnlyObservableCollection<DistributorModel>(_imports);
		_sync = new object();
	}

	/// <summary>
	/// Gets the imports.
	/// </summary>
	public ReadOnlyObservableCollection<DistributorModel> Imports
	{
		get { return _rimports; }
		private set { _rimports = value; }
	}

	/// <summary>
	/// Remounts all existing hosts.
	/// </summary>
	public void Remount()
	{
		Logger.Write("Remounting existing distributors..");

		lock (_sync)
		{
			// Subfolders are searched too; a file that fails to load is skipped and the rest still
			// mount.
			foreach (var path in GetFiles())
				MountDistributor(path);
		}
	}

	/// <summary>
	/// Loads the given file and adds it to the imports.
	/// </summary>
	public DistributorModel Mount(string filePath)
	{
		lock (_sync)
			return MountDistributor(filePath);
	}

	private DistributorModel MountDistributor(string filePath)
	{
		var distributor = LoadDistributor(filePath);

		if (distributor == null)
			return null;

		// Only an add-in that loaded is added; a failed load returns null and leaves the list
		// unchanged.
		_imports.Add(distributor);
		Logger.Write("Loaded assembly \"{0}\" (V{1}, {2}).", distributor.DistributorId, distributor.Version, distributor.DisplayName);
		return distributor;
	}

	/// <summary>
	/// Removes and unloads all hosts.
	/// </summary>
	public void UnmountAll()
	{
		lock (_sync)
		{
			// A copy is taken because RemoveDistributor changes _imports, which Imports wraps, and
			// enumerating it while removing would throw.
			var oldImports = new List<DistributorModel>(Imports);

			foreach (var import in oldImports)
				RemoveDistributor(import);
		}
	}

	/// <summary>
	/// Removes and unloads the given import.
	/// </summary>
	public void Unmount(DistributorModel import)
	{
		lock (_sync)
		{
			RemoveDistributor(import);
		}
	}

	private void RemoveDistributor(DistributorModel import)
	{
		// The model leaves the list even when unloading its domain then fails.
		_imports.Remove(import);
		UnloadDistributor(import);
	}

	private string[] GetFiles()
	{
		try
		{
			// On any error, such as a missing folder, the error is logged and an empty array is
			// returned, so Remount mounts nothing.
			return Directory.GetFiles(_mountDirectory, StringTable.Get(-644053330), SearchOption.AllDirectories);
		}
		catch (Exception e)
		{
			Logger.Write("Could not iterate mount directory \"{0}\": {1}", _mountDirectory, e);
			return new string[0];
		}
	}

	private static DistributorModel LoadDistributor(string assemblyPath)
	{
		AppDomain appDomain = null;
		try
		{
			// The domain is named after the file and copies this domain's setup; one domain per
			// file lets each add-in be unloaded alone.
			appDomain = AppDomain.CreateDomain(Path.GetFileName(assemblyPath), null, AppDomain.CurrentDomain.SetupInformation);
			var callbacks = new CallbacksRouter {LogCallback = Logger.Write};

			// The Host is built inside the new domain from the file path and callbacks router, and
			// is used here through the unwrapped reference.
			var host = (Host) appDomain.CreateInstanceAndUnwrap(
				typeof(Host).Assembly.FullName,
				typeof(Host).FullName,
				true,
				BindingFlags.CreateInstance,
				null,
				new object[] {assemblyPath, callbacks},
				null,
				null);

			try
			{
				host.LoadDistributor();
			}
			catch (BadDistributorFileException e)
			{
				Logger.Write(
					"Loading distributor failed: {0} Exception: {1}",
					e.Message,
					e.InnerException);

				AppDomain.Unload(appDomain);
				return null;
			}

			// The model reads the id, version, name and icon from the host here.
			return new DistributorModel(assemblyPath, appDomain, host, callbacks);
		}
		catch (Exception e)
		{
			Logger.Write(StringTable.Get(-644053494), e);
			// The domain made for the file goes with it, whichever step failed.
			try
			{
				if (appDomain != null)
					AppDomain.Unload(appDomain);
			}
			catch (Exception unloadError)
			{
				Logger.Write("Could not unload distributor: {0}.", unloadError);
			}
			return null;
		}
	}

	public static bool UnloadDistributor(DistributorModel import)
	{
		try
		{
			AppDomain.Unload(import.AppDomain);
		}
		catch (Exception e)
		{
			Logger.Write("Could not unload distributor: {0}.", e);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gets a distributor model for a distributor at <paramref name="assemblyPath"/>.
	/// </summary>
	public DistributorModel ProbeDistributor(string assemblyPath)
	{
		// The model returned has an unloaded domain, so only the values it copied when built can
		// be used; null when loading or unloading fails.
		var import = LoadDistributor(assemblyPath);

		if (import == null)
			return null;

		if (!UnloadDistributor(import))
			return null;

		return import;
	}

	/// <summary>
	/// Determines if a host with given id must be updated.
	/// </summary>
	public bool ShouldUpdate(string id, Version version)
	{
		// With no mounted add-in of this id, an update is always wanted; otherwise Version
		// compares part by part, so local 1.2 against online 1.10 gives true.
		var import = _imports.FirstOrDefault(a => a.DistributorId == id);

		if (import == null)
			return true;

		return IsLess(import.Version, version);
	}

	private static bool IsLess(Version local, Version online)
	{
		return local < online;
	}
}
