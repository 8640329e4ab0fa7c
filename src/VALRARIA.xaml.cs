/*
 * Runs a WPF form that looks up order positions for an article, stamps them with the entered
 * values and completion flags, and hands them to the data helper's AB2FB. SetUp must run before
 * the window loads, because it takes the connection, proxy and user from the parameter dictionary
 * and builds the VALRARIAData helper that every later step calls. Data moves through three
 * resource datasets: SetEnv holds environment data, SetData holds the orders (ABPAUF) and
 * positions (ABPOS) behind the views, and SetProd is the working copy passed to AB2FB. Choosing an
 * order loads its positions, and moving the current position reloads SetProd and refilters the
 * WDECK and FDECK grids to that position.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Components.UserControls;
using INTEX.Report;

namespace WPFExcelReport
{
    public partial class VALRARIA : DocumentBase
    {
       #region Members
        
        public System.Data.OracleClient.OracleConnection OracleDB;
        public IntexReptServBLClient proxy;

        
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        /// <summary>
        /// Helper for every load and write in this form; it is null until SetUp runs.
        /// </summary>
        private VALRARIAData m_Data = null;
        private VALRARIAData m_DataX = null;
        public DataSet dsParamaters;
        private VALRARIAReport m_rpt = null;

        /// <summary>
        /// Mirrors the quantity text box; txtQty_KeyUp clears it through this setter after moving
        /// to the next position.
        /// </summary>
        public string Qty
        {
            set { txtQty.Text = value; }
            get { return txtQty.Text;}
        }

        /// <summary>
        /// LO, LB and LP are read-only text box values that cmdNewEntry_Click writes into ABPZLO,
        /// ABPZLB and ABPVFAUFLFD of every position.
        /// </summary>
        public string LO
        {
            get { return txtLO.Text; }
        }

        public string LB
        {
            get { return txtLB.Text; }
        }

        public string LP
        {
            get { return txtLP.Text; }
        }

            
        #endregion


       #region  "SetViewer"

       /// <summary>
       /// Each dataset is looked up by resource key on every access, so callers always work on the
       /// instance defined in the resources; TryFindResource returns null when the key is missing.
       /// </summary>
       public INTEX.DataBase.SETINTEXDB SetEnv
       {
           get
           {
               return (INTEX.DataBase.SETINTEXDB)this.TryFindResource("SetEnv");
           }
       }

       public INTEX.DataBase.SETINTEXDB SetData
       {
           get
           {
               return (INTEX.DataBase.SETINTEXDB)this.TryFindResource("SetData");
           }
       }
        
       public INTEX.DataBase.SETINTEXDB SetProd
       {
           get
           {
               return (INTEX.DataBase.SETINTEXDB)this.TryFindResource("SetProd");
           }
       }
        #endregion

        /// <summary>
        /// Guards Window_Loaded, since the Loaded event can fire again when the control is re-added
        /// to the visual tree.
        /// </summary>
        bool IsLoaded = false;
        DataRow LastRow = null;
        DataSet SetMap = null;

        /// <summary>
        /// Fixed client key written into ABPMANDANT of the search row in cmdLoad_Click.
        /// </summary>
        private string Mandant = "00";
        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();
        private DataTable tbUser = null;
        private bool IsSaved = false;
        private string user = "";

        public VALRARIA()
        {
            InitializeComponent();

            this.Name = "生产入库";
        }

        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            // Set before base.SetUp so the base class sees the flag when it processes the
            // dictionary.
            dicParamater["blBuildCellMastrix"] = false;
            
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;
            // These casts throw if a key is missing or holds another type, so the caller must
            // supply OracleDB, proxy, USERRIGHT and User.
            OracleDB = (System.Data.OracleClient.OracleConnection)dicParamater["OracleDB"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            tbUser = (DataTable)dicParamater["USERRIGHT"];
            user = (string)dicParamater["User"];
            m_Data = new VALRARIAData(OracleDB, proxy, "        ");
            m_Data.UserID = user;
            ReSetEnv();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsLoaded == true) return;
                IsLoaded = true;
              
                // Subscribed once here so every change of the current position reloads SetProd and
                // the grid filters.
                vwABPOS.View.CurrentChanged += new EventHandler(vwABPOS_CurrentChanged);
                // Prefills the article search box with a default article number.
                txtABPART.Text = "24106090095";
                EventDispatcher.Instance.OnMessage += new EventHandler<MessageEventArgs>(_LogExplorerDock.OnMessage);
                // Directory.GetFiles throws if either folder is missing; the catch below logs that
                // instead of letting it escape.
                RefreshFile();
            }

            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        void vwABPOS_CurrentChanged(object sender, EventArgs e)
        {
            // FilterWD and FilterFD index into dwABPOS, so without this guard an empty or
            // unselected position list would throw.
            if (dwABPOS == null) return;

          DataSet tbABP = m_Data.LoadData(dwABPOS);

          // Clearing first makes SetProd hold only the current position's data rather than adding
          // to the previous position's rows.
          SetProd.Clear();
          SetProd.Merge(tbABP);

          FilterWD();
          FilterFD();
        }

        public void ReSetEnv()
        {
            try
            {
                DataSet ds = m_Data.LoadEnv();
                
                SetEnv.Clear();
                SetEnv.Merge(ds);
                
           }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }



       CollectionViewSource vwABPOS
       {
           get
           {
               return (CollectionViewSource)this.TryFindResource("vwABPOS");
           }
       }

       /// <summary>
       /// Returns null when there is no view, no current item, or when ABPOS is empty, because a
       /// view can still report a current item right after its table is cleared.
       /// </summary>
       DataRow dwABPOS 
       { 
           get
           {
               if (vwABPOS.View == null) return null;
               if (SetData.ABPOS.Rows.Count == 0) return null;
               if (vwABPOS.View.CurrentItem == null) return null;
               return ((DataRowView)vwABPOS.View.CurrentItem).Row;
           }
       }

       /// <summary>
       /// The grid's default view is cast to BindingListCollectionView, which is what a DataView
       /// source yields; its CustomFilter takes DataView RowFilter syntax.
       /// </summary>
       BindingListCollectionView cvWDECK
       {
           get
           {
               return (BindingListCollectionView)CollectionViewSource.GetDefaultView(dlgWDECK.ItemsSource);
           }
       }

       BindingListCollectionView cvFDECK
       {
           get
           {
               return (BindingListCollectionView)CollectionViewSource.GetDefaultView(dlgFDECK.ItemsSource);
           }
       }



       CollectionViewSource vwABPAUF
       {
           get
           {
               return (CollectionViewSource)this.TryFindResource("vwABPAUF");
           }
       }

       DataRow dwABPAUF
       {
           get
           {
               if (vwABPAUF.View == null) return null;
               if (vwABPAUF.View.CurrentItem == null) return null;
               return ((DataRowView)vwABPAUF.View.CurrentItem).Row;
           }
       }

       CollectionViewSource vwLIEFDAT
       {
           get
           {
               return (CollectionViewSource)this.TryFindResource("vwLIEFDAT");
           }
       }

       DataRow dwLIEFDAT
       {
           get
           {
               if (vwLIEFDAT.View == null) return null;
               if (vwLIEFDAT.View.CurrentItem == null) return null;
               return ((DataRowView)vwLIEFDAT.View.CurrentItem).Row;
           }
       }

       CollectionViewSource vwFSSTAMM
       {
           get
           {
               return (CollectionViewSource)this.TryFindResource("vwFSSTAMM");
           }
       }

       DataRow dwFSSTAMM
       {
           get
           {
               if (vwFSSTAMM.View == null) return null;
               if (vwFSSTAMM.View.CurrentItem == null) return null;
               return ((DataRowView)vwFSSTAMM.View.CurrentItem).Row;
           }
       }

       /// <summary>
       /// Builds a RowFilter that shows only work rows of the current position; for keys A1, 001
       /// and 002 it gives WDAUFKRS='A1' AND WDAUFLFD ='001' AND WDAUFPOS='002'.
       /// </summary>
       private void FilterWD()
       {
           string cFilter =
                "WDAUFKRS='" + dwABPOS["ABPAUFKRS"].ToString() + "' " +
                "AND WDAUFLFD ='" + dwABPOS["ABPAUFLFD"].ToString() + "' " +
                "AND WDAUFPOS='" + dwABPOS["ABPAUFPOS"].ToString() + "'";

           cvWDECK.CustomFilter = cFilter;
       }
       /// <summary>
       /// Same three-key filter as FilterWD, applied to the FDECK grid with its FD column names.
       /// </summary>
       private void FilterFD()
       {


           string cFilter = "FDAUFKRS='" + dwABPOS["ABPAUFKRS"].ToString() + "' " +
                "AND FDAUFLFD='" + dwABPOS["ABPAUFLFD"].ToString() + "' " +
                "AND FDAUFPOS='" + dwABPOS["ABPAUFPOS"].ToString() + "'";
           cvFDECK.CustomFilter = cFilter;
       }


        private void cmdLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // NewRow gives a row with the ABPOS schema that is never added to the table; it
                // only carries the client and article keys to ABPLoad.
                DataRow r = SetData.ABPOS.NewRow();
                r["ABPMANDANT"] = Mandant;
                r["ABPART"] = txtABPART.Text.Trim();

                DataSet tbABPOS = m_Data.ABPLoad(r);
                SetData.Clear();
                SetData.Merge(tbABPOS);

                SetProd.Clear();
                SetProd.Merge(tbABPOS);  //加载生产入库用数据集

                if (vwABPAUF.View != null)
                {
                    // Makes the first order current so its positions can be loaded.
                    vwABPAUF.View.MoveCurrentToFirst();
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        private void ABP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dwABPAUF == null) return;

            DataSet tbABPOS = m_Data.LoadABPOS(dwABPAUF);
            // Only ABPOS is cleared so the order rows stay in SetData, while positions of the
            // previously chosen order do not survive the merge.
            SetData.ABPOS.Clear(); 
            SetData.Merge(tbABPOS);
            if (vwABPOS.View != null)
            {
                vwABPOS.View.MoveCurrentToFirst();
            }

            if (vwFSSTAMM.View != null)
            {
                vwFSSTAMM.View.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Lists file names without their folder prefix from the 01Temp and 02Incoming folders, and
        /// n counts them across both.
        /// </summary>
        private void RefreshFile()
        {
            int  n = 0;
            list01.Items.Clear();
            list02.Items.Clear();

            string strPath = "C:\\IntexReport\\Data\\VALRARIA\\01Temp";
            string[] filesPath = System.IO.Directory.GetFiles(strPath);
            foreach (string FilePath in filesPath)
            {
                 list01.Items.Add(FilePath.Replace(strPath + "\\", ""));
                 n++;
            }

            strPath = "C:\\IntexReport\\Data\\VALRARIA\\02Incoming";
            filesPath = System.IO.Directory.GetFiles(strPath);
            foreach (string FilePath in filesPath)
            {
                         
                list02.Items.Add(FilePath.Replace(strPath + "\\", ""));
                n++;
            }

            // When either folder holds at least one file, the positions currently in SetData are
            // copied to SetProd and handed to AB2FB.
            if (n > 0)
            {
                SetProd.Clear();                   
                SetProd.Merge(SetData.ABPOS); //更新数量
                m_Data.AB2FB(SetProd);          
            }


        }


        private void cmdNewEntry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Emptied first so only the positions stamped below are merged in and handed to
                // AB2FB.
                SetProd.Clear();


                decimal  soll_qty, ist_qty, rest_qty;
                string erl_kz, farbe, groe;

                // Each position gets the form's values, the current user and date, and, when a
                // FSSTAMM row is selected, its product and article groups.
                foreach (DataRow Row in SetData.ABPOS.Rows)
                {
                    Row["ABPZLO"] = LO;
                    Row["ABPZLB"] = LB;
                    Row["ABPVFAUFLFD"] = LP;
                    Row["ABPAENDBEN"] = m_Data.UserID;
                    Row["ABPAENDDAT"] = m_Data.date;
             

                    if (dwFSSTAMM != null)
                    {
                        Row["ABPKPROGRP"] = dwFSSTAMM ["FSPROGRP"];
                        Row["ABPKARTGRP"] = dwFSSTAMM["FSARTGRP"];
                    }

                    // An empty quantity counts as 0, so the position is still checked and booked,
                    // with nothing added.
                    foreach (string qty in new string[] { "ABPSOLLMENGE7", "ABPEALFM", "ABPEAKG" })
                    {
                        if (Row[qty].ToString() == "") Row[qty] = 0;
                    }
                    soll_qty=System.Convert.ToDecimal(Row["ABPSOLLMENGE7"].ToString());
                    ist_qty=System.Convert.ToDecimal(Row["ABPEALFM"].ToString());
                    rest_qty=System.Convert.ToDecimal(Row["ABPEAKG"].ToString());

                    erl_kz=Row["ABPERLKZ"].ToString();

                    farbe =Row["ABPFARBE"].ToString();
                    groe=Row["ABPGROE"].ToString();

                    // Positions already flagged J skip the completion check.
                    if (erl_kz == "J")
                    {
                    }
                    else
                    {
                        // The remaining amount is the planned minus received quantity, with
                        // ABPEAKG weighted by 100; with 1000 planned, 900 received and 1 in
                        // ABPEAKG the result is 0, so the user is asked, while with 800 received
                        // it is 100 and no question appears.
                        if (soll_qty - ist_qty - rest_qty * 100 < 3)  //这里来加一个弹出框，  如果差额小于3，则进行询问 
                        {
                            // The dialog shows the planned and received quantities divided by 100;
                            // answering Yes flags the position J and stamps the completion date.
                            if (System.Windows.MessageBox.Show("本SKU:" + farbe + "-" + groe + " 计划数量" + (soll_qty/100) + "已经接收:" + (ist_qty/100) + "+" + rest_qty + "已经达到，确认则完结此单", "请确认!", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                Row["ABPERLKZ"] = "J";
                                Row["ABPERLDAT"] = m_Data.date;
                            }
 
                        }
                    }

                }


                SetProd.Merge(SetData.ABPOS); //更新数量

                // AB2FB receives the stamped positions before the view moves, because moving the
                // current position reloads SetProd.
                m_Data.AB2FB(SetProd);

               if (vwABPOS != null)
               {
                   // Moving to the next position fires vwABPOS_CurrentChanged, which refreshes
                   // SetProd and the grid filters for that position.
                   vwABPOS.View.MoveCurrentToNext();
               }


               // Empties the position list after booking, so dwABPOS returns null until positions
               // are loaded again.
               SetData.ABPOS.Clear();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            

        }




        /// <summary>
        /// Pressing Enter in the article box runs the same search as the load button.
        /// </summary>
        private void txtABPART_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                cmdLoad_Click(null, null);
            }
        }

        /// <summary>
        /// Pressing Enter in the quantity box advances to the next position, which reloads its
        /// data, and clears the box for the next entry.
        /// </summary>
        private void txtQty_KeyUp(object sender, KeyEventArgs e)
        {
            
            if (e.Key == Key.Return)
            {
                if (vwABPOS != null)
                {
                    vwABPOS.View.MoveCurrentToNext();
                    Qty = "";
                }
            }
        }
        
    }



}
