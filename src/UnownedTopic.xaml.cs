using System.Windows;
using System.Windows.Controls;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for UnownedTopic.xaml
    /// </summary>
    public partial class UnownedTopic : UserControl
    {
        /// <summary>
        /// Raised with the Select All CheckBox as sender when it is clicked, namely for TopicCatalog.
        /// </summary>
        public event RoutedEventHandler SelectAll;

        /// <summary>
        /// Boilerplate initialization, hand the CheckBox's clicks upward.
        /// </summary>
        public UnownedTopic () {
            InitializeComponent();

            this.chkSelectAll.Click += ( S, E ) => this.SelectAll?.Invoke( S, E );
        }
    }
}
