/*
 * Declares the bindable settings of a control with three buttons. Each button gets an icon, a
 * checked flag, a command and a tooltip, making twelve dependency properties in all. The code only
 * registers them and wraps each one in a typed property; the markup is what puts them to use.
 * Consumers set or bind these properties to configure each button.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Snippets.UI.Views.Controls
{
    public sealed partial class ThreeButtonSelector
    {
        public ThreeButtonSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each name passed to Register must match its wrapper property's name, or XAML and
        /// bindings that use that name will not find it. Icons default to null.
        /// </summary>
        public static readonly DependencyProperty Button1IconProperty = DependencyProperty.Register("Button1Icon", typeof(ImageSource), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button2IconProperty = DependencyProperty.Register("Button2Icon", typeof(ImageSource), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button3IconProperty = DependencyProperty.Register("Button3Icon", typeof(ImageSource), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        /// <summary>
        /// Checked flags default to false. Because the metadata is plain PropertyMetadata, bindings
        /// to these flags are one-way by default, so a binding must request TwoWay for a change
        /// made inside the control to reach its source.
        /// </summary>
        public static readonly DependencyProperty Button1CheckedProperty = DependencyProperty.Register("Button1Checked", typeof(Boolean), typeof(ThreeButtonSelector), new PropertyMetadata(false));
        public static readonly DependencyProperty Button2CheckedProperty = DependencyProperty.Register("Button2Checked", typeof(Boolean), typeof(ThreeButtonSelector), new PropertyMetadata(false));
        public static readonly DependencyProperty Button3CheckedProperty = DependencyProperty.Register("Button3Checked", typeof(Boolean), typeof(ThreeButtonSelector), new PropertyMetadata(false));
        /// <summary>
        /// Commands default to null; the control only stores whatever command its user supplies.
        /// </summary>
        public static readonly DependencyProperty Button1CommandProperty = DependencyProperty.Register("Button1Command", typeof(ICommand), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button2CommandProperty = DependencyProperty.Register("Button2Command", typeof(ICommand), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button3CommandProperty = DependencyProperty.Register("Button3Command", typeof(ICommand), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        /// <summary>
        /// Tooltip texts default to null and are stored exactly as given.
        /// </summary>
        public static readonly DependencyProperty Button1TooltipProperty = DependencyProperty.Register("Button1Tooltip", typeof(String), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button2TooltipProperty = DependencyProperty.Register("Button2Tooltip", typeof(String), typeof(ThreeButtonSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty Button3TooltipProperty = DependencyProperty.Register("Button3Tooltip", typeof(String), typeof(ThreeButtonSelector), new PropertyMetadata(null));

        /// <summary>
        /// WPF applies bindings, styles and XAML attributes through SetValue directly, so logic
        /// added to these setters would be skipped. To react to changes, use a property-changed
        /// callback in the registration metadata instead.
        /// </summary>
        public ImageSource Button1Icon
        {
            get { return (ImageSource)GetValue(Button1IconProperty); }
            set { SetValue(Button1IconProperty, value); }
        }

        public ImageSource Button2Icon
        {
            get { return (ImageSource)GetValue(Button2IconProperty); }
            set { SetValue(Button2IconProperty, value); }
        }

        public ImageSource Button3Icon
        {
            get { return (ImageSource)GetValue(Button3IconProperty); }
            set { SetValue(Button3IconProperty, value); }
        }

        /// <summary>
        /// The getter unboxes the stored object; the false default and the Boolean registration
        /// keep null out, so the cast cannot fail on an unset flag.
        /// </summary>
        public Boolean Button1Checked
        {
            get { return (Boolean)GetValue(Button1CheckedProperty); }
            set { SetValue(Button1CheckedProperty, value); }
        }

        public Boolean Button2Checked
        {
            get { return (Boolean)GetValue(Button2CheckedProperty); }
            set { SetValue(Button2CheckedProperty, value); }
        }

        public Boolean Button3Checked
        {
            get { return (Boolean)GetValue(Button3CheckedProperty); }
            set { SetValue(Button3CheckedProperty, value); }
        }

        /// <summary>
        /// These getters return null until a command has been set or bound.
        /// </summary>
        public ICommand Button1Command
        {
            get { return (ICommand)GetValue(Button1CommandProperty); }
            set { SetValue(Button1CommandProperty, value); }
        }

        public ICommand Button2Command
        {
            get { return (ICommand)GetValue(Button2CommandProperty); }
            set { SetValue(Button2CommandProperty, value); }
        }

        public ICommand Button3Command
        {
            get { return (ICommand)GetValue(Button3CommandProperty); }
            set { SetValue(Button3CommandProperty, value); }
        }

        /// <summary>
        /// Tooltip getters return null when nothing has been set.
        /// </summary>
        public String Button1Tooltip
        {
            get { return (String)GetValue(Button1TooltipProperty); }
            set { SetValue(Button1TooltipProperty, value); }
        }

        public String Button2Tooltip
        {
            get { return (String)GetValue(Button2TooltipProperty); }
            set { SetValue(Button2TooltipProperty, value); }
        }

        public String Button3Tooltip
        {
            get { return (String)GetValue(Button3TooltipProperty); }
            set { SetValue(Button3TooltipProperty, value); }
        }
    }
}
