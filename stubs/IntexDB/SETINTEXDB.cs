// Stand-in for the host program's IntexDB assembly: its typed data set. It holds the tables that
// VALRARIA binds by name; their columns arrive with the data merged into them.
using System.Data;

namespace INTEX.DataBase
{
    public class SETINTEXDB : DataSet
    {
        public SETINTEXDB()
        {
            foreach (string name in new[] { "ABPAUF", "ABPOS", "LIEFDAT", "FSSTAMM", "WDECK", "FDECK" })
            {
                Tables.Add(name);
            }
            // cmdLoad_Click sets these on a new row before any data is merged.
            ABPOS.Columns.Add("ABPMANDANT");
            ABPOS.Columns.Add("ABPART");
        }

        public DataTable ABPAUF { get { return Tables["ABPAUF"]; } }
        public DataTable ABPOS { get { return Tables["ABPOS"]; } }
        public DataTable LIEFDAT { get { return Tables["LIEFDAT"]; } }
        public DataTable FSSTAMM { get { return Tables["FSSTAMM"]; } }
        public DataTable WDECK { get { return Tables["WDECK"]; } }
        public DataTable FDECK { get { return Tables["FDECK"]; } }
    }
}
