/*
 * A WPF control whose only logic is a Size dependency property, a double that bindings and styles
 * can set.
 */
namespace Snippets.UI.Views.Controls
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for DistributorIconView.xaml
	/// </summary>
	public sealed partial class DistributorIconView
	{
		public DistributorIconView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Default of 32.0 applies until a local, styled or bound value replaces it.
		/// </summary>
		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(double), typeof(DistributorIconView),
				new PropertyMetadata(32.0));

		public double Size
		{
			get => (double)GetValue(SizeProperty);
			set => SetValue(SizeProperty, value);
		}
	}
}
