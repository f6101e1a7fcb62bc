// Stand-in for System.Windows.Controls.AutoCompleteFilterPredicate of the WPF Toolkit (no package of it
// is served): whether an item matches the typed text.
namespace System.Windows.Controls
{
	public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);
}
