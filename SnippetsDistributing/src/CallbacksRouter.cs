using System;
using System.Collections.Generic;

namespace Snippets.Distributing
{
	/// <summary>
	/// Lives in the program's AppDomain and is handed to the add-in's <see cref="Host"/>; what the add-in
	/// reports (log lines, new preferences, new storage) comes back through it. A callback left unset
	/// drops the report.
	/// </summary>
	public sealed class CallbacksRouter : MarshalByRefObject
	{
		public Action<string, object[]> LogCallback { get; set; }

		public Action<Dictionary<string, string>> PreferencesChangedCallback { get; set; }

		public Action<Dictionary<string, string>> StorageChangedCallback { get; set; }

		public void Log(string format, object[] args)
		{
			var callback = LogCallback;
			if (callback != null)
				callback(format, args);
		}

		public void ReportPreferences(Dictionary<string, string> preferences)
		{
			var callback = PreferencesChangedCallback;
			if (callback != null)
				callback(preferences);
		}

		public void ReportStorage(Dictionary<string, string> storage)
		{
			var callback = StorageChangedCallback;
			if (callback != null)
				callback(storage);
		}

		/// <summary>
		/// Lives as long as its add-in's AppDomain, however long the add-in stays silent.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
