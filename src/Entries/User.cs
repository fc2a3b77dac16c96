/*
 * Reads and updates one customer row of the Users table, keyed by customers_id, and finds that
 * customer's purchases by joining the purchase and topic-set tables. Contact fields go through Get
 * with fixed placeholders, and CustomerStatus writes back through Set. The trivia and order
 * properties are deferred LINQ queries that read the tables each time they are enumerated, without
 * the online or null-table checks that Get uses. PostData turns the contact fields into a
 * URL-encoded form fragment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Tools;

namespace TriviaRetriever.Entries
{
	public class User : IEquatable<User>
	{
		#region Properties

		public int ID { get; private set; }

		public String FirstName { get { return Get<String>("customers_firstname").IfEmpty("FIRST NAME NOT GIVEN"); } }
		public String LastName { get { return Get<String>("customers_lastname").IfEmpty("LAST NAME NOT GIVEN"); } }
		public String Email { get { return Get<String>("customers_email_address").IfEmpty("EMAIL NOT GIVEN"); } }
		public String Company { get { return Get<String>("customers_company_name").IfEmpty("COMPANY NOT GIVEN"); } }
		public String City { get { return Get<String>("customers_city").IfEmpty("CITY NOT GIVEN"); } }
		public String State { get { return Get<String>("customers_state").IfEmpty("STATE NOT GIVEN"); } }
		public String Zip { get { return Get<String>("customers_zip").IfEmpty("ZIP NOT GIVEN"); } }
		public String Country { get { return Get<String>("customers_country").IfEmpty("COUNTRY NOT GIVEN"); } }
		public String Phone { get { return Get<String>("customers_telephone").IfEmpty("PHONE NOT GIVEN"); } }
		public String Fax { get { return Get<String>("customers_fax").IfEmpty("FAX NOT GIVEN"); } }
		public SUBLEVEL SubscriberLevel
		{
			get
			{
				// Package values 3, 5, 10 and 50 map to the four levels. Any other value,
				// including 0 from an offline lookup, falls to BRZ.
				switch (Get<int>("customers_package"))
				{
					case 3: return SUBLEVEL.BRZ;
					case 5: return SUBLEVEL.SLV;
					case 10: return SUBLEVEL.GLD;
					case 50: return SUBLEVEL.DIMD;
					default: return SUBLEVEL.BRZ;
				}
			}
		}
		public int CustomerStatus
		{
			get { return Get<int>("customers_status"); }
			set { Set("customers_status", value); }
		}
		public IEnumerable<TriviaTopic> PurchasedTrivia
		{
			get
			{
				// Joins this customer's purchase rows to TopicSets on TriviaSetID. The second
				// lambda argument is the TopicSets row, whose TriviaID names the topic.
				return TRTables.Instance.TopicPurchases
								.AsEnumerable()
								.Where(Row => Row.Field<int>("CustomerID").Equals(ID))
								.Join(TRTables.Instance.TopicSets.AsEnumerable(), Row => Row.Field<int>("TriviaSetID"), Row => Row.Field<int>("TriviaSetID"),
									(InnerRow, OuterRow) => new TriviaTopic(OuterRow.Field<int>("TriviaID") ) { IsPurchased = true } );
			}
		}
		public IEnumerable<TriviaTopic> UnpurchasedTrivia
		{
			// PurchasedTrivia is queried again for every topic, so the work grows with the number
			// of topics times the number of purchases.
			get
			{	return TRTables.Instance.Topics
								.AsEnumerable()
								.Select(Row => new TriviaTopic(Row.Field<int>( "TriviaID")))
								.Where(Topic => !PurchasedTrivia.Contains(Topic) );
			}
		}
		public IEnumerable<PurchaseOrder> PurchaseOrders
		{
			get
			{
				// Yields one PurchaseOrder per purchase row, so a set bought twice appears twice.
				return TRTables.Instance.TopicPurchases
								.AsEnumerable()
								.Where(Row => Row.Field<int>("CustomerID").Equals(ID))
								.Select(Row => new PurchaseOrder(Row.Field<int>("TriviaSetID")));
			}
		}

		#endregion //Properties

		#region Utilities

		#region Constructors

		public User(int ID) { this.ID = ID; }

		#endregion //Constructors

		#region Equatable<>.Equals( User)

		public bool Equals(User other) { return ID.Equals(other.ID); }

		#endregion //Equatable<>.Equals( User)

		public override string ToString()
		{
			return FirstName + " " + LastName;
		}

		public String PostData
		{
			get
			{ //FIRSTNAME=x&LASTNAME=y&STREET=z&CITY=a&STATE=b&ZIP=cde&COMMENT1=fg
				// STREET is always sent empty, and the string opens with '&' rather than a field
				// name.
				String Data = "&FIRSTNAME=" + HttpUtility.UrlEncode(FirstName) + "&LASTNAME=" + HttpUtility.UrlEncode(LastName) + "&STREET=";
				// A placeholder in any one of City, State or Zip blanks all three. For example,
				// City Austin with no State sends &CITY=&STATE=&ZIP=.
				if (City.Contains("NOT GIVEN") || State.Contains("NOT GIVEN") || Zip.Contains("NOT GIVEN"))
					Data += "&CITY=" + "&STATE=" + "&ZIP=";
				else
					Data += "&CITY=" + HttpUtility.UrlEncode(City) + "&STATE=" + HttpUtility.UrlEncode(State) + "&ZIP=" + HttpUtility.UrlEncode(Zip);
				Data += "&COMMENT1=MelleLix PayPal CC TriviaRetriever Purchase";

				return Data;
			}
		}

		#endregion //Utilities

		#region Methods

		private T Get<T>(String fromField)
		{
			return TRTables.Instance.Users == null ? default(T) : EntryMethods.Get<T, int>(TRTables.Instance.Users, "customers_id", ID, fromField);
		}
		private void Set<T>(String toField, T value)
		{
			// A missing Users table makes the write a silent no-op, and EntryMethods.Set also does
			// nothing while offline.
			if (TRTables.Instance.Users == null) return;
			EntryMethods.Set(TRTables.Instance.Users, "customers_id", ID, toField, value);
		}

		#endregion //Methods
	}
}
