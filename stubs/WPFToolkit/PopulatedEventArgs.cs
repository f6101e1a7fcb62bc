// Stand-in for System.Windows.Controls.PopulatedEventArgs of the WPF Toolkit (no package of it is
// served): the items AutoCompleteBox shows after a change of its text.
using System.Collections;

namespace System.Windows.Controls
{
	public class PopulatedEventArgs : EventArgs
	{
		public PopulatedEventArgs(IEnumerable data)
		{
			Data = data;
		}

		public IEnumerable Data { get; private set; }
	}
}
