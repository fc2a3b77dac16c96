/*
 * Wraps one purchase row, keyed by its TriviaSetID, and exposes its buyer, transaction and topics
 * by reading the shared TRTables tables on demand. Scalar fields go through Get, which returns
 * default values while offline or when the purchase table is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TriviaRetriever.Entries
{
	public class PurchaseOrder : IEquatable<PurchaseOrder>
	{
		#region Members

		private Transaction _PurchaseTransaction;
		private User _Purchaser;

		#endregion //Members

		#region Properties

		public int ID { get; private set; }
		/// <summary>
		/// The first read caches the User, so a CustomerID of 0 read while offline stays cached for
		/// the life of this object.
		/// </summary>
		public User Purchaser { get { return _Purchaser ?? (_Purchaser = new User(Get<int>("CustomerID"))); } }
		public Transaction PurchaseTransaction { get { return _PurchaseTransaction ?? (_PurchaseTransaction = new Transaction(Get<uint>("TransactionID"))); } }
		public IEnumerable<TriviaTopic> TopicsInSet
		{
			get
			{
				// This is a deferred query, so rows are read again on each enumeration, and every
				// topic it yields is marked purchased.
				return TRTables.Instance.TopicSets
							.AsEnumerable()
							.Where(Row => Row.Field<int>("TriviaSetID").Equals(ID))
							.Select(Row => new TriviaTopic(Row.Field<int>("TriviaID")) { IsPurchased = true });
			}
		}

		#endregion //Properties

		#region Utilities

		#region Constructors

		public PurchaseOrder(int ID) { this.ID = ID; }

		#endregion //Constructors

		#region Equatable<>.Equals( PurchaseOrder)

		public bool Equals(PurchaseOrder other) { return ID.Equals(other.ID); }

		#endregion //Equatable<>.Equals( PurchaseOrder)

		#endregion //Utilities

		#region Methods

		private T Get<T>(String fromField)
		{
			return TRTables.Instance.TopicPurchases == null ? default(T) : EntryMethods.Get<T, int>(TRTables.Instance.TopicPurchases, "TriviaSetID", ID, fromField);
		}

		#endregion //Methods
	}
}
