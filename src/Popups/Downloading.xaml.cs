using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TriviaRetriever.Popups
{
    /// <summary>
    /// Interaction logic for Downloading.xaml
    /// </summary>
    public partial class Downloading : UserControl
    {
        /// <summary>
        /// Balloon shown while new content downloads. It has only the close image.
        /// </summary>
        public Downloading()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private bool isClosing;

        /// <summary>
        /// Keeps the balloon open so the XAML FadeOut storyboard can finish before the Popup
        /// closes.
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
            // No timer reset after closing begins, so the fade-out keeps its pace.
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }


        /// <summary>
        /// Assumes a Popup parent. A null cast result throws here.
        /// </summary>
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }
    }
}
