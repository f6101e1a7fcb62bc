/*
 * Opens the distributors window, or reuses one that is already open. If the command parameter is a
 * DistributorModel, that distributor is selected. When the distributing feature is disabled, the
 * command only shows an alert.
 */
using System.Windows;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Distributing;
using Snippets.UI.Views;

internal sealed class DistributorsCommand : MainWindowCommandBase
{
	public DistributorsCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	public override void Execute( object parameter )
	{
		if ( !ServiceLocator.Resolve< DistributingFeature >().Enabled )
		{
			DialogService.GetInstance().ShowTextAlert( StringTable.Get( -644033684 ) );
			return;
		}

		// An open window is reused: it is brought forward and given the selection, with no refresh
		// and no new view model.
		foreach ( Window w in ServiceLocator.CurrentApp().Windows )
		{
			if ( w is DistributorsWindow )
			{
				WindowActivator.ShowMainWindow();
				w.Activate();
				SelectDistributorFromItemIfNecessary( (DistributorsWindowViewModel)w.DataContext, parameter );
				return;
			}
		}

		// Distributors are refreshed only before a new window is built.
		ServiceLocator.Resolve< DistributingFeature >().RefreshDistributors();

		var dw = new DistributorsWindow();
		var viewModel = new DistributorsWindowViewModel( dw.DistributorPanel, AppShell.ViewModelsContainer );
		SelectDistributorFromItemIfNecessary( viewModel, parameter );

		dw.Owner = ServiceLocator.CurrentApp().MainWindow;
		dw.DataContext = viewModel;
		dw.ShowDialog();

		// ShowDialog blocks until the window closes, and only then is the view model disposed;
		// this happens only on this path.
		viewModel.Dispose();
	}

	private static void SelectDistributorFromItemIfNecessary( DistributorsWindowViewModel viewModel, object parameter )
	{
		var distributor = parameter as DistributorModel;
		if ( distributor != null )
			viewModel.SelectDistributorByModel( distributor );
	}
}
