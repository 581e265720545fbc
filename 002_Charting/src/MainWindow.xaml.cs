using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Pelvira.Charting;

namespace Pelvira.Charting
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			// Loads the XAML-defined content; named elements are null before this call.
			this.InitializeComponent();
		}
	}
}
