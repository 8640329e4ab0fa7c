// Stand-in for the host program's report-service client. The report service runs a document's
// commands on the company database; this runs them on a SQLite file instead.
using System;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using Mono.Data.Sqlite;

namespace INTEX.Report
{
    public class IntexReptServBLClient
    {
        private readonly string connection;

        /// <summary>
        /// A file without the tables gets them from schema.sql, which is copied beside the program.
        /// </summary>
        public IntexReptServBLClient(string path)
        {
            connection = "Data Source=" + path;
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql");
            using (SqliteConnection db = Open())
            using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(schema), db))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query and returns its rows as the set's only table.
        /// </summary>
        public DataSet QueryData(OracleCommand command)
        {
            DataSet set = new DataSet();
            using (SqliteConnection db = Open())
            using (SqliteCommand cmd = Copy(command, db))
            {
                new SqliteDataAdapter(cmd).Fill(set);
            }
            return set;
        }

        /// <summary>
        /// Runs an update and returns the count of rows it changed.
        /// </summary>
        public int UpdateData(OracleCommand command)
        {
            using (SqliteConnection db = Open())
            using (SqliteCommand cmd = Copy(command, db))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection(connection);
            db.Open();
            return db;
        }

        /// <summary>
        /// SQLite takes Oracle's :NAME placeholders as they are.
        /// </summary>
        private static SqliteCommand Copy(OracleCommand command, SqliteConnection db)
        {
            SqliteCommand cmd = new SqliteCommand(command.CommandText, db);
            foreach (OracleParameter p in command.Parameters)
            {
                cmd.Parameters.Add(new SqliteParameter(":" + p.ParameterName.TrimStart(':'), p.Value));
            }
            return cmd;
        }
    }
}
