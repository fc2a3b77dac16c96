/*
 * Lists the trivia topics the logged-in user has not bought and those they own, totals the price
 * of the selected unowned topics and runs the purchase. Buy gets card data from one of two
 * confirmation dialogs and sends it with the selection to TRCore.Purchase. On a RESULT of "0" it
 * adds rows to the TopicSets, Transactions and TopicPurchases tables, writes the tables, emails a
 * summary and can download the topics. Refresh rereads the tables and rebinds both lists. A static
 * field keeps the open window for Instance until that window closes.
 */
using Coms;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Tools;
using TriviaRetriever.Controls;
using TriviaRetriever.Entries;
using WPFTools;


namespace TriviaRetriever
{
	/// <summary>
	/// Interaction logic for TopicCatalog.xaml
	/// </summary>
	public partial class TopicCatalog : Window
	{
		static TopicCatalog _Instance;
		/// <summary>
		/// Returns the open window if there is one; otherwise runs the constructor, which stores
		/// the new window in _Instance.
		/// </summary>
		public static TopicCatalog Instance => _Instance ?? new TopicCatalog();


		/// <summary>
		/// Sum of RoundPrice over the selected unowned topics, or zero when nothing is selected;
		/// two topics at 1.99 and 2.50 give 4.49.
		/// </summary>
		private decimal SelectionCost => lbxUnownedTrivia.SelectedItems.Count == 0 ? 0.00M : lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>().Sum(TT => TT.RoundPrice);
				
		public TopicCatalog() 
		{
			InitializeComponent();
			_Instance = this;
		}

		private void UpdateTotal (object sender, SelectionChangedEventArgs e)
		{
			lblTotalCost.Text = SelectionCost.ToString("C");
			// Both buy buttons are enabled only while at least one topic is selected.
			btnBuy.IsEnabled = btnBuyDownload.IsEnabled = lbxUnownedTrivia.SelectedItems.Count > 0;
		}

		private void ToggleSelectAll (object sender, RoutedEventArgs e)
		{
			// An indeterminate (null) check state counts as unchecked and clears the selection.
			if ((sender as System.Windows.Controls.CheckBox).IsChecked.GetValueOrDefault(false)) 
				 lbxUnownedTrivia.SelectAll();
			else lbxUnownedTrivia.UnselectAll();
		}

		private async void Buy(object sender, RoutedEventArgs e)
		{
			if (lbxUnownedTrivia.SelectedItems.Count == 0) {
				WPFTools.Dialogues.CallDialog("Please select at least one item to purchase", "I can't believe you're reading this message...", Tools.DialogType.Exclamation, null, null, this);
				return;
			}

			Tuple<String, DateTime, String> CCData;

			// Users who chose to remember their card get the short confirmation and others get the
			// long one. A null result from either means the user cancelled.
			if (Properties.Settings.Default.RememberCC) CCData = ShortPurchaseConfirmation.Instance.GetPurchaseInfo();
				else CCData = LongPurchaseConfirmation.Instance.GetPurchaseInfo();

			if (CCData == null) {
				WPFTools.Dialogues.CallDialog("Purchase Cancelled", "Cancelled", Tools.DialogType.Information, null, null, null);
				return;
			}



			NameValueCollection Result = await TRCore.Purchase(CCData, lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>()).DontBlock();

			// A null result is reported as offline, and any RESULT other than "0" counts as a
			// failure. In both cases no table rows are added.
			if (Result == null || !Result["RESULT"].Equals("0")) {
				Dialogues.CallDialog("Your purchase attempt failed with the result " + (Result == null ? "YOU ARE OFFLINE" : Result["RESULT"]), "Purchase Failed", Tools.DialogType.Exclamation, null, null, null);
				return;
			}
				

			// Purchase Succeeded,
			// 1. Write to TopicSets, Transactions and TopicPurchases Tables.
			Int32 NewTopicSetID = (TRTables.Instance.TopicSets.AsEnumerable().Max(Row => (Int32?)Row.Field<Int32>("TriviaSetID")) ?? 0) + 1;
			// Each new ID is one above the current maximum, or 1 for an empty table; if the
			// highest id is 7, this transaction gets 8. All topics bought here share one set ID.
			UInt32 NewTransactionTableID = (TRTables.Instance.Transactions.AsEnumerable().Max(Row => (UInt32?)Row.Field<UInt32>("id")) ?? 0) + 1;

			foreach(TriviaTopic TT in lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>()) {				
				TRTables.Instance.TopicSets.Rows.Add(new Object[] { NewTopicSetID, TT.ID });
			}

			// The card number must have at least four characters, because Substring takes its last
			// four here and in the email.
			TRTables.Instance.Transactions.Rows.Add(new Object[] {
				NewTransactionTableID,
				TRCore.LoggedInUser.ID,
				Result["AUTHCODE"], // PayPal Receipt/AuthNum
				Result["PNREF"],    // PayPal Identifier
				String.Empty,
				"Trivia Set " + NewTopicSetID,
				lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>().Sum(TT => TT.RoundPrice).ToString(),
				CCData.Item1.Substring(CCData.Item1.Length-4, 4), // only show last 4 digits
				System.DateTime.Now
			});


			TRTables.Instance.TopicPurchases.Rows.Add(new Object[] { NewTopicSetID, TRCore.LoggedInUser.ID, NewTransactionTableID });


			// 2. Save the current tables.
			TRTables.WriteTables();

			// The email and the download both read the current selection, so they must run before
			// Refresh rebinds the lists.
			await SendConfirmationEmail(CCData, Result);

			if (sender == btnBuyDownload) 
				await TRCore.DownloadPurchasedContent(lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>()).DontBlock();

			Refresh(sender, e);
		}

