/*
 * Prepares the shared test data once for the Database collection. It clears ids 9000 to 9999 from
 * all five tables and inserts fixed users, topics, a set, a purchase and a transaction. It then
 * reloads TRTables so the in-memory tables hold these rows.
 */
using System;
using System.Configuration;
using MySqlConnector;
using Xunit;

namespace TriviaRetriever.Tests
{
	/// <summary>
	/// Puts the tests' own rows (ids 9000 to 9999) into the database, then reads the tables once.
	/// </summary>
	public class SeededDatabase
	{
		public SeededDatabase()
		{
			// Clearing first lets the seeding repeat without clashing with rows an earlier run
			// left in that range.
			Run("DELETE FROM Users WHERE customers_id BETWEEN 9000 AND 9999");
			Run("DELETE FROM Topics WHERE TriviaID BETWEEN 9000 AND 9999");
			Run("DELETE FROM TopicSets WHERE TriviaSetID BETWEEN 9000 AND 9999");
			Run("DELETE FROM TopicPurchases WHERE TriviaSetID BETWEEN 9000 AND 9999");
			Run("DELETE FROM Transactions WHERE id BETWEEN 9000 AND 9999");

			// Positional VALUES tie each parameter to the table's column order. The last number is
			// read back as CustomerStatus, and the one before it drives SubscriberLevel in the
			// tests.
			const string User = "INSERT INTO Users VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)";
			Run(User, 9001, "ada@example.test", "secret", "Ada", "Lovelace", "Engines Ltd", "London", "LDN", "N1", "UK", "555-0101", "555-0102", 5, 2);
			// Mixes an empty string and nulls so both fallbacks are exercised.
			Run(User, 9002, "bare@example.test", "pw", "", null, null, "Paris", null, "75001", null, null, null, 7, 1);
			Run(User, 9003, "bronze@example.test", "pw", "Ann & Bob", "Z", null, "New York", "NY", "10001", null, null, null, 3, 1);
			Run(User, 9004, "gold@example.test", "pw", "G", "D", null, null, null, null, null, null, null, 10, 1);
			Run(User, 9005, "diamond@example.test", "pw", "D", "M", null, null, null, null, null, null, null, 50, 1);
			Run(User, 9050, "buyer@example.test", "pw", "Bo", "Buyer", null, null, null, null, null, null, null, 5, 2);

			const string Topic = "INSERT INTO Topics VALUES (@p0, @p1, @p2, @p3, @p4)";
			Run(Topic, 9101, "History", "Dates and kings", 10, 4.50m);
			Run(Topic, 9102, "Science", "Atoms", 12, 6.00m);
			Run(Topic, 9103, "Sports", "Balls", 8, 3.25m);

			// Reusing @p0 gives set 9201 two rows, one per topic.
			Run("INSERT INTO TopicSets VALUES (@p0, @p1), (@p0, @p2)", 9201, 9101, 9102);
			Run("INSERT INTO TopicPurchases VALUES (@p0, @p1, @p2)", 9201, 9001, 9301u);
			Run("INSERT INTO Transactions VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
				9301u, 9001u, "AUTH1", "PNREF1", "", "Trivia Set 9201", "10.50", "1111", new DateTime(2026, 1, 2, 3, 4, 5));

			// Without this read, TRTables would still hold tables loaded before the inserts, or
			// none at all.
			TRTables.ReadTables();
		}

		private static void Run(string Sql, params object[] Values)
		{
			using (MySqlConnection Connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["TriviaDatabase"].ConnectionString))
			using (MySqlCommand Command = new MySqlCommand(Sql, Connection))
			{
				for (int i = 0; i < Values.Length; i++)
					Command.Parameters.AddWithValue("@p" + i, Values[i] ?? DBNull.Value);
				Connection.Open();
				Command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// One collection, so the tests share the seeded rows and the TRTables singleton one at a time.
	/// </summary>
	[CollectionDefinition("Database")]
	public class DatabaseCollection : ICollectionFixture<SeededDatabase> { }
}
