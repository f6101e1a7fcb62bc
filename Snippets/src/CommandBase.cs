using System;
using System.Windows.Input;

/// <summary>
/// Base of the program's commands. CanExecuteChanged is WPF's RequerySuggested, so bound controls
/// query CanExecute again whenever the input state changes (for example after a selection change).
/// </summary>
internal abstract class CommandBase : ICommand
{
	public abstract bool CanExecute(object parameter);

	public abstract void Execute(object parameter);

	public event EventHandler CanExecuteChanged
	{
		add { CommandManager.RequerySuggested += value; }
		remove { CommandManager.RequerySuggested -= value; }
	}
}