		private async Task SendConfirmationEmail (Tuple<String, DateTime, String> CCData, NameValueCollection Result)
		{
			// Joins topic names with commas. Aggregate has no seed, so the selection must not be
			// empty, which Buy checks before calling this.
			String AllTopics = lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>().Select(T => T.Topic).Aggregate((String TopicSet, String Topic) => TopicSet + ", " + Topic);

			var from = new MailAddress("support@triviashop.example", "Trivia Retriever");	// address, name      -- Do NOT use errors@ for outgoing, or no one will ever see our outgoing emails since we're not monitoring it.
			var to = new MailAddress("owner@triviashop.example", "Store Owner");    // address, name

			var msg = new MailMessage(from,to) {	
				Subject = "User " + TRCore.LoggedInUser.ToString() + " Purchased " + AllTopics
			};

			var sb = new StringBuilder();

			sb.AppendLine("User " + TRCore.LoggedInUser.ToString() + " Purchased " + lbxUnownedTrivia.SelectedItems.Count.ToString() + " Trivia Topics.");
			sb.AppendLine("Purchase Date : " + DateTime.Now.ToString("G"));
			sb.AppendLine("Credit Card - ****" + CCData.Item1.Substring(CCData.Item1.Length-4, 4));
			sb.AppendLine("CC Expiration Date : " + CCData.Item2.ToString("MM/yyyy"));
			sb.AppendLine("Paypal Transaction Response : " + Result["RESPMSG"]);
			sb.AppendLine("-------------------");
			sb.AppendLine("Topics Purchased : ");
			sb.AppendLine("-------------------");

			foreach (TriviaTopic TT in lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>()) {
				sb.AppendLine(TT.Topic + " - Price : " + TT.RoundPrice.ToString("C"));
			}

			sb.AppendLine("-------------------");
			sb.AppendLine("Total Purchase : " + SelectionCost.ToString("C"));

			msg.Body = sb.ToString();

			// Disposing after the await frees the message only once sending has finished.
			using (msg)
				await Coms.Email.Instance.SendMailAsync(msg).DontBlock();
		}

		private async void DownloadContent(Object sender, EventArgs e)
		{
			await TRCore.OnOccurrence("PURCHASEDOWNLOADING").DontBlock();
			// Signals the start, downloads the OwnedTopic's bound topic on a worker thread, then
			// signals completion.
			await Task.Run(new Action(((sender as OwnedTopic).DataContext as TriviaTopic).Download)).DontBlock();
			await TRCore.OnOccurrence("PURCHASEDOWNLOADED").DontBlock();
		}

		private async void DownloadAllContent(Object sender, EventArgs e)
		{
			// The buy-and-download button downloads only the selection; any other sender downloads
			// every owned topic.
			if (sender == btnBuyDownload) 
				 await TRCore.DownloadPurchasedContent(lbxUnownedTrivia.SelectedItems.Cast<TriviaTopic>()).DontBlock();
			else await TRCore.DownloadPurchasedContent(lbxOwnedTrivia.Items.Cast<TriviaTopic>()).DontBlock();
		}

		private void Refresh(Object sender, RoutedEventArgs e)
		{
			// Rereads the tables so newly written purchases appear, then rebinds both lists.
			TRTables.ReadTables();
			lbxUnownedTrivia.ItemsSource = TRCore.LoggedInUser.UnpurchasedTrivia;
			lbxOwnedTrivia.ItemsSource = TRCore.LoggedInUser.PurchasedTrivia;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Clearing the field makes the next Instance call build a new window instead of
			// returning the closed one.
			_Instance = null;
			base.OnClosing(e);
		}
	}
}
