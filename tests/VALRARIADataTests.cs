using System;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using INTEX.DataBase;
using INTEX.Report;
using WPFExcelReport;
using Xunit;

namespace VALRARIA.Tests
{
    /// <summary>
    /// Calls VALRARIAData as VALRARIA does, on a temporary database behind the report-service stand-in.
    /// </summary>
    public class VALRARIADataTests : IDisposable
    {
        private readonly string path = Path.GetTempFileName();
        private readonly IntexReptServBLClient proxy;
        private readonly VALRARIAData data;

        public VALRARIADataTests()
        {
            proxy = new IntexReptServBLClient(path);
            data = new VALRARIAData(null, proxy, "        ");
            Insert("HRSTAMM (HRBENID, HRNAME)", "ITX", "王芳");
            Insert("HRSTAMM (HRBENID, HRNAME)", "ABC", "李强");
            Insert("FSSTAMM (FSMANDANT, FSART, FSABEZ, FSPROGRP, FSARTGRP)", "00", "ART1", "衬衫", "P1", "G1");
            // Positions are inserted out of order so that only the ORDER BY clauses can sort them;
            // order 000003 belongs to ART2 and must not appear for ART1.
            Position("000002", "001", "ART1");
            Position("000001", "002", "ART1");
            Position("000001", "001", "ART1");
            Position("000003", "001", "ART2");
            // Only position 000001/001 has both a WDECK and an FDECK row; W2 differs from it in
            // the position alone and F2 in the order number alone, so a filter missing either
            // column would let one through.
            Insert("WDECK (WDMANDANT, WDAUFKRS, WDAUFLFD, WDAUFPOS, WDART, WDMENGE)", "00", "24", "000001", "001", "W1", 5m);
            Insert("WDECK (WDMANDANT, WDAUFKRS, WDAUFLFD, WDAUFPOS, WDART, WDMENGE)", "00", "24", "000001", "002", "W2", 6m);
            Insert("FDECK (FDMANDANT, FDAUFKRS, FDAUFLFD, FDAUFPOS, FDART, FDMENGE)", "00", "24", "000001", "001", "F1", 7m);
            Insert("FDECK (FDMANDANT, FDAUFKRS, FDAUFLFD, FDAUFPOS, FDART, FDMENGE)", "00", "24", "000002", "001", "F2", 8m);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        private void Position(string lfd, string pos, string art)
        {
            // Every position starts with 9800 received hundredths, nothing pending in ABPEAKG and
            // flag N, the values the AB2FB tests check against.
            Insert("ABPOS (ABPMANDANT, ABPAUFKRS, ABPAUFLFD, ABPAUFPOS, ABPART, ABPFARBE, ABPGROE, ABPSOLLMENGE7, ABPEALFM, ABPEAKG, ABPERLKZ)",
                "00", "24", lfd, pos, art, "RED", "M", 10000m, 9800m, 0m, "N");
        }

        private void Insert(string table, params object[] values)
        {
            OracleCommand cmd = new OracleCommand();
            string names = "";
            for (int i = 0; i < values.Length; i++)
            {
                names += (i == 0 ? ":P" : ", :P") + i;
                cmd.Parameters.Add(new OracleParameter("P" + i, values[i]));
            }
            cmd.CommandText = "INSERT INTO " + table + " VALUES (" + names + ")";
            proxy.UpdateData(cmd);
        }

        /// <summary>
        /// cmdLoad_Click: the article's query row, and its result merged into SetData.
        /// </summary>
        private SETINTEXDB ABPLoad(string article)
        {
            SETINTEXDB SetData = new SETINTEXDB();
            // The row comes from ABPOS because SETINTEXDB gives that table the two columns Command
            // looks up; the row is never added to the table.
            DataRow r = SetData.ABPOS.NewRow();
            r["ABPMANDANT"] = "00";
            r["ABPART"] = article;
            DataSet tbABPOS = data.ABPLoad(r);
            SetData.Clear();
            SetData.Merge(tbABPOS);
            return SetData;
        }

        /// <summary>
        /// ABP_SelectionChanged: the positions of the first order.
        /// </summary>
        private SETINTEXDB LoadABPOS()
        {
            SETINTEXDB SetData = ABPLoad("ART1");
            // Rows[0] is order 000001, since ABPLoad sorts by ABPAUFKRS and ABPAUFLFD; its four
            // columns are exactly the parameters LoadABPOS names.
            DataSet tbABPOS = data.LoadABPOS(SetData.ABPAUF.Rows[0]);
            SetData.ABPOS.Clear();
            SetData.Merge(tbABPOS);
            return SetData;
        }

        [Fact]
        public void LoadEnv_GivesTheUsersRow()
        {
            data.UserID = "ITX";
            SETINTEXDB SetEnv = new SETINTEXDB();
            // HRSTAMM is not among SETINTEXDB's tables, so Merge adds it with the query's columns.
            SetEnv.Merge(data.LoadEnv());

            Assert.Equal(1, SetEnv.Tables["HRSTAMM"].Rows.Count);
            Assert.Equal("王芳", SetEnv.Tables["HRSTAMM"].Rows[0]["HRNAME"]);
        }

        [Fact]
        public void ABPLoad_GivesTheArticlesOrdersInOrderAndItsDescription()
        {
            SETINTEXDB SetData = ABPLoad("ART1");

            // DISTINCT collapses the three ART1 positions to two orders.
            Assert.Equal(2, SetData.ABPAUF.Rows.Count);
            Assert.Equal("000001", SetData.ABPAUF.Rows[0]["ABPAUFLFD"]);
            Assert.Equal("000002", SetData.ABPAUF.Rows[1]["ABPAUFLFD"]);
            Assert.Equal("衬衫", SetData.FSSTAMM.Rows[0]["FSABEZ"]);
        }

        [Fact]
        public void ABPLoad_UnknownArticle_GivesEmptyTables()
        {
            SETINTEXDB SetData = ABPLoad("NONE");

            Assert.Equal(0, SetData.ABPAUF.Rows.Count);
            Assert.Equal(0, SetData.FSSTAMM.Rows.Count);
        }

        [Fact]
        public void LoadABPOS_GivesOnlyTheOrdersPositionsInOrder()
        {
            SETINTEXDB SetData = LoadABPOS();

            Assert.Equal(2, SetData.ABPOS.Rows.Count);
            Assert.Equal("001", SetData.ABPOS.Rows[0]["ABPAUFPOS"]);
            Assert.Equal("002", SetData.ABPOS.Rows[1]["ABPAUFPOS"]);
            Assert.All(SetData.ABPOS.Rows.Cast<DataRow>(), r => Assert.Equal("000001", r["ABPAUFLFD"]));
        }

        [Fact]
        public void LoadData_GivesOnlyThePositionsMaterialAndFinishing()
        {
            SETINTEXDB SetProd = new SETINTEXDB();
            // Position 000001/001, the first of order 000001.
            SetProd.Merge(data.LoadData(LoadABPOS().ABPOS.Rows[0]));

            Assert.Equal("W1", Assert.Single(SetProd.WDECK.Rows.Cast<DataRow>())["WDART"]);
            Assert.Equal("F1", Assert.Single(SetProd.FDECK.Rows.Cast<DataRow>())["FDART"]);
        }

        [Fact]
        public void AB2FB_BooksEveryLoadedPositionAndLeavesOtherOrders()
        {
            SETINTEXDB SetData = LoadABPOS();
            // As cmdNewEntry_Click edits them, with the quantity entered in the grid.
            foreach (DataRow Row in SetData.ABPOS.Rows)
            {
                Row["ABPZLO"] = "LO1";
                Row["ABPZLB"] = "LB1";
                Row["ABPVFAUFLFD"] = "PAL1";
                Row["ABPAENDBEN"] = "ITX";
                Row["ABPAENDDAT"] = data.date;
                Row["ABPKPROGRP"] = SetData.FSSTAMM.Rows[0]["FSPROGRP"];
                Row["ABPKARTGRP"] = SetData.FSSTAMM.Rows[0]["FSARTGRP"];
                // AB2FB adds 1.98 * 100 = 198 hundredths, so 9800 becomes 9998.
                Row["ABPEAKG"] = 1.98m;
            }
            SetData.ABPOS.Rows[0]["ABPERLKZ"] = "J";
            SetData.ABPOS.Rows[0]["ABPERLDAT"] = data.date;
            SETINTEXDB SetProd = new SETINTEXDB();
            // Merge finds SetProd's ABPOS table by name and takes its columns from the loaded
            // rows, so every :NAME in the UPDATE has a column to read.
            SetProd.Merge((DataTable)SetData.ABPOS);

            data.AB2FB(SetProd);
            // Booked again once the positions are loaded anew: the received quantity is not added twice.
            SetProd.Clear();
            SetProd.Merge((DataTable)LoadABPOS().ABPOS);
            // The reloaded rows carry ABPEAKG 0, so this second update adds 0 and rewrites the
            // same values.
            data.AB2FB(SetProd);

            DataTable booked = LoadABPOS().ABPOS;
            foreach (DataRow Row in booked.Rows)
            {
                Assert.Equal("LO1|LB1|PAL1|ITX|P1|G1|" + data.date, string.Join("|", Row["ABPZLO"], Row["ABPZLB"],
                    Row["ABPVFAUFLFD"], Row["ABPAENDBEN"], Row["ABPKPROGRP"], Row["ABPKARTGRP"], Row["ABPAENDDAT"]));
                Assert.Equal(0m, Row["ABPEAKG"]);
            }
            Assert.Equal(9998m, booked.Rows[0]["ABPEALFM"]);
            Assert.Equal("J", booked.Rows[0]["ABPERLKZ"]);
            Assert.Equal(data.date, booked.Rows[0]["ABPERLDAT"]);
            // Only the first row was flagged; the second keeps the N it was loaded with and
            // written back with.
            Assert.Equal("N", booked.Rows[1]["ABPERLKZ"]);

            SETINTEXDB other = ABPLoad("ART1");
            // Rows[1] is order 000002, which AB2FB never saw because only order 000001's positions
            // were merged into SetProd.
            DataRow untouched = data.LoadABPOS(other.ABPAUF.Rows[1]).Tables[0].Rows[0];
            Assert.Equal(9800m, untouched["ABPEALFM"]);
            Assert.Equal(DBNull.Value, untouched["ABPZLO"]);
        }

        [Fact]
        public void AB2FB_SetWithoutRows_ChangesNothing()
        {
            // RefreshFile, when the document is first shown, before any article is loaded.
            SETINTEXDB SetData = new SETINTEXDB();
            SETINTEXDB SetProd = new SETINTEXDB();
            // Merging an empty table leaves AB2FB's loop nothing to run, so no UPDATE reaches the
            // database.
            SetProd.Merge((DataTable)SetData.ABPOS);

            data.AB2FB(SetProd);

            Assert.All(LoadABPOS().ABPOS.Rows.Cast<DataRow>(), r => Assert.Equal(9800m, r["ABPEALFM"]));
        }
    }
}
