using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace TriviaRetriever {
    /// <summary>
    /// The trivia database's five tables, read from MariaDB and written back to it.
    /// </summary>
    public class TRTables : IDisposable {
        private static readonly string[] TableNames = { "Users", "Topics", "TopicSets", "TopicPurchases", "Transactions" };
        private static TRTables _Instance;
        private readonly DataSet Tables = new DataSet();

        public static TRTables Instance => _Instance ?? ( _Instance = new TRTables() );

        // Null until the tables have been read.
        public DataTable Users => Tables.Tables["Users"];
        public DataTable Topics => Tables.Tables["Topics"];
        public DataTable TopicSets => Tables.Tables["TopicSets"];
        public DataTable TopicPurchases => Tables.Tables["TopicPurchases"];
        public DataTable Transactions => Tables.Tables["Transactions"];

        public static void Initialize() {
            try {
                ReadTables();
            } catch (MySqlException) {
                TRCore.CatastrophicFailure();
            }
        }
        /// <summary>
        /// Refreshes all five tables from the database; changes not yet written are dropped.
        /// </summary>
        public static void ReadTables() {
            using (MySqlConnection Connection = Connect())
                foreach (string Name in TableNames) {
                    DataTable Table = Instance.Tables.Tables[Name] ?? Instance.Tables.Tables.Add(Name);
                    Table.Clear();
                    new MySqlDataAdapter("SELECT * FROM " + Name, Connection) { MissingSchemaAction = MissingSchemaAction.AddWithKey }.Fill(Table);
                }
        }
        /// <summary>
        /// Writes the rows that were added, changed or deleted since the last read back to the database.
        /// </summary>
        public static void WriteTables() {
            using (MySqlConnection Connection = Connect())
                foreach (string Name in TableNames) {
                    MySqlDataAdapter Adapter = new MySqlDataAdapter("SELECT * FROM " + Name, Connection);
                    using (new MySqlCommandBuilder(Adapter))
                        Adapter.Update(Instance.Tables.Tables[Name]);
                }
        }
        static MySqlConnection Connect() => new MySqlConnection(ConfigurationManager.ConnectionStrings["TriviaDatabase"].ConnectionString);

        public void Dispose() {
            Tables.Dispose();
            _Instance = null;
        }
    }
}
