using System.Collections.Generic;
using System.IO;
using System.Threading;

/// <summary>
/// Deletes the files of uninstalled add-ins. A file stays locked until its AppDomain is unloaded, so
/// the timer tries each file again until it is gone; StopUninstallTimer makes a last try.
/// </summary>
internal class DistributorUninstallService
{
	private const int UNINSTALL_TIMER_INTERVAL_MS = 5000;

	private readonly List<string> _pendingFiles = new List<string>();
	private Timer _timer;

	/// <summary>
	/// The file is deleted on the next tick that finds it unlocked.
	/// </summary>
	public void ScheduleUninstall(string distributorFile)
	{
		lock (_pendingFiles)
		{
			if (!_pendingFiles.Contains(distributorFile))
				_pendingFiles.Add(distributorFile);
		}
	}

	public void StartUninstallTimer()
	{
		_timer = new Timer(state => DeletePendingFiles(), null, UNINSTALL_TIMER_INTERVAL_MS, UNINSTALL_TIMER_INTERVAL_MS);
	}

	public void StopUninstallTimer()
	{
		if (_timer != null)
			_timer.Dispose();
		DeletePendingFiles();
	}

	private void DeletePendingFiles()
	{
		lock (_pendingFiles)
		{
			foreach (var file in _pendingFiles.ToArray())
			{
				try
				{
					if (File.Exists(file))
						File.Delete(file);
					_pendingFiles.Remove(file);
					Logger.Log("Uninstalled distributor file \"{0}\".", file);
				}
				catch (IOException e)
				{
					Logger.Log("Distributor file \"{0}\" is still in use: {1}", file, e.Message);
				}
				catch (System.UnauthorizedAccessException e)
				{
					Logger.Log("Distributor file \"{0}\" is still in use: {1}", file, e.Message);
				}
			}
		}
	}
}
