using System.Collections.Generic;

namespace Snippets.Core
{
	/// <summary>
	/// Passes storage field edits on to the bindings of a view model.
	/// </summary>
	internal static class BindingExtensions
	{
		/// <summary>
		/// Raises PropertyChanged for the property each update names (the property name is the
		/// update's value).
		/// </summary>
		public static void UpdateBindings(this ViewModelBase viewModel, IEnumerable<NameValuePair> updates)
		{
			foreach (var update in updates)
				viewModel.RaisePropertyChanged(update.GetValue());
		}
	}
}
