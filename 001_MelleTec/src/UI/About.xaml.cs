using System.Windows;

namespace MelleTec.UI
{
    /// <summary>
    /// The program's name and release; the close button is the window's cancel button.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
