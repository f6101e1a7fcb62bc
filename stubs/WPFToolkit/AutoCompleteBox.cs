// Stand-in for System.Windows.Controls.AutoCompleteBox of the WPF Toolkit (no package of it is served):
// the members the program uses. A text box ("Text") with a drop-down list ("Selector") of the items
// that match the typed text; Up and Down move the selection while the list is open, Escape closes it.
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
	/// <summary>
	/// Filters ItemsSource into a popup list under a text box on each text change. Unlike the
	/// toolkit, its properties are plain CLR ones, so bindings cannot target them.
	/// </summary>
	public class AutoCompleteBox : Control
	{
		private TextBox _text;
		private Popup _popup;
		private ListBox _selector;
		private bool _isDropDownOpen;
		private object _selectedItem;

		public AutoCompleteBox()
		{
			Template = CreateTemplate();
		}

		public IEnumerable ItemsSource { get; set; }

		/// <summary>
		/// The default here is None, which shows every item; the toolkit defaults to StartsWith.
		/// </summary>
		public AutoCompleteFilterMode FilterMode { get; set; }

		public AutoCompleteFilterPredicate<object> ItemFilter { get; set; }

		/// <summary>
		/// Raised after each change of the text with the items now shown.
		/// </summary>
		public event PopulatedEventHandler Populated;

		public object SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				_selectedItem = value;
				if (_selector != null)
					_selector.SelectedItem = value;
			}
		}

		public bool IsDropDownOpen
		{
			get { return _isDropDownOpen; }
			set
			{
				if (value == _isDropDownOpen)
					return;
				var args = new RoutedPropertyChangingEventArgs<bool>(_isDropDownOpen, value);
				if (value)
					OnDropDownOpening(args);
				else
					OnDropDownClosing(args);
				if (args.Cancel)
					return;
				_isDropDownOpen = value;
				if (_popup != null)
					_popup.IsOpen = value;
			}
		}

		/// <summary>
		/// Empty here, as is OnDropDownClosing, so neither raises an event; the toolkit's versions
		/// raise DropDownOpening and DropDownClosing.
		/// </summary>
		protected virtual void OnDropDownOpening(RoutedPropertyChangingEventArgs<bool> e)
		{
		}

		protected virtual void OnDropDownClosing(RoutedPropertyChangingEventArgs<bool> e)
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (_text != null)
				_text.TextChanged -= OnTextChanged;
			if (_selector != null)
				_selector.SelectionChanged -= OnSelectorSelectionChanged;

			_text = (TextBox) Template.FindName("Text", this);
			_popup = (Popup) Template.FindName("Popup", this);
			_selector = (ListBox) Template.FindName("Selector", this);
			_text.TextChanged += OnTextChanged;
			_selector.SelectionChanged += OnSelectorSelectionChanged;
			_popup.IsOpen = _isDropDownOpen;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!IsDropDownOpen || _selector == null)
				return;

			if (e.Key == Key.Down && _selector.SelectedIndex < _selector.Items.Count - 1)
			{
				_selector.SelectedIndex++;
				e.Handled = true;
			}
			else if (e.Key == Key.Up && _selector.SelectedIndex > 0)
			{
				_selector.SelectedIndex--;
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				IsDropDownOpen = false;
				e.Handled = true;
			}
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			string search = _text.Text;
			var items = (ItemsSource ?? new object[0]).Cast<object>()
				.Where(item => FilterMode != AutoCompleteFilterMode.Custom || ItemFilter == null || ItemFilter(search, item))
				.ToList();
			_selector.ItemsSource = items;

			var handler = Populated;
			if (handler != null)
				handler(this, new PopulatedEventArgs(items));

			IsDropDownOpen = search.Length > 0 && items.Count > 0;
		}

		private void OnSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_selectedItem = _selector.SelectedItem;
		}

		private static ControlTemplate CreateTemplate()
		{
			var root = new FrameworkElementFactory(typeof(Grid));
			var text = new FrameworkElementFactory(typeof(TextBox), "Text");
			var popup = new FrameworkElementFactory(typeof(Popup), "Popup");
			popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
			popup.SetBinding(FrameworkElement.MinWidthProperty, new Binding("ActualWidth") {RelativeSource = RelativeSource.TemplatedParent});
			var selector = new FrameworkElementFactory(typeof(ListBox), "Selector");
			popup.AppendChild(selector);
			root.AppendChild(text);
			root.AppendChild(popup);
			return new ControlTemplate(typeof(AutoCompleteBox)) {VisualTree = root};
		}
	}
}
