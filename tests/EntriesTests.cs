/*
 * Checks, against the rows SeededDatabase inserts, that users, transactions, topics and purchase
 * orders read their fields from the loaded tables. It also checks that they substitute placeholder
 * text or defaults for empty, null or missing data, and that they lead to one another through
 * purchase rows.
 */
using System;
using System.Linq;
using TriviaRetriever.Entries;
using Xunit;

namespace TriviaRetriever.Tests
{
	/// <summary>
	/// Sharing the collection fixture means the seeded rows are inserted once and these tests never
	/// run alongside TRTablesTests.
	/// </summary>
	[Collection("Database")]
	public class EntriesTests
	{
		[Fact]
		public void UserReadsItsRowAndFallsBackToNotGiven()
		{
			User Ada = new User(9001);
			Assert.Equal(new[] { "Ada", "Lovelace", "ada@example.test", "Engines Ltd", "London", "LDN", "N1", "UK", "555-0101", "555-0102" },
				new[] { Ada.FirstName, Ada.LastName, Ada.Email, Ada.Company, Ada.City, Ada.State, Ada.Zip, Ada.Country, Ada.Phone, Ada.Fax });
			Assert.Equal(2, Ada.CustomerStatus);
			Assert.Equal("Ada Lovelace", Ada.ToString());

			User Bare = new User(9002);
			// User 9002 was seeded with an empty first name and nulls elsewhere, and both kinds
			// are expected to turn into the placeholder.
			Assert.Equal(new[] { "FIRST NAME NOT GIVEN", "LAST NAME NOT GIVEN", "COMPANY NOT GIVEN", "STATE NOT GIVEN", "COUNTRY NOT GIVEN", "PHONE NOT GIVEN", "FAX NOT GIVEN" },
				new[] { Bare.FirstName, Bare.LastName, Bare.Company, Bare.State, Bare.Country, Bare.Phone, Bare.Fax });
		}

		/// <summary>
		/// The second-to-last seeded Users values are 3, 5, 10, 50 and 7. The value 7 lies between
		/// the silver and gold values and is expected to give BRZ.
		/// </summary>
		[Theory]
		[InlineData(9003, SUBLEVEL.BRZ)]
		[InlineData(9001, SUBLEVEL.SLV)]
		[InlineData(9004, SUBLEVEL.GLD)]
		[InlineData(9005, SUBLEVEL.DIMD)]
		[InlineData(9002, SUBLEVEL.BRZ)]
		public void SubscriberLevelFollowsThePackage(int UserID, SUBLEVEL Expected)
		{
			Assert.Equal(Expected, new User(UserID).SubscriberLevel);
		}

		[Fact]
		public void PostDataEncodesItsValuesAndSendsTheAddressOnlyWhenCityStateAndZipAreAllGiven()
		{
			// User 9002 has a city and a zip but no state, so all three go out empty. Its
			// placeholder names are still sent, with spaces encoded as '+'.
			Assert.Equal("&FIRSTNAME=Ada&LASTNAME=Lovelace&STREET=&CITY=London&STATE=LDN&ZIP=N1&COMMENT1=MelleLix PayPal CC TriviaRetriever Purchase",
				new User(9001).PostData);
			Assert.Equal("&FIRSTNAME=FIRST+NAME+NOT+GIVEN&LASTNAME=LAST+NAME+NOT+GIVEN&STREET=&CITY=&STATE=&ZIP=&COMMENT1=MelleLix PayPal CC TriviaRetriever Purchase",
				new User(9002).PostData);
			// Values are form-encoded, so an ampersand or a space stays inside its field.
			Assert.Equal("&FIRSTNAME=Ann+%26+Bob&LASTNAME=Z&STREET=&CITY=New+York&STATE=NY&ZIP=10001&COMMENT1=MelleLix PayPal CC TriviaRetriever Purchase",
				new User(9003).PostData);
		}

