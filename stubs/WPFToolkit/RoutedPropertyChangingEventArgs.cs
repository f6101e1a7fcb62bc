// Stand-in for System.Windows.Controls.RoutedPropertyChangingEventArgs of the WPF Toolkit (no package
// of it is served): a property is about to change; setting Cancel keeps the old value.
namespace System.Windows.Controls
{
	public class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
	{
		public RoutedPropertyChangingEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }

		public T NewValue { get; private set; }

		public bool Cancel { get; set; }
	}
}
