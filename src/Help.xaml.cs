using System.Windows;
using System.Windows.Controls;
using WPFTools.Controls;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : Window
    {
        /// <summary>
        /// Boilerplate constructor.  Connect the OK button to the return of true.
        /// </summary>
        public Help () {
            InitializeComponent();
            // Setting DialogResult closes the window and makes ShowDialog return true. It throws
            // if the window was opened with Show.
            this.btnOK.Click += ( S, E ) => { this.DialogResult = true; };
        }
    }
}
