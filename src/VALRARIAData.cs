using System;
using System.Data;
using System.Data.OracleClient;
using System.Text.RegularExpressions;
using INTEX.Report;

namespace WPFExcelReport
{
    /// <summary>
    /// Every query and update of VALRARIA, run through the report-service client.
    /// </summary>
    public class VALRARIAData
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public string UserID;

        public VALRARIAData(OracleConnection OracleDB, IntexReptServBLClient proxy, string userID)
        {
            this.OracleDB = OracleDB;
            this.proxy = proxy;
            UserID = userID;
        }

        /// <summary>
        /// Today as yyyyMMdd, the form of ABPAENDDAT and ABPERLDAT.
        /// </summary>
        public string date
        {
            get { return DateTime.Now.ToString("yyyyMMdd"); }
        }

        /// <summary>
        /// The logged-in user's row of HRSTAMM.
        /// </summary>
        public DataSet LoadEnv()
        {
            OracleCommand cmd = new OracleCommand("SELECT * FROM HRSTAMM WHERE HRBENID = :HRBENID", OracleDB);
            cmd.Parameters.Add(new OracleParameter("HRBENID", UserID));
            return Query("HRSTAMM", cmd);
        }

        /// <summary>
        /// r holds only ABPMANDANT and ABPART: the article's orders as ABPAUF, and its FSSTAMM row.
        /// </summary>
        public DataSet ABPLoad(DataRow r)
        {
            DataSet set = Query("ABPAUF", Command(
                "SELECT DISTINCT ABPMANDANT, ABPAUFKRS, ABPAUFLFD, ABPART FROM ABPOS"
                + " WHERE ABPMANDANT = :ABPMANDANT AND ABPART = :ABPART ORDER BY ABPAUFKRS, ABPAUFLFD", r));
            set.Merge(Query("FSSTAMM", Command(
                "SELECT * FROM FSSTAMM WHERE FSMANDANT = :ABPMANDANT AND FSART = :ABPART", r)));
            return set;
        }

        /// <summary>
        /// The positions of one order and article.
        /// </summary>
        public DataSet LoadABPOS(DataRow abpauf)
        {
            return Query("ABPOS", Command(
                "SELECT * FROM ABPOS WHERE ABPMANDANT = :ABPMANDANT AND ABPAUFKRS = :ABPAUFKRS"
                + " AND ABPAUFLFD = :ABPAUFLFD AND ABPART = :ABPART ORDER BY ABPAUFPOS", abpauf));
        }

        /// <summary>
        /// The material (WDECK) and finishing (FDECK) rows of one position.
        /// </summary>
        public DataSet LoadData(DataRow abpos)
        {
            DataSet set = Query("WDECK", Command(
                "SELECT * FROM WDECK WHERE WDMANDANT = :ABPMANDANT AND WDAUFKRS = :ABPAUFKRS"
                + " AND WDAUFLFD = :ABPAUFLFD AND WDAUFPOS = :ABPAUFPOS", abpos));
            set.Merge(Query("FDECK", Command(
                "SELECT * FROM FDECK WHERE FDMANDANT = :ABPMANDANT AND FDAUFKRS = :ABPAUFKRS"
                + " AND FDAUFLFD = :ABPAUFLFD AND FDAUFPOS = :ABPAUFPOS", abpos)));
            return set;
        }

        /// <summary>
        /// Books every ABPOS row of the set: writes back what cmdNewEntry_Click set and adds the
        /// receipt's ABPEAKG (units) to ABPEALFM (hundredths), leaving ABPEAKG 0 so that a position
        /// booked again is not counted twice.
        /// </summary>
        public void AB2FB(DataSet set)
        {
            foreach (DataRow row in set.Tables["ABPOS"].Rows)
            {
                proxy.UpdateData(Command(
                    "UPDATE ABPOS SET ABPZLO = :ABPZLO, ABPZLB = :ABPZLB, ABPVFAUFLFD = :ABPVFAUFLFD,"
                    + " ABPAENDBEN = :ABPAENDBEN, ABPAENDDAT = :ABPAENDDAT, ABPKPROGRP = :ABPKPROGRP,"
                    + " ABPKARTGRP = :ABPKARTGRP, ABPERLKZ = :ABPERLKZ, ABPERLDAT = :ABPERLDAT,"
                    + " ABPEALFM = ABPEALFM + :ABPEAKG * 100, ABPEAKG = 0"
                    + " WHERE ABPMANDANT = :ABPMANDANT AND ABPAUFKRS = :ABPAUFKRS"
                    + " AND ABPAUFLFD = :ABPAUFLFD AND ABPAUFPOS = :ABPAUFPOS", row));
            }
        }

        /// <summary>
        /// Each :NAME of the text becomes a parameter with the row's value of column NAME.
        /// </summary>
        private OracleCommand Command(string sql, DataRow row)
        {
            OracleCommand cmd = new OracleCommand(sql, OracleDB);
            foreach (Match name in Regex.Matches(sql, ":(\\w+)"))
            {
                cmd.Parameters.Add(new OracleParameter(name.Groups[1].Value, row[name.Groups[1].Value]));
            }
            return cmd;
        }

        /// <summary>
        /// Runs the query through the proxy, its table named as VALRARIA merges it.
        /// </summary>
        private DataSet Query(string table, OracleCommand cmd)
        {
            DataSet set = proxy.QueryData(cmd);
            set.Tables[0].TableName = table;
            return set;
        }
    }
}
