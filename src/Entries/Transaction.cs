/*
 * Presents one row of the Transactions table, matched on its unsigned id column, as typed
 * properties. Every property calls Get afresh except Purchaser, which is built once and cached.
 */
using System;

using Tools;

namespace TriviaRetriever.Entries
{
	public class Transaction : IEquatable<Transaction>
	{
		#region Members

		private User _Purchaser;

		#endregion //Members

		#region Properties

		public uint ID { get; private set; }
		/// <summary>
		/// The unchecked cast turns a customers_id above int.MaxValue negative; for example,
		/// 4294967295 becomes -1.
		/// </summary>
		public User Purchaser { get { return _Purchaser ?? (_Purchaser = new User((int)Get<uint>("customers_id"))); } }

		/// <summary>
		/// Each string field is passed to IfEmpty with its own fixed placeholder text.
		/// </summary>
		public String AuthCode { get { return Get<String>("auth_code").IfEmpty("NO AUTH CODE"); } }
		public String TransactionID { get { return Get<String>("trx_id").IfEmpty("NO TRANSACTION ID"); } }
		public String InvoiceNumber { get { return Get<String>("invoice_num").IfEmpty("NO INVOICE NUMBER"); } }
		public String Description { get { return Get<String>("description").IfEmpty("NO DESCRIPTION"); } }
		public String Amount { get { return Get<String>("amount").IfEmpty("NO AMOUNT"); } }
		public String LastFour { get { return Get<String>("last_four").IfEmpty("NO LAST FOUR"); } }
		/// <summary>
		/// A failed or offline lookup gives default(DateTime), which is DateTime.MinValue.
		/// </summary>
		public DateTime Date { get { return Get<DateTime>("date"); } }

		#endregion //Properties

		#region Utilities

		#region Constructors

		public Transaction(uint ID) { this.ID = ID; }

		#endregion //Constructors

		#region Methods

		private T Get<T>(String fromField)
		{
			return TRTables.Instance.Transactions == null ? default(T) : EntryMethods.Get<T, uint>(TRTables.Instance.Transactions, "id", ID, fromField);
		}

		#endregion //Methods

		#region Equatable<>.Equals( Transaction)

		public bool Equals(Transaction other) { return ID.Equals(other.ID); }

		#endregion //Equatable<>.Equals( Transaction)

		#endregion //Utilities
	}
}
