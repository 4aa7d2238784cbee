/*
 * Builds SQL text that limits workflow queries to what the current user may handle, and reads
 * pending JieDianBiaoShi values for a document. Each instance is tied to one server identifier and
 * one user identifier, both fixed at construction. The two GetDaiBanJieDianBiaoShi overloads share
 * a CProcessor_Cols that is built on first use; its ProcessorBiaoShis list supplies the allowed
 * PiHeDuiXiang values. GetTransactListQuery combines an optional UserMiJi clause with the private
 * GetTransactSQL condition, which also adds rows reachable through active DaiLi settings. Callers
 * set UserMiJi before calling GetTransactListQuery if they want the MiJi check.
 */
using System;
using System.Data;
using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.PingTaiData.SysRight;
using PRITATO.KaiFaPingTai.FormPlat.DataWork;

namespace PRITATO.KaiFaPingTai.RightModel
{
    public class CFlowRight
    {
        private string _FuWuQiBiaoShi = "";
        /// <summary>
        /// Stays -1 until the constructor sets it. The value is written straight into the SQL as
        /// the PiHeDuiXiang, DaiLiRenBiaoShi and BaoMiShenHe argument.
        /// </summary>
        private long _CurUserBiaoShi = -1;
        private string _InnerSQL = "";
        /// <summary>
        /// -1 means no MiJi restriction. GetTransactListQuery adds the MiJi clause only for values
        /// of 0 or more.
        /// </summary>
        private int _UserMiJi = -1;

        

        /// <summary>
        /// Setting this before the first GetDaiBanJieDianBiaoShi call supplies the processor list
        /// directly. If it is left null, that call builds and initializes one for the
        /// alWenZhongBiaoShi it is given. Once set, it is reused by every later call, whatever
        /// alWenZhongBiaoShi those calls pass.
        /// </summary>
        public CProcessor_Cols ColProcessor
        {
            get { return _colProcessor; }
            set { _colProcessor = value; }
        }

        public int UserMiJi
        {
            get { return _UserMiJi; }
            set { _UserMiJi = value; }
        }

        private CProcessor_Cols _colProcessor = null;

        //创建运行文件流转内存表单
        public CFlowRight(string asFuWuQiBiaoShi,long alUserBiaoShi)
        {
            _FuWuQiBiaoShi = asFuWuQiBiaoShi;
            _CurUserBiaoShi = alUserBiaoShi;

        }

        public string InnerSQL
        {
            get { return _InnerSQL; }
            set { _InnerSQL = value; }
        }

       

        #region 重要的专用函数

        //取得待办环节所有可能结点
        public string GetDaiBanJieDianBiaoShi(long alWenZhongBiaoShi,
            long alZhuGuanLianBiaoShi,string asFilter,out string asJieDianBiaoShis)
        {
            // Returns an empty string on success or the exception message on failure.
            // asJieDianBiaoShis then holds the matching JieDianBiaoShi values as a comma-separated
            // list in SheZhiRiQi order, or an empty string when no rows match or an error occurs.
            string strErr = "";
            asJieDianBiaoShis = "";
            
            CDBBase dbbase = null;
            try
            {
                // The processor collection is built only once per instance. Its ProcessorBiaoShis
                // text is placed verbatim inside the IN (...) list below, so it has to be a
                // comma-separated list of identifiers.
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(alWenZhongBiaoShi, _CurUserBiaoShi);   //有权限件
                }

                string strSQL = "Select P_PiHe_DaiBan.JieDianBiaoShi From P_PiHe_DaiBan Inner Join P_LiuZhuanZhuShuJu "
                    + "On P_PiHe_DaiBan.LiuChengShiLi = P_LiuZhuanZhuShuJu.LiuChengShiLi ";

                strSQL += " Where P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi=" + alZhuGuanLianBiaoShi.ToString()
                    + " And P_LiuZhuanZhuShuJu.ZhongLei=" + alWenZhongBiaoShi.ToString()
                    +" And ShiFouShengXiao=1 ";

                // asFilter is appended as a raw SQL predicate joined with And; an empty string
                // adds nothing.
                if (asFilter != "")
                    strSQL += " And " + asFilter;
  
                // Only rows whose LiuZhuanZhuangTai is 0 or 3 and whose PiHeDuiXiang appears in
                // the processor list are returned.
                strSQL += " And P_PiHe_DaiBan.LiuZhuanZhuangTai in(0,3) And ( "
                    + "PiHeDuiXiang in (" + _colProcessor.ProcessorBiaoShis + ")";

                strSQL += ")";

                strSQL += " Order by SheZhiRiQi";

                dbbase = new CDBBase(_FuWuQiBiaoShi);
                dbbase.DataAccessManage.Open();
                IDataReader rData = dbbase.DataAccessManage.ExecuteReader(strSQL);
                while (rData.Read())
                {
                    // Each value is prefixed with a comma and the leading comma is trimmed
                    // afterwards. For example, rows 5 and 7 give ",5,7", which becomes "5,7".
                    asJieDianBiaoShis += "," + rData["JieDianBiaoShi"].ToString();
                }
                rData = null;
                // On success the connection is closed and the object cleared; the catch path only
                // calls Clear.
                dbbase.DataAccessManage.Close();
                dbbase.Clear();
                dbbase = null;

                asJieDianBiaoShis = asJieDianBiaoShis.Trim(',');
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                // On failure the partly built list is discarded, so callers get either a full list
                // or an empty string.
                asJieDianBiaoShis = "";
                if (dbbase != null) dbbase.Clear();
            }
            return strErr;
        }

