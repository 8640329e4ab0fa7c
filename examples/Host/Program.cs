// Example host: does the host program's part for VALRARIA. It hands the document its connections
// through SetUp and shows it in a window. Its argument is the report-service stand-in's database file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using INTEX.Report;
using WPFExcelReport;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["proxy"] = new IntexReptServBLClient(args[0]);
            dicParamater["USERRIGHT"] = new DataTable();
            dicParamater["User"] = Environment.UserName;

            VALRARIA document = new VALRARIA();
            document.SetUp(dicParamater);
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
