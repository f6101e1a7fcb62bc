using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

/// <summary>
/// Base for all UI ViewModels
/// </summary>
public class ViewModelBase : INotifyPropertyChanged
{
    /// <summary>
    /// Notify the UI that a property changed
    /// </summary>
    /// <param name="propertyName">Property of interest</param>
    protected internal void RaisePropertyChanged(string propertyName)
    {
        // The local copy keeps an unsubscribe on another thread between the check and the call
        // from causing a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Property change event
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
}
