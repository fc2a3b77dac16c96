using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TriviaRetriever.Entries;

namespace TriviaRetriever.Popups
{
    /// <summary>
    /// Interaction logic for NewContent.xaml
    /// </summary>
    public partial class NewContent : UserControl
    {
        public NewContent()
        {
            InitializeComponent();
            // This is read once here, so the balloon keeps whatever topic was latest when it was
            // built.
            this.DataContext = TriviaTopic.Latest;
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private bool isClosing;

        /// <summary>
        /// The balloon stays open while the XAML fade-out runs. OnFadeOutCompleted does the actual
        /// close.
        /// </summary>
        void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            //per the documentation, e.Handled is how you indicate
            //whether you want to keep the balloon open or not.
            e.Handled = true;

            //In this sample, the balloon is always closed
            isClosing = true;
        }

        void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }
        private void grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Once closing has begun, hovering no longer restarts the close timer, so the fade-out
            // is not held off.
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }


        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }

        /// <summary>
        /// Wired to the Buy button in the XAML. The balloon is left open while the catalog shows.
        /// </summary>
        private void BuyContent(object sender, RoutedEventArgs e)
        {

            TopicCatalog.Instance.Show();
        }
    }
}
