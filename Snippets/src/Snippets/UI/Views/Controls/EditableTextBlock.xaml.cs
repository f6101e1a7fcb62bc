/*
 * Shows text that can be edited in place once editing is enabled. Text reuses TextBlock's Text
 * property. The edit flag is registered under the name IsEditable, and both the method pair and
 * the IsEditable accessor read and write it. The text box handlers end the edit on Return, on
 * Escape or when focus is lost; Escape first reloads the box from its binding source.
 */
namespace Snippets.UI.Views.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for EditableTextBlock.xaml
	/// </summary>
	public sealed partial class EditableTextBlock
	{
		public EditableTextBlock()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(EditableTextBlock));

		public static readonly DependencyProperty EditEnabledProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(false));

		public static readonly DependencyProperty InEditStateProperty = DependencyProperty.Register(nameof(InEditState), typeof(bool), typeof(EditableTextBlock),
				new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public bool IsEditEnabled()
		{
			return (bool)GetValue(EditEnabledProperty);
		}

		public void SetEditEnabled(bool value)
		{
			SetValue(EditEnabledProperty, value);
		}

		/// <summary>
		/// Accessor under the registered name, so XAML can bind it.
		/// </summary>
		public bool IsEditable
		{
			get => IsEditEnabled();
			set => SetEditEnabled(value);
		}

		public bool InEditState
		{
			// While editing is disabled this reads false even if true is stored, and the setter
			// ignores writes. Turning the flag back on can therefore bring back a stored edit
			// state.
			get => IsEditEnabled() && (bool)GetValue(InEditStateProperty);
			set
			{
				if (IsEditEnabled())
				{
					SetValue(InEditStateProperty, value);
				}
			}
		}

		void TextBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (InEditState)
			{
				var box = (TextBox)sender;
				box.Focus();
				box.SelectAll();
			}
		}
		
		private void EditingTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			if (InEditState)
			{
				InEditState = false;
			}
		}

		private void EditingTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				InEditState = false;
			}
			else if (e.Key == Key.Escape)
			{
				BindingExpression binding = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
				if (binding != null)
				{
					// Copies the source value back into the box, discarding the typed text; with
					// no binding, the typed text stays.
					binding.UpdateTarget();
				}
				InEditState = false;
			}
		}
	}
}
