/*
 * Drives the snippet edit form. It shows title validation messages in a text block, commits or
 * clears the editor's text on Return and Escape, and passes the copy box's text to the link
 * launcher on click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetDetailsEditView
    {
        public SnippetDetailsEditView()
        {
            InitializeComponent();
        }

        private void TitleTbxValidationError(Object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                // The exception's message is shown unchanged, so the wording comes from whatever
                // rejected the title.
                errorTextBlock.Visibility = Visibility.Visible;
                errorTextBlock.Text = e.Error.Exception.Message;
            }
            else if (e.Action == ValidationErrorEventAction.Removed)
            {
                errorTextBlock.Visibility = Visibility.Collapsed;
                errorTextBlock.Text = String.Empty;
            }
        }

        private void EditorPreviewKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // UpdateSource pushes the text to the bound source right away, whatever update
                // trigger the binding uses.
                BindingExpression bindingExpression = editTextBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                // The event is left unhandled so that Return still reaches later handlers after
                // the commit.
                e.Handled = false;
            }
            else if (e.Key == Key.Escape)
            {
                // The text is cleared, focus moves to the next element in tab order, and the key
                // is consumed.
                editTextBox.Text = null;
                MoveFocus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Does nothing when the focused element is not a UIElement, for example when nothing has
        /// keyboard focus.
        /// </summary>
        private static void MoveFocus()
        {
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
            if (elementWithFocus != null)
                elementWithFocus.MoveFocus(request);
        }

        private void LaunchContentInDefaultEditorClick(Object sender, MouseButtonEventArgs e)
        {
            LinkLauncher.Launch(copyTextBox.Text);
        }
    }
}
