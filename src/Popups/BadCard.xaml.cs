using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TriviaRetriever.Entries;

namespace TriviaRetriever.Popups
{
    public partial class BadCard : UserControl
    {
        /// <summary>
        /// Balloon for a declined card. Its only control is the close image.
        /// </summary>
        public BadCard()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private bool isClosing;

        /// <summary>
        /// Holds the balloon open until the FadeOut storyboard, started by BalloonClosing,
        /// completes.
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
            // Once closing, hovering stops resetting the timer so the fade-out is not held off.
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }

        /// <summary>
        /// The parent must be a Popup. Otherwise this throws on null.
        /// </summary>
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }
    }
}
