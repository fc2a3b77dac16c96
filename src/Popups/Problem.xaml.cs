using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace TriviaRetriever.Popups
{
    /// <summary>
    /// Interaction logic for Problem.xaml
    /// </summary>
    public partial class Problem : UserControl
    {
        /// <summary>
        /// Balloon reporting a problem, with a button that opens the app's folder in Explorer.
        /// </summary>
        public Problem()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);

            btnOMGPANIC.Click += (S, E) =>
            {
                // Personal is the user's Documents folder, so this opens e.g.
                // C:\Users\<user>\Documents\Trivia Retriever.
                Process.Start("explorer", System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Trivia Retriever"
                    ));
            };
        }

        private bool isClosing;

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
            // After closing starts, hovering must not restart the timer, or the fade-out would be
            // delayed.
            if (isClosing) return;
            //the tray icon assigned this attached property to simplify access
            WPFTools.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }


        /// <summary>
        /// Needs the parent to be a Popup. Otherwise the cast yields null and the assignment
        /// throws.
        /// </summary>
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }
    }
}
