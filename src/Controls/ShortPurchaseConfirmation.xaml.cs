/*
 * Confirms a purchase with a remembered card, needing only the security code, and returns card
 * details through GetPurchaseInfo. When no card is remembered it defers to
 * LongPurchaseConfirmation for full entry. The Forget button clears the saved card from settings
 * and then asks whether to continue.
 */
using System;
using System.Windows;

using Tools;
using WPFTools;
using static TriviaRetriever.Properties.Settings;

namespace TriviaRetriever.Controls
{
	/// <summary>
	/// Interaction logic for ShortPurchaseConfirmation.xaml
	/// </summary>
	public partial class ShortPurchaseConfirmation : Window
	{
		/// <summary>
		/// Lazy loader for instance variables
		/// </summary>
		public static ShortPurchaseConfirmation Instance => _Instance.TryGetTarget( out var i ) ? i : new ShortPurchaseConfirmation();
		private static WeakReference<ShortPurchaseConfirmation> _Instance = new WeakReference<ShortPurchaseConfirmation>( null );

		public ShortPurchaseConfirmation()
		{
			this.InitializeComponent();

			_Instance.SetTarget( this );

			// The first callback given to the question dialog clears the saved number, expiry and
			// flag and saves settings, then asks again; that second dialog's two callbacks end
			// this window with true or false.
			this.btnForget.Click += (S, E) =>	{ Dialogues.CallDialog("Do you really Trivia Retriever to forget your credit card information?", "Really Forget?", DialogType.Question,
											new Action(() => {
												Default.CCNum = null;
												Default.CCExp = DateTime.MinValue;
												Default.RememberCC = false;
												Default.Save();

												Dialogues.CallDialog("Continue with purchase?", "Continue?", DialogType.Question,
													new Action(() => this.DialogResult = true),
													new Action(() => this.DialogResult = false),
													this);
											})
											, null, this);
									};

			this.btnBuy.Click += this.ConfirmPurchase;
			this.btnCancel.Click += this.ConfirmPurchase;
		}

		private void ConfirmPurchase(object sender, RoutedEventArgs e)
		{
			// Any sender other than Cancel, that is Buy, confirms.
			this.DialogResult = sender != this.btnCancel;
		}


		public Tuple<string, DateTime, string> GetPurchaseInfo()
		{
			if(!this.ShowDialog() ?? false)
				return null;
			
			// Once Forget has cleared RememberCC, a confirmed dialog falls through to the full
			// entry window.
			if(!Default.RememberCC)
				return LongPurchaseConfirmation.Instance.GetPurchaseInfo();

			return new Tuple<string, DateTime, string>( Default.CCNum, Default.CCExp, this.tbxCCVNum.Password );
		}

		protected override void OnClosed( EventArgs e ) {
			_Instance.SetTarget( null );

			base.OnClosed( e );
		}
	}
}
