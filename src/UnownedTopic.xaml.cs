using System.Windows.Controls;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for UnownedTopic.xaml
    /// </summary>
    public partial class UnownedTopic : UserControl
    {
        /// <summary>
        /// Boilerplate initialization.
        /// </summary>
        public UnownedTopic () {
            InitializeComponent();
        }
    }
}
