using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Distributing;
using Snippets.UI.Views;

/// <summary>
/// Installs add-in package files (named on the command line or dropped on the main window): one
/// installation per file, their progress in a window that closes when they have ended, then the
/// Distributors window on the installed add-in.
/// </summary>
internal sealed class DistributorInstallationsCommand : MainWindowCommandBase
{
	public DistributorInstallationsCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	/// <param name="parameter">The package files (string[]).</param>
	public override void Execute( object parameter )
	{
		var files = parameter as string[];
		var feature = ServiceLocator.Resolve< DistributingFeature >();
		if ( files == null || files.Length == 0 )
			return;
		if ( !feature.Enabled )
		{
			Logger.Log( "Distributing is off; not installing {0}.", string.Join( ", ", files ) );
			return;
		}

		var window = new DistributorLocalInstallationsWindow
		{
			Owner = ServiceLocator.CurrentApp().MainWindow,
			DataContext = new DistributorLocalInstallationViewModel()
		};
		// The last installation may end on its own thread or before the loop below is done, so the
		// window is closed by whichever sees none left first.
		int closed = 0;
		NotifyCollectionChangedEventHandler closeWhenDone = null;
		closeWhenDone = ( sender, e ) =>
		{
			if ( feature.Operations.OfType< LocalInstallation >().Any() || Interlocked.Exchange( ref closed, 1 ) != 0 )
				return;
			( (INotifyCollectionChanged)feature.Operations ).CollectionChanged -= closeWhenDone;
			ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke( new Action( window.Close ) );
		};
		( (INotifyCollectionChanged)feature.Operations ).CollectionChanged += closeWhenDone;
		window.Show();

		foreach ( var file in files )
		{
			var installation = feature.CreateSnippetOperation( file );
			new DistributorWatchCommand( installation.Name ).Execute( null );
		}

		closeWhenDone( null, null );
	}
}
