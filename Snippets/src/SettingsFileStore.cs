#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Snippets.Distributing.SettingsFiles;

#endregion

/// <summary>
/// Provides intraprocess locking and caches loaded files - to the same system wide settings folder.
/// Supports multiple distributors in the same process.
/// </summary>
internal sealed class SettingsFileStore
{
	private readonly string _directoryName;
	private readonly Dictionary<string, RootContainer> _cache = new Dictionary<string, RootContainer>();
	private readonly XmlSerializer _serializer = new XmlSerializer(typeof (RootContainer));
	private readonly object _directoryLockObject = new object();
	private readonly object _cacheLockObject = new object();


	public SettingsFileStore(string directoryName)
	{
		_directoryName = directoryName;
		_cache = new Dictionary<string, RootContainer>();
	}

	/// <summary>
	/// A missing account gets a fresh container in memory only; no file is written until a setter
	/// runs.
	/// </summary>
	private RootContainer GetOrCreateCachedDistributorSettings(DistributorModel distributor)
	{
		lock (_cacheLockObject)
		{
			if (!_cache.ContainsKey(distributor.DistributorId))
			{
				_cache[distributor.DistributorId] = new RootContainer {Id = distributor.DistributorId};
			}
			return _cache[distributor.DistributorId];
		}
	}

	#region Public Methods and Operators

	/// <summary>
	/// Loads the files into the cache, overwriting it.
	/// </summary>
	public void LoadAll()
	{
		try
		{
			//Not synchronozed, we have the premise that the settingsfolder will be a system wide singelton.
			var files = Directory.GetFiles(_directoryName, "*.xml",SearchOption.TopDirectoryOnly);
			foreach (string file in files)
			{
				try
				{
					RootContainer deserializedRootContainer;
					using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						deserializedRootContainer = (RootContainer) _serializer.Deserialize(fs);
					}
					// Files are keyed by the Id inside the file, not by file name, so a later file
					// with the same Id replaces the earlier one.
					_cache[deserializedRootContainer.Id] = deserializedRootContainer;
				}
				catch (Exception ex)
				{
					// One unreadable file is skipped so the others still load.
					Logger.Log("Settings for file {0} could not be restored: {1}", file, ex);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Settings cache could not be loaded.{0}", ex);
		}
	}

	private string GetFullFilenameFor(RootContainer rootContainer)
	{
		var filename = String.Format("{0}.xml", rootContainer.Id);
		return (Path.Combine(_directoryName, filename));
	}

	/// <summary>
	/// The write runs on a pool thread and serializes the live container, so changes made after
	/// queuing can still be written.
	/// </summary>
	private void QueueAsyncWriteOfFile(RootContainer rootContainer)
	{
		// Save settings from another thread (awaiting others to finish)
		Task.Factory.StartNew(WriteRootContainerToFile, rootContainer);
	}

	private void WriteRootContainerToFile(object state)
	{
		try
		{
			// Serializes writes from this instance so two tasks never create the same file at
			// once.
			lock (_directoryLockObject)
			{
				var rootContainer = (RootContainer) state;
				// FileMode.Create truncates the old file, so a failed serialization can leave it
				// partial.
				using (
					var fs = new FileStream(GetFullFilenameFor(rootContainer), FileMode.Create, FileAccess.Write,
						FileShare.Write))
				{
					_serializer.Serialize(fs, rootContainer);
					fs.Flush();
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Settings could not be written to disk.{0}", ex);
		}
	}

	/// <summary>
	/// Removes the label from the filters of all cached settings.
	/// </summary>
	public void FilterOutLabel(string label)
	{
		try
		{
			lock (_cacheLockObject)
			{
				// Only containers whose filter holds the label are rewritten and saved.
				foreach (var rootContainer in _cache.Values.Where(s => s.Filter.FilteredLabels != null && s.Filter.FilteredLabels.Contains(label)))
				{
					rootContainer.Filter.FilteredLabels =
						rootContainer.Filter.FilteredLabels.Where(l => label != l).ToArray();
					QueueAsyncWriteOfFile(rootContainer);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Settings could not be updated.{0}", ex);
		}
	}

	/// <summary>
	/// Removes the group from the filters of all cached settings.
	/// </summary>
	public void FilterOutGroup(string group)
	{
		try
		{
			lock (_cacheLockObject)
			{
				foreach (var rootContainer in _cache.Values.Where(s => s.Filter.FilteredGroups != null && s.Filter.FilteredGroups.Contains(group)))
				{
					rootContainer.Filter.FilteredGroups =
						rootContainer.Filter.FilteredGroups.Where(l => group != l).ToArray();
					QueueAsyncWriteOfFile(rootContainer);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Settings could not be updated.{0}", ex);
		}
	}

	/// <summary>
	/// Gets if the distributor is enabled.
	/// </summary>
	public bool IsEnabled(DistributorModel distributor)
	{
		return GetOrCreateCachedDistributorSettings(distributor).Enabled;
	}

	/// <summary>
	/// Sets if the distributor is enabled.
	/// </summary>
	public void SetEnabled(DistributorModel distributor, bool enabled)
	{
		RootContainer res = GetOrCreateCachedDistributorSettings(distributor);
		res.Enabled = enabled;
		QueueAsyncWriteOfFile(res);
	}

	/// <summary>
	/// Gets the filter.
	/// </summary>
	public StandardFilter GetFilter(DistributorModel distributor)
	{
		return GetOrCreateCachedDistributorSettings(distributor).Filter;
	}

	/// <summary>
	/// Sets the filter.
	/// </summary>
	public void SetFilter(DistributorModel distributor, StandardFilter filter)
	{
		RootContainer res = GetOrCreateCachedDistributorSettings(distributor);
		res.Filter = filter;
		QueueAsyncWriteOfFile(res);
	}

	/// <summary>
	/// Gets the custom preferences
	/// </summary>
	public CustomPreferences GetCustomPreferences(DistributorModel distributor)
	{
		return GetOrCreateCachedDistributorSettings(distributor).CustomPreferences;
	}
	/// <summary>
	/// Sets the custom preferences
	/// </summary>
	public void SetCustomPreferences(DistributorModel distributor, CustomPreferences preferences)
	{
		RootContainer res = GetOrCreateCachedDistributorSettings(distributor);
		res.CustomPreferences = preferences;
		QueueAsyncWriteOfFile(res);
	}

	#endregion
}
