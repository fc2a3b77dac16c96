/*
 * A tray balloon that fades out before closing: the close image asks the parent tray icon to close
 * it, hovering restarts the icon's close timer until closing begins, and the end of the fade-out
 * closes the hosting Popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using WPFTools.TaskbarNotification;

namespace TriviaRetriever.Popups
{
	/// <summary>
	/// Interaction logic for LoggedOut.xaml
	/// </summary>
	public partial class LoggedOut : UserControl
	{
		private bool isClosing;
		public LoggedOut()
		{
			this.InitializeComponent();

			TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);
		}

		private void OnBalloonClosing(object sender, RoutedEventArgs e)
		{
			// Marking the event handled stops the icon from closing the popup at once;
			// OnFadeOutCompleted closes it later.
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


		private void OnFadeOutCompleted(object sender, EventArgs e)
		{
            ((Popup)this.Parent).IsOpen = false;
		}
	}
}