        //取得待办环节所有可能结点,返回环节,结点,判核标识
        public string GetDaiBanJieDianBiaoShi(long alWenZhongBiaoShi, long alLiuChengShiLi,
            out string asPiHeHangBiaoShis, out string asJieDianBiaoShis, out string asHuanJieBiaoShis)
        {
            // Reports errors the same way as the other overload, but filters by a single
            // LiuChengShiLi and fills three lists built row by row. The n-th entry of each list
            // therefore comes from the same P_PiHe_DaiBan row.
            string strErr = "";
            asJieDianBiaoShis = "";
            asHuanJieBiaoShis = "";
            asPiHeHangBiaoShis = "";
            CDBBase dbbase = null;
            try
            {
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(alWenZhongBiaoShi, _CurUserBiaoShi);   //有权限件
                }

                // No join is needed here because LiuChengShiLi is read from P_PiHe_DaiBan itself,
                // and this overload takes no extra filter argument.
                string strSQL = "Select HangBiaoShi,JieDianBiaoShi,HuanJieBiaoShi From P_PiHe_DaiBan "
                    + " Where LiuChengShiLi=" + alLiuChengShiLi.ToString()
                    + "  And ShiFouShengXiao=1 ";

                strSQL += " And LiuZhuanZhuangTai in(0,3) And ( "
                    + "PiHeDuiXiang in (" + _colProcessor.ProcessorBiaoShis + ")";

                strSQL += ")";

                strSQL += " Order by SheZhiRiQi";

                dbbase = new CDBBase(_FuWuQiBiaoShi);
                dbbase.DataAccessManage.Open();
                IDataReader rData = dbbase.DataAccessManage.ExecuteReader(strSQL);
                while (rData.Read())
                {
                    asJieDianBiaoShis += "," + rData["JieDianBiaoShi"].ToString();
                    asHuanJieBiaoShis += "," + rData["HuanJieBiaoShi"].ToString();
                    asPiHeHangBiaoShis += "," + rData["HangBiaoShi"].ToString();
                }
                rData = null;
                dbbase.DataAccessManage.Close();
                dbbase.Clear();
                dbbase = null;
                // Trim only strips the outer commas, so the three lists stay aligned by position.
                asJieDianBiaoShis = asJieDianBiaoShis.Trim(',');
                asHuanJieBiaoShis = asHuanJieBiaoShis.Trim(',');
                asPiHeHangBiaoShis = asPiHeHangBiaoShis.Trim(',');
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                asJieDianBiaoShis = "";
                asHuanJieBiaoShis = "";
                asPiHeHangBiaoShis = "";
                if (dbbase != null) dbbase.Clear();
            }
            return strErr;
        }

        //得到有权限的待办文件所用的sql语句
        public string GetTransactListQuery(TransactType aeTransType,string asTableName,out string strListQuerySQL)
        {
            // The default " and 1=2 " matches nothing. On any failure the caller's query therefore
            // returns no rows rather than an unfiltered set.
            string strErr = "";
            strListQuerySQL = " and 1=2 ";
            try
            {
                string strSQL = "";

                // With UserMiJi 2 and user 15 this produces " AND ( P_LiuZhuanZhuShuJu.MiJi<=2 OR
                // dbo.BaoMiShenHe(15,
                // P_LiuZhuanZhuShuJu.ZhongLei,P_LiuZhuanZhuShuJu.WenZhongShiLi)>0 ) ". A row
                // passes if its MiJi is at or below the user's value or if the database function
                // returns a positive result.
                if (_UserMiJi > -1)
                {
                    strSQL =
                        string.Format(
                        " AND ( P_LiuZhuanZhuShuJu.MiJi<={0} OR dbo.BaoMiShenHe({1}, P_LiuZhuanZhuShuJu.ZhongLei,P_LiuZhuanZhuShuJu.WenZhongShiLi)>0 ) ",
                        _UserMiJi,
                        _CurUserBiaoShi);
                }

                // Every fragment starts with And, so the result is meant to be appended to an
                // existing WHERE clause. That query has to include P_LiuZhuanZhuShuJu and the
                // table named by asTableName.
                strSQL += " And " + GetTransactSQL(aeTransType, asTableName);

                strListQuerySQL = strSQL;
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                strListQuerySQL = " And 1=2 ";
            }
            return strErr;
        }

        //得到文件更新流转时候的附加过滤条件
        private string GetTransactSQL(TransactType aeTransType,
            string asTableName)
        {
            // Three brackets are opened: the outer one in the next line, one at the end of each
            // switch branch, and one before the PiHeDuiXiang match. The three closing brackets at
            // the end of the method match them.
            string strSQL = "";
            strSQL = " ( " + asTableName + ".ShiFouShengXiao=1 And P_LiuZhuanZhuShuJu.JiLuZhuangTai=0 And ";
            switch (aeTransType)
            {
                // The step-based cases differ only in the LiuZhuanZhuangTai value and in whether
                // the step instance's QiYongYueDu is 1 or is 0/null. This splits rows between the
                // two kinds of step.
                case TransactType.WaitTransact:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.WaitReceive + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi"+
                        " And (P_PiHe_HuanJieShiLi.QiYongYueDu=0 Or P_PiHe_HuanJieShiLi.QiYongYueDu Is Null) " +
                        " ) And (";
                    break;

                case TransactType.WaitRead:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.WaitReceive + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi"+
                        " And P_PiHe_HuanJieShiLi.QiYongYueDu=1 " +
                        " ) And (";
                    break;
                    
                case TransactType.NewCommentTip:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai = " + (int)DealStatus.Sended + " And " +
                        asTableName + ".XinYiJianShiFouTiXing=1 ";
                        strSQL += " And (";
                    break;

                case TransactType.InTransact:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.InProcess + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And (P_PiHe_HuanJieShiLi.QiYongYueDu=0 Or P_PiHe_HuanJieShiLi.QiYongYueDu Is Null) " +
                        " ) And (";
                    break;

                case TransactType.ReadOver:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.Sended + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And P_PiHe_HuanJieShiLi.QiYongYueDu=1 " +
                        " ) And (";
                    break;

                case TransactType.TransactOver:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.Sended + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And (P_PiHe_HuanJieShiLi.QiYongYueDu=0 Or P_PiHe_HuanJieShiLi.QiYongYueDu Is Null) " +
                        " ) And (";
                    break;

                case TransactType.inReading:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.InProcess + " And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And P_PiHe_HuanJieShiLi.QiYongYueDu=1 " +
                        " ) And (";
                    break;

                // This case, TransactOverAndReadOver, WaitTransactAndWaitRead and AllWaitAndIn
                // have no QiYongYueDu subquery, so rows of both kinds of step pass.
                // WaitReadAndInReading and WaitTransactAndInTransact instead widen the status to
                // two values but keep one subquery.
                case TransactType.InTransactAndInReading:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.InProcess + " And (";
                    break;

                case TransactType.TransactOverAndReadOver:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.Sended + " And (";
                    break;

                case TransactType.WaitReadAndInReading:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai in(" + (int)DealStatus.WaitReceive +
                        "," + (int)DealStatus.InProcess + ") And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And P_PiHe_HuanJieShiLi.QiYongYueDu=1 " +
                        " ) And (";
                    break;

                case TransactType.WaitTransactAndInTransact:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai in(" + (int)DealStatus.WaitReceive +
                        "," + (int)DealStatus.InProcess + ") And ";
                    strSQL = strSQL + asTableName +
                        ".HuanJieBiaoShi In (Select HuanJieBiaoShi From P_PiHe_HuanJieShiLi " +
                        " Where P_PiHe_HuanJieShiLi.ShiLiBiaoShi=" + asTableName + ".LiuChengShiLi" +
                        " And (P_PiHe_HuanJieShiLi.QiYongYueDu=0 Or P_PiHe_HuanJieShiLi.QiYongYueDu Is Null) " +
                        " ) And (";
                    break;

                case TransactType.WaitTransactAndWaitRead:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai =" + (int)DealStatus.WaitReceive + " And (";
                    break;

                case TransactType.AllWaitAndIn:
                    strSQL = strSQL + asTableName + ".LiuZhuanZhuangTai in(" + (int)DealStatus.WaitReceive +
                        "," + (int)DealStatus.InProcess + ") And ( ";
                    break;


                // Applies no status or step filter, only the common checks and the user group.
                case TransactType.No:
                    strSQL += "(";
                    break;
            }
            // A row always matches when its PiHeDuiXiang equals the current user's identifier. The
            // branches below OR further matches into the same group.
            strSQL = strSQL + "( " + asTableName + ".PiHeDuiXiang=" + _CurUserBiaoShi.ToString();

            // For the finished lists, the user also sees rows where they are recorded as
            // DaiLiRenBiaoShi, with no check of the DaiLi setting's time period.
            if (aeTransType == TransactType.TransactOver
                || aeTransType == TransactType.ReadOver
                || aeTransType == TransactType.TransactOverAndReadOver)
            {
                strSQL = strSQL + " Or (" + asTableName + ".DaiLiRenBiaoShi = " + _CurUserBiaoShi.ToString() + " )";
            }
            else
            {
                //取得有效的代理设置
                CDaiLi_Cols colDaiLi = new CDaiLi_Cols(_FuWuQiBiaoShi);
                // Loads only DaiLi settings where the current user is DaiLiRenBiaoShi and the
                // database clock falls between the start and end times.
                string filter = " DaiLiRenBiaoShi=" + _CurUserBiaoShi.ToString() +
                    " And  getdate()>=DaiLiKaiShiShiJian And getdate()<=DaiLiJieShuShiJian ";
                // Sorting by WenJianZhongLei puts settings of the same type next to each other,
                // which the grouping loop depends on.
                string order = "WenJianZhongLei Asc";
                colDaiLi.Init(filter, order);

                if (colDaiLi.Count > 0)
                {
                    string curTp = colDaiLi.Item(0).WenJianZhongLei.ToString();
                    string curTpUser = colDaiLi.Item(0).SheZhiRenBiaoShi.ToString();

                    // A single setting yields one clause for its type and its SheZhiRenBiaoShi.
                    if (colDaiLi.Count == 1)
                    {
                        strSQL = strSQL + " Or ( P_LiuZhuanZhuShuJu.ZhongLei=" + curTp + " And " +
                            asTableName + ".PiHeduixiang in (" + curTpUser + ") )";
                    }
                    else
                    {
                        bool ifAdd = false;
                        // Adjacent rows with the same type collect their SheZhiRenBiaoShi values,
                        // and a change of type writes a clause. For rows (A,u1),(A,u2),(B,u3): at
                        // i=1 the list grows to "u1,u2"; at i=2 the code writes A with "u1,u2",
                        // switches to B and writes B with "u3". ifAdd is then left true, so
                        // nothing more is written.
                        for (int i = 1; i < colDaiLi.Count; i++)
                        {
                            if (curTp != colDaiLi.Item(i).WenJianZhongLei.ToString())
                            {
                                if (ifAdd == false)
                                    strSQL = strSQL + " Or ( P_LiuZhuanZhuShuJu.ZhongLei=" + curTp + " And " +
                                        asTableName + ".PiHeduixiang in (" + curTpUser + ") )";
                                ifAdd = true;
                                curTp = colDaiLi.Item(i).WenJianZhongLei.ToString();
                                curTpUser = colDaiLi.Item(i).SheZhiRenBiaoShi.ToString();

                                strSQL = strSQL + " Or ( P_LiuZhuanZhuShuJu.ZhongLei=" + curTp + " And " +
                                                asTableName + ".PiHeduixiang in (" + curTpUser + ") )";
                            }
                            else
                            {
                                // Setting ifAdd to false marks that the current type's list has
                                // grown since it was last written. It must then be written again
                                // at the next type change or after the loop.
                                curTpUser = curTpUser + "," + colDaiLi.Item(i).SheZhiRenBiaoShi.ToString();
                                ifAdd = false;
                            }
                        }
                        // Writes the last group if it has not yet been written with its full list.
                        // Because the clauses are ORed, writing a type again with a longer list
                        // does not change which rows match.
                        if (ifAdd == false)
                            strSQL = strSQL + " Or ( P_LiuZhuanZhuShuJu.ZhongLei=" + curTp + " And " +
                                        asTableName + ".PiHeduixiang in (" + curTpUser + ") )";

                    }
                }
            }

            strSQL += ")";
            strSQL += "))";

            return strSQL;
        }

        #endregion
    }
}
