using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TriviaRetriever.Popups
{
    /// <summary>
    /// Interaction logic for PurchaseDownloading.xaml
    /// </summary>
    public partial class PurchaseDownloading : UserControl
    {
        /// <summary>
        /// Balloon shown while a purchase downloads. Its only control is the close image.
        /// </summary>
        public PurchaseDownloading()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private bool isClosing;

        /// <summary>
        /// This keeps the balloon up so the FadeOut storyboard, which the BalloonClosing trigger in
        /// the XAML starts, can play to the end.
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
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }


        /// <summary>
        /// Closes the hosting Popup once the fade-out is done. The parent must be a Popup, or the
        /// cast gives null and this line throws.
        /// </summary>
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }
    }
}
