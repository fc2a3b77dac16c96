/*
 * Balloon content for a taskbar icon that closes from its close image, restarts the icon's close
 * timer when the pointer enters until closing has begun, and closes its hosting Popup in
 * OnFadeOutCompleted. Its extra button hands a store subscription web address to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using WPFTools.TaskbarNotification;

namespace TriviaRetriever.Popups
{
	/// <summary>
	/// Interaction logic for AlreadyDownloaded.xaml
	/// </summary>
	public partial class AlreadyDownloaded : UserControl
	{
		private bool isClosing;
		public AlreadyDownloaded()
		{
			this.InitializeComponent();

			TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);

			this.btnImpulseBuy.Click += (S, E) => Process.Start("https://www.store.example/weekly_subscriptions/login.php");
		}

		private void OnBalloonClosing(object sender, RoutedEventArgs e)
		{
			// Marking the event handled and setting isClosing stops later mouse-enter events from
			// restarting the close timer.
			e.Handled = true;
			this.isClosing = true;
		}

		private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
		{
			TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
		}


		private void grid_MouseEnter(object sender, MouseEventArgs e)
		{
			if (this.isClosing)
				return;

			TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
		}


		/// <summary>
		/// Casts Parent to Popup, so the control must sit directly inside one or this throws.
		/// </summary>
		private void OnFadeOutCompleted(object sender, EventArgs e)
		{
            ((Popup)this.Parent).IsOpen = false;
		}
	}
}
