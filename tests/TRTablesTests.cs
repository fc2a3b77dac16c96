/*
 * Round-trips edits through the database. A user's status and a new set, transaction and purchase
 * are changed in the in-memory tables, written back and re-read. They are then checked through a
 * User made before the re-read, so its properties must reach the refilled tables.
 */
using System;
using System.Data;
using System.Linq;
using TriviaRetriever.Entries;
using Xunit;

namespace TriviaRetriever.Tests
{
	[Collection("Database")]
	public class TRTablesTests
	{
		[Fact]
		public void WritesBackAChangedStatusAndThePurchaseRowsAcrossAFreshRead()
		{
			TRTables.ReadTables();
			User Buyer = new User(9050);
			Assert.Equal(2, Buyer.CustomerStatus);

			// As DownloadTrivia marks the week's download, and TopicCatalog.Buy adds a purchase.
			Buyer.CustomerStatus = 1;
			// The next free ids are one above the current maximum. The seeded rows keep these
			// tables non-empty, since Max would throw on an empty table.
			int SetID = TRTables.Instance.TopicSets.AsEnumerable().Max(Row => Row.Field<int>("TriviaSetID")) + 1;
			uint TransactionID = TRTables.Instance.Transactions.AsEnumerable().Max(Row => Row.Field<uint>("id")) + 1;
			TRTables.Instance.TopicSets.Rows.Add(new object[] { SetID, 9103 });
			TRTables.Instance.Transactions.Rows.Add(new object[] { TransactionID, Buyer.ID, "AUTH2", "PNREF2", string.Empty, "Trivia Set " + SetID, "3.25", "4242", DateTime.Now });
			TRTables.Instance.TopicPurchases.Rows.Add(new object[] { SetID, Buyer.ID, TransactionID });
			TRTables.WriteTables();

			TRTables.ReadTables();
			Assert.Equal(1, Buyer.CustomerStatus);
			Assert.Equal(new[] { 9103 }, Buyer.PurchasedTrivia.Select(Topic => Topic.ID));
			Assert.Equal("4242", Assert.Single(Buyer.PurchaseOrders).PurchaseTransaction.LastFour);
		}
	}
}
