using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Snippets.Distributing
{
	/// <summary>
	/// Created inside an add-in's own AppDomain; loads the add-in assembly there and passes the program's
	/// calls on to its <see cref="Distributor"/>. An unexpected failure of the add-in is logged through the
	/// callbacks and passed on as a plain exception: the add-in's own types do not leave its AppDomain.
	/// </summary>
	public sealed class Host : MarshalByRefObject
	{
		private readonly string _assemblyPath;
		private readonly CallbacksRouter _callbacks;
		private Distributor _distributor;
		private Version _version;

		public Host(string assemblyPath, CallbacksRouter callbacks)
		{
			_assemblyPath = assemblyPath;
			_callbacks = callbacks;
		}

		/// <summary>
		/// Loads the assembly and creates its distributor.
		/// </summary>
		/// <exception cref="BadDistributorFileException">The file is no assembly or holds no distributor.</exception>
		public void LoadDistributor()
		{
			Assembly assembly;
			Type type;
			try
			{
				assembly = Assembly.LoadFrom(_assemblyPath);
				type = assembly.GetExportedTypes().FirstOrDefault(IsDistributorClass);
			}
			catch (Exception e)
			{
				throw new BadDistributorFileException(string.Format("\"{0}\" could not be loaded.", _assemblyPath), e);
			}

			if (type == null)
				throw new BadDistributorFileException(string.Format("\"{0}\" holds no distributor.", _assemblyPath));

			try
			{
				_distributor = (Distributor) Activator.CreateInstance(type);
			}
			catch (Exception e)
			{
				throw new BadDistributorFileException(string.Format("Distributor \"{0}\" could not be created: {1}", type.Name, (e.InnerException ?? e).Message));
			}

			_distributor.Callbacks = _callbacks;
			_version = assembly.GetName().Version;
		}

		private static bool IsDistributorClass(Type type)
		{
			return typeof(Distributor).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>
		/// The distributor's class name.
		/// </summary>
		public string DistributorId
		{
			get { return _distributor.GetType().Name; }
		}

		/// <summary>
		/// The add-in assembly's version.
		/// </summary>
		public Version Version
		{
			get { return _version; }
		}

		public string DisplayName
		{
			get { return _distributor.DisplayName; }
		}

		public byte[] Icon
		{
			get { return _distributor.Icon; }
		}

		public bool IsStaticApp
		{
			get { return _distributor.IsStaticApp; }
		}

		/// <summary>
		/// The add-in's preferences control as a contract that crosses AppDomains (an INativeHandleContract),
		/// or null. Must be called on the UI thread.
		/// </summary>
		public object CreatePreferencesControl()
		{
			var control = _distributor.CreatePreferencesControl() as FrameworkElement;
			return control == null ? null : FrameworkElementAdapters.ViewToContractAdapter(control);
		}

		public void Load(Dictionary<string, string> storage)
		{
			Invoke(() => _distributor.Load(storage));
		}

		public void Unload()
		{
			Invoke(() => _distributor.Unload());
		}

		public void Install()
		{
			Invoke(() => _distributor.Install());
		}

		public void Uninstall()
		{
			Invoke(() => _distributor.Uninstall());
		}

		public void ApplyPreferences(Dictionary<string, string> preferences)
		{
			Invoke(() => _distributor.ApplyPreferences(preferences));
		}

		public void Sync(DistributedSnippet[] snippets)
		{
			Invoke(() => _distributor.Sync(snippets));
		}

		public void SnippetUpdated(DistributedSnippet snippet)
		{
			Invoke(() => _distributor.SnippetUpdated(snippet));
		}

		public void SnippetTrashed(DistributedSnippet snippet)
		{
			Invoke(() => _distributor.SnippetTrashed(snippet));
		}

		private void Invoke(Action call)
		{
			try
			{
				call();
			}
			catch (DistributorInvocationException)
			{
				throw;
			}
			catch (Exception e)
			{
				_callbacks.Log("Distributor \"{0}\" failed: {1}", new object[] {DistributorId, e.ToString()});
				throw new InvalidOperationException(e.Message);
			}
		}

		/// <summary>
		/// Lives as long as its AppDomain.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
