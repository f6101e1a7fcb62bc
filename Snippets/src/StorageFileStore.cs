#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Snippets.Distributing.StorageFiles;

#endregion

/// <summary>
/// Provides intraprocess locking and caches loaded files - to the same system wide storage folder.
/// Supports multiple distributors in the same process.
/// </summary>
internal sealed class StorageFileStore
{
	private readonly string _directoryName;
	private readonly Dictionary<string, RootContainer> _cache = new Dictionary<string, RootContainer>();
	private readonly XmlSerializer _serializer = new XmlSerializer(typeof(RootContainer));
	private readonly object _directoryLockObject = new object();
	private readonly object _cacheLockObject = new object();

	/// <summary>
	/// The files go to a subfolder: the settings files in <paramref name="directoryName"/> have the same
	/// names and root element.
	/// </summary>
	public StorageFileStore(string directoryName)
	{
		_directoryName = Directory.CreateDirectory(Path.Combine(directoryName, "Storage")).FullName;
	}

	private RootContainer GetOrCreateCachedRoot(DistributorModel distributor)
	{
		lock (_cacheLockObject)
		{
			if (!_cache.ContainsKey(distributor.DistributorId))
			{
				_cache[distributor.DistributorId] = new RootContainer { Id = distributor.DistributorId };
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
			string[] files = Directory.GetFiles(_directoryName, "*.xml",
				SearchOption.TopDirectoryOnly);
			foreach (string file in files)
			{
				try
				{
					RootContainer deserializedRootContainer;
					using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						deserializedRootContainer = (RootContainer)_serializer.Deserialize(fs);
					}
					_cache[deserializedRootContainer.Id] = deserializedRootContainer;
				}
				catch (Exception ex)
				{
					Logger.Log("Distributor storage for file {0} could not be restored: {1}", file, ex);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Distributor storage cache could not be loaded.{0}", ex);
		}
	}

	private string GetFullFilenameFor(RootContainer rootContainer)
	{
		string filename = String.Format("{0}.xml", rootContainer.Id);
		return (Path.Combine(_directoryName, filename));
	}

	private void QueueAsyncWriteOfFile(RootContainer rootContainer)
	{
		//Save distributor storage from another thread (awaiting others to finish)
		Task.Factory.StartNew(WriteRootContainerToFile, rootContainer);
	}

	private void WriteRootContainerToFile(object state)
	{
		try
		{
			lock (_directoryLockObject)
			{
				var container = (RootContainer)state;
				using (var fs = new FileStream(GetFullFilenameFor(container), FileMode.Create, FileAccess.Write, FileShare.Write))
				{
					_serializer.Serialize(fs, container);
					fs.Flush();
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Log("Distributor storage could not be written to disk.{0}", ex);
		}
	}

	/// <summary>
	/// Gets the DistributorStorage.
	/// </summary>
	public DistributorStorage GetDistributorStorage(DistributorModel distributor)
	{
		return GetOrCreateCachedRoot(distributor).DistributorStorage;
	}

	/// <summary>
	/// Sets the DistributorStorage.
	/// </summary>
	public void SetDistributorStorage(DistributorModel distributor, DistributorStorage distributorStorage)
	{
		RootContainer res = GetOrCreateCachedRoot(distributor);
		res.DistributorStorage = distributorStorage;
		QueueAsyncWriteOfFile(res);
	}

	#endregion
}
