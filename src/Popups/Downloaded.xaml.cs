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
    /// Interaction logic for Downloaded.xaml
    /// </summary>
    public partial class Downloaded : UserControl
    {
        /// <summary>
        /// Balloon for a finished download. Open Folder shows the app's folder under Documents.
        /// </summary>
        public Downloaded()
        {
            InitializeComponent();
            WPFTools.TaskbarNotification.TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);

            btnOpenFolder.Click += (S, E) =>
            {
                // Personal maps to Documents, giving e.g. C:\Users\<user>\Documents\Trivia
                // Retriever.
                Process.Start("explorer", System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Trivia Retriever"
                        ));
            };
        }

        private bool isClosing;

        /// <summary>
        /// Marking the event handled leaves the balloon up for the fade-out. The Popup is closed in
        /// OnFadeOutCompleted.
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
        /// The parent must be a Popup, or this throws on the null cast result.
        /// </summary>
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            (this.Parent as Popup).IsOpen = false;
        }

    }
}
