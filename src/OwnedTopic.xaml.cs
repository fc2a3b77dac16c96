using System;
using System.Windows;
using System.Windows.Controls;
using WPFTools.Controls;

namespace TriviaRetriever
{
    /// <summary>
    /// Interaction logic for OwnedTopic.xaml
    /// </summary>
    public partial class OwnedTopic : UserControl
    {
        /// <summary>
        ///  the event to bubble to our container, namely TopicSelect popup for now.
        /// </summary>
        public event EventHandler Download;

        /// <summary>
        /// our local onclick, raise upward.
        /// </summary>
        /// <param name="S">object, button.</param>
        /// <param name="E">routedeventargs.</param>
        private void OnDownload ( object S, RoutedEventArgs E ) {
            // The sender is this control so the container can tell which topic asked. Nothing
            // happens when no handler is attached.
            this.Download?.Invoke( this, EventArgs.Empty );
        }

        /// <summary>
        /// Provide access to our tooltip for the button...
        /// </summary>
        public string DownloadToolTip { 
            // Reports an empty string when no tooltip is set, never null.
            get { return this.btnDownload.ToolTip != null ? this.btnDownload.ToolTip.ToString() : String.Empty; } 
            set { this.btnDownload.ToolTip = value; } }

        /// <summary>
        /// Boilerplate initialization, set the click handler.
        /// </summary>
        public OwnedTopic () {
            InitializeComponent();

            this.btnDownload.Click += OnDownload;
            // Loaded can fire each time the control enters the tree. With no DataContext it clears
            // the control's own ToolTip, not the button's.
            this.Loaded += ( object S, RoutedEventArgs E ) => {
                if ( this.DataContext == null ) {
                    this.ToolTip = null;
                }
            };
        }
    }
}
