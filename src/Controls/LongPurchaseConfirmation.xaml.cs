/*
 * Shows a modal window that takes a card number, expiry month and year and a security code, checks
 * them when Buy is clicked, and returns them through GetPurchaseInfo. One local handler serves
 * both buttons, and setting DialogResult closes the window and ends ShowDialog. Instance reuses a
 * window that is still alive or builds a new one.
 */
using System;

using System.Windows;

using Tools;
using WPFTools;
using WPFTools.Classes;
using static TriviaRetriever.Properties.Settings;

namespace TriviaRetriever.Controls
{
	/// <summary>
	/// Interaction logic for LongPurchaseConfirmation.xaml
	/// </summary>
	public partial class LongPurchaseConfirmation : Window
	{
		/// <summary>
		/// Lazy loader for instance variables
		/// </summary>
		public static LongPurchaseConfirmation Instance => _Instance.TryGetTarget( out var i ) ? i : new LongPurchaseConfirmation();
		/// <summary>
		/// Held weakly so a closed window can be collected; the constructor sets the target and
		/// OnClosed clears it.
		/// </summary>
		private static WeakReference<LongPurchaseConfirmation> _Instance = new WeakReference<LongPurchaseConfirmation>( null );

		public LongPurchaseConfirmation()
		{
			this.InitializeComponent();

			_Instance.SetTarget( this );

			this.tbxCCNum.PreviewTextInput += TextBoxFilterEvents.ForbidNonNumericInput;
			this.tbxCCVNum.PreviewTextInput += TextBoxFilterEvents.ForbidNonNumericInput;

			// Only the number is restored; the saved expiry and security code are not filled in.
			if(Default.RememberCC)
			{
				this.chkRemember.IsChecked = true;

				this.tbxCCNum.Text = Default.CCNum;
			}

			void ConfirmPurchase( object sender, RoutedEventArgs e )
			{
				if(sender == this.btnCancel)
				{
					this.DialogResult = false;
					return;
				}

				// Every check runs even after one fails, so each error gets its own dialog before
				// the summary.
				bool valid = true;

				if(!this.tbxCCNum.Text.IsValidCC())
				{
					Dialogues.CallDialog( "The credit card number you have provided appears to be invalid.\nPlease check the number on your card and try again.", "Invalid Credit Card Number", DialogType.Error, null, null, this );

					valid = false;
				}

				// An empty year compares as false here and falls to the else branch, where the
				// fallback 1900 makes the card count as expired.
				if(this.nudExpYear.Value < DateTime.Now.Year)
				{
					Dialogues.CallDialog( "The year you providedh as passed.", "Invalid Year!", DialogType.Error, null, null, this );

					valid = false;
				}
				else
				{
					int expYear = this.nudExpYear.Value ?? 1900;
					int expMonth = this.nudExpMonth.Value ?? 1;
					// The day is today's, clamped to the expiry month's length, so only a past
					// month fails: on the 31st a February expiry becomes the 28th or 29th, and a
					// card expiring this month yields today and passes.
					if(new DateTime( expYear, expMonth, Math.Min( DateTime.Now.Day, DateTime.DaysInMonth( expYear, expMonth ) ) ) < DateTime.Today)
					{
						Dialogues.CallDialog( "The card information you have provided suggests this card has expired. Please check the date and try again.", "Expired Card!", DialogType.Error, null, null, this );

						valid = false;
					}
				}

				if(!valid)
				{
					Dialogues.CallDialog( "One or more errors were detected. Please correct these errors and try again.", "Errors Detected!", DialogType.Error, null, null, this );
					return;
				}

				// Only the number and the first day of the expiry month are saved; the security
				// code is not, and an unchecked box leaves earlier saved values in place.
				if(this.chkRemember.IsChecked ?? false)
				{
					Default.RememberCC = true;

					Default.CCNum = this.tbxCCNum.Text;
					Default.CCExp = new DateTime( this.nudExpYear.Value ?? 1900, this.nudExpMonth.Value ?? 1, 1 );

					Default.Save();
				}

				this.DialogResult = true;
			}

			this.btnBuy.Click += ConfirmPurchase;
			this.btnCancel.Click += ConfirmPurchase;
		}


		/// <summary>
		/// Returns null unless the dialog closed with a true result; the fields are read after
		/// closing, with the expiry reduced to the first of its month.
		/// </summary>
		public Tuple< string, DateTime, string > GetPurchaseInfo() =>
			this.ShowDialog() ?? false ? new Tuple<string, DateTime, string>( this.tbxCCNum.Text, new DateTime( this.nudExpYear.Value ?? 1900, this.nudExpMonth.Value ?? 1, 1 ), this.tbxCCVNum.Password ?? string.Empty ) : null;

		protected override void OnClosed( EventArgs e ) {
			_Instance.SetTarget( null );

			base.OnClosed( e );
		}
	}
}
