/*
 * Code-behind for a labels editor that exposes its label source, remove command and read-only flag
 * as bindable dependency properties. New labels are typed into a text box found in the ItemsHost
 * template. A label is added through the main window view model's AddLabelCommand, but only if the
 * command can execute, either when Return is pressed or when the text box loses focus. Escape
 * cancels: it sets a flag and moves focus away, and the resulting LostFocus sees the flag, skips
 * the add and resets it.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Snippets.UI.ViewModels;

namespace Snippets.UI.Views.Controls
{
    public sealed partial class LabelsBox
    {
        public static readonly DependencyProperty LabelsSourceProperty
            = DependencyProperty.Register("LabelsSource", typeof(IEnumerable), typeof(LabelsBox), new PropertyMetadata(null));

        public static readonly DependencyProperty RemoveLinkToLabelCommandProperty
            = DependencyProperty.Register("RemoveLinkToLabelCommand", typeof(ICommand), typeof(LabelsBox), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty
            = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(LabelsBox), new PropertyMetadata(false));

        /// <summary>
        /// Set by Escape and consumed by the next LostFocus. This is what lets Escape leave the box
        /// without adding the typed text.
        /// </summary>
        bool _escapePressed;

        public LabelsBox()
        {
            InitializeComponent();
            _escapePressed = false;
        }

        public IEnumerable LabelsSource
        {
            get { return (IEnumerable)GetValue(LabelsSourceProperty); }
            set { SetValue(LabelsSourceProperty, value); }
        }

        public ICommand RemoveLinkToLabelCommand
        {
            get { return (ICommand)GetValue(RemoveLinkToLabelCommandProperty); }
            set { SetValue(RemoveLinkToLabelCommandProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        MainWindowViewModel ViewModel()
        {
            return ServiceLocator.CurrentApp().GetMainViewModel();
        }

        void TextBox_LostFocus(object source, RoutedEventArgs eventArgs)
        {
            if (!_escapePressed)
            {
                var newLabel = GetTextBox().Text;
                if (ViewModel().AddLabelCommand.CanExecute(newLabel))
                    ViewModel().AddLabelCommand.Execute(newLabel);
            }
            else
                _escapePressed = false;
        }

        void TextBox_KeyDown(object source, KeyEventArgs eventArgs)
        {
            if (eventArgs.Key == Key.Escape)
            {
                _escapePressed = true;
                MoveFocusToNext();
                eventArgs.Handled = true;
            }
            else if (eventArgs.Key == Key.Return)
            {
                var newLabel = GetTextBox().Text;
                if (ViewModel().AddLabelCommand.CanExecute(newLabel))
                    ViewModel().AddLabelCommand.Execute(newLabel);

                // Cleared after Return whether or not the label was added, ready for the next
                // entry.
                GetTextBox().Clear();

                eventArgs.Handled = true;
            }
        }

        TextBox GetTextBox()
        {
            return (TextBox)ItemsHost.Template.FindName("AddLabelTextBox", ItemsHost);
        }

        /// <summary>
        /// Moves focus to the next element in tab order from whatever has keyboard focus. Nothing
        /// happens if the focused element is not a UIElement.
        /// </summary>
        static void MoveFocusToNext()
        {
            var request = new TraversalRequest(FocusNavigationDirection.Next);
            var focused = Keyboard.FocusedElement as UIElement;
            if (focused != null)
                focused.MoveFocus(request);
        }
    }
}