		[Fact]
		public void PurchasedAndUnpurchasedTriviaSplitTheTopics()
		{
			User Ada = new User(9001);
			// Set 9201 holds topics 9101 and 9102 and is bought by 9001; sorting makes the check
			// independent of row order.
			Assert.Equal(new[] { 9101, 9102 }, Ada.PurchasedTrivia.Select(Topic => Topic.ID).OrderBy(ID => ID));
			Assert.All(Ada.PurchasedTrivia, Topic => Assert.True(Topic.IsPurchased));
			int[] Unpurchased = Ada.UnpurchasedTrivia.Select(Topic => Topic.ID).ToArray();
			Assert.Contains(9103, Unpurchased);
			Assert.DoesNotContain(9101, Unpurchased);
			Assert.DoesNotContain(9102, Unpurchased);

			Assert.Empty(new User(9002).PurchasedTrivia);
			Assert.Contains(9101, new User(9002).UnpurchasedTrivia.Select(Topic => Topic.ID));
		}

		[Fact]
		public void PurchaseOrderLeadsToItsPurchaserTransactionAndTopics()
		{
			PurchaseOrder Order = Assert.Single(new User(9001).PurchaseOrders);
			Assert.Equal(9201, Order.ID);
			Assert.Equal(9001, Order.Purchaser.ID);
			// The u suffix matches the unsigned transaction id.
			Assert.Equal(9301u, Order.PurchaseTransaction.ID);
			Assert.Equal(new[] { 9101, 9102 }, Order.TopicsInSet.Select(Topic => Topic.ID).OrderBy(ID => ID));
			Assert.All(Order.TopicsInSet, Topic => Assert.True(Topic.IsPurchased));
		}

		[Fact]
		public void TransactionReadsItsRowAndFallsBackWhereAFieldIsEmpty()
		{
			Transaction Paid = new Transaction(9301);
			// The seeded invoice number is an empty string, so the placeholder is expected; the
			// amount stays text.
			Assert.Equal(new[] { "AUTH1", "PNREF1", "NO INVOICE NUMBER", "Trivia Set 9201", "10.50", "1111" },
				new[] { Paid.AuthCode, Paid.TransactionID, Paid.InvoiceNumber, Paid.Description, Paid.Amount, Paid.LastFour });
			Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), Paid.Date);
			Assert.Equal(9001, Paid.Purchaser.ID);
		}

		[Fact]
		public void TriviaTopicReadsItsRowAndLatestIsTheHighestID()
		{
			TriviaTopic History = new TriviaTopic(9101);
			Assert.Equal("History", History.Topic);
			Assert.Equal("Dates and kings", History.Description);
			Assert.Equal(10, History.RoundCount);
			Assert.Equal(4.50m, History.RoundPrice);
			// Assumes no other Topics row has an ID above 9103.
			Assert.Equal(9103, TriviaTopic.Latest.ID);
		}

		[Fact]
		public void AnUnknownIDGivesTheDefaults()
		{
			// Assumes id 1 exists in none of the tables; even then Purchaser is expected to be an
			// object, not null.
			User Nobody = new User(1);
			Assert.Equal("FIRST NAME NOT GIVEN", Nobody.FirstName);
			Assert.Equal(0, Nobody.CustomerStatus);
			Assert.Equal(SUBLEVEL.BRZ, Nobody.SubscriberLevel);

			Transaction None = new Transaction(1);
			Assert.Equal("NO AUTH CODE", None.AuthCode);
			Assert.Equal(DateTime.MinValue, None.Date);
			Assert.Equal(0, None.Purchaser.ID);

			Assert.Null(new TriviaTopic(1).Topic);
			Assert.Equal(0m, new TriviaTopic(1).RoundPrice);

			Assert.Equal(0, new PurchaseOrder(1).Purchaser.ID);
			Assert.Empty(new PurchaseOrder(1).TopicsInSet);
		}
	}
}
