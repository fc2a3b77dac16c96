using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TriviaRetriever.Entries;

namespace TriviaRetriever.Popups
{
    public partial class BadPassword : UserControl
    {
        /// <summary>
        /// Balloon for a rejected user name or password. Help opens the lost-password page.
        /// </summary>
        public BadPassword()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
            btnHelp.Click += (S, E) =>
            {
                // On .NET Framework, Process.Start goes through the shell by default, so a URL
                // opens in the default browser.
                Process.Start("https://www.vendor.example/weekly_subscriptions/lost_password.php");
            };
        }

        private bool isClosing;

        /// <summary>
        /// Handled keeps the balloon open until the FadeOut storyboard completes and closes the
        /// Popup.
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
            // Skipped once closing, so the pending fade-out is not pushed back.
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }

        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }
    }
}
