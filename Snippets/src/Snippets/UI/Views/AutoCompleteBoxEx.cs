/*
 * Extends AutoCompleteBox with an enter callback that subscribers register. It fires both when
 * Return is pressed and when a mouse button is released over the drop-down list. It reaches into
 * the control template for the list box named "Selector" and the text box named "Text", so those
 * template parts must exist. The list-box mouse handler is subscribed when the drop-down opens and
 * removed when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Snippets.UI.Views
{
    sealed class AutoCompleteBoxEx : AutoCompleteBox
    {
        /// <summary>
        /// Multicast delegate, null while no handler is registered.
        /// </summary>
        private Action _enterAction;
        private bool _attached;

        public ListBox FindListBox()
        {
            return Template.FindName("Selector", this) as ListBox;
        }

        TextBox GetTextBox()
        {
            return Template.FindName("Text", this) as TextBox;
        }

        public void AddEnterHandler(Action action)
        {
            _enterAction += action;
        }

        public void RemoveEnterHandler(Action action)
        {
            _enterAction -= action;
        }

        void InvokeEnterAction()
        {
            if (_enterAction != null)
                _enterAction();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (IsEnabled)
            {
                if (IsDropDownOpen)
                {
                    // Runs after base handling has moved the selection, so the newly selected item
                    // is scrolled into view in the drop-down.
                    if (e.Key == Key.Down || e.Key == Key.Up)
                    {
                        var listBox = FindListBox();
                        if (listBox.SelectedItem != null)
                            listBox.ScrollIntoView(listBox.SelectedItem);
                    }
                }

                if (e.Key == Key.Return)
                    InvokeEnterAction();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Forwards focus to the inner text box so typing goes straight into it.
            GetTextBox().Focus();
        }

        protected override void OnDropDownOpening(RoutedPropertyChangingEventArgs<bool> e)
        {
            // The flag keeps the same handler from being subscribed twice if opening is raised
            // again before a close.
            if (!_attached)
            {
                FindListBox().PreviewMouseUp += OnPreviewMouseUp;
                _attached = true;
            }
        }

        protected override void OnDropDownClosing(RoutedPropertyChangingEventArgs<bool> e)
        {
            if (_attached)
            {
                FindListBox().PreviewMouseUp -= OnPreviewMouseUp;
                _attached = false;
            }
        }

        void OnPreviewMouseUp(object s, MouseButtonEventArgs e)
        {
            InvokeEnterAction();
        }
    }
}
