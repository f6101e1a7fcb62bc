using System;
using System.Collections.Generic;
using System.Linq;

namespace Snippets.Distributing
{
	/// <summary>
	/// The contract an add-in implements: one public, non-abstract class deriving from this, with a public
	/// parameterless constructor, in the add-in's assembly. Its class name is the add-in's id. Every call
	/// runs in the add-in's own AppDomain, one at a time. A call that must tell the user something throws
	/// <see cref="DistributorInvocationException"/>; a critical one switches the add-in off.
	/// </summary>
	public abstract class Distributor
	{
		internal CallbacksRouter Callbacks { get; set; }

		public abstract string DisplayName { get; }

		/// <summary>
		/// Image file bytes, or null for no icon.
		/// </summary>
		public virtual byte[] Icon
		{
			get { return null; }
		}

		public virtual bool IsStaticApp
		{
			get { return false; }
		}

		/// <summary>
		/// A WPF FrameworkElement with the add-in's own preferences, or null when it has none.
		/// </summary>
		public virtual object CreatePreferencesControl()
		{
			return null;
		}

		/// <summary>
		/// First call after mounting an enabled add-in; gets what the add-in saved with <see cref="SaveStorage"/>.
		/// </summary>
		public virtual void Load(Dictionary<string, string> storage)
		{
		}

		public virtual void Unload()
		{
		}

		/// <summary>
		/// Sets the add-in up in its target when the user switches it on.
		/// </summary>
		public virtual void Install()
		{
		}

		/// <summary>
		/// Removes the add-in from its target when the user switches it off.
		/// </summary>
		public virtual void Uninstall()
		{
		}

		public virtual void ApplyPreferences(Dictionary<string, string> preferences)
		{
		}

		/// <summary>
		/// The whole set of snippets the add-in's filter lets through.
		/// </summary>
		public abstract void Sync(DistributedSnippet[] snippets);

		public abstract void SnippetUpdated(DistributedSnippet snippet);

		public abstract void SnippetTrashed(DistributedSnippet snippet);

		/// <summary>
		/// Writes to the program's log; the arguments are passed on as text.
		/// </summary>
		protected void Log(string format, params object[] args)
		{
			Callbacks.Log(format, (args ?? new object[0]).Select(a => a == null ? null : (object)a.ToString()).ToArray());
		}

		/// <summary>
		/// Replaces the add-in's saved preferences as a whole.
		/// </summary>
		protected void SavePreferences(Dictionary<string, string> preferences)
		{
			Callbacks.ReportPreferences(preferences);
		}

		/// <summary>
		/// Replaces the add-in's saved storage as a whole; it comes back with the next <see cref="Load"/>.
		/// </summary>
		protected void SaveStorage(Dictionary<string, string> storage)
		{
			Callbacks.ReportStorage(storage);
		}
	}
}
