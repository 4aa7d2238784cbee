/*
 * Decides what the current user may do with one WenZhong's data: which list rows are visible,
 * which list and form buttons, tabs and fields are enabled, and which document and attachment
 * actions are allowed. Most entry points lazily build the shared _colProcessor from the server,
 * WenZhong and user identifiers, then check its rows for the IsBusyTemplateAdmin flag,
 * BusyTemplateRightIndex strings, department lists and per-row CModuleRight role counts. Flow-step
 * rules read the CFlowData taken from the current CDataWork. Two private Process methods decode
 * the numeric right type shared by the Load methods. Results come back as booleans, as flags
 * written onto passed objects, or as SQL filter text, with errors as message strings.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.PingTaiData.WenZhong;
using PRITATO.KaiFaPingTai.FormPlat.DataWork;
using PRITATO.KaiFaPingTai.PingTaiData.InstData;
using PRITATO.KaiFaPingTai.PingTaiData.YeWu;

namespace PRITATO.KaiFaPingTai.RightModel
{
    /// <summary>
    /// 应用权限类：负责检查用户在表单中操作，列表中的操作，文档中的操作是否具有相应权限
    /// </summary>
    public class CAppRights
    {
        //当前数据操作实例
        public CDataWork CurDataWork
        {
            // Setting the data work also copies its FlowData into _FlowData when both are
            // non-null; a null value, or a data work without FlowData, leaves the previous
            // _FlowData in place. Methods that assign the _CurDataWork field directly skip this
            // copy.
            get { return _CurDataWork; }
            set { _CurDataWork = value; 
                if(_CurDataWork!=null && _CurDataWork.FlowData!=null)
                    _FlowData=_CurDataWork.FlowData;
           }
        }
        //当前数据流程数据信息
        public CFlowData FlowData
        {
            get { return _FlowData; }
            set { _FlowData = value; }
        }

        /// <summary>
        /// Setting this before any check lets a caller supply a prepared processor collection. When
        /// it stays null, the first permission call creates one and runs Init with the WenZhong and
        /// user identifiers, and later calls reuse that same collection.
        /// </summary>
        public CProcessor_Cols ColProcessor
        {
            get { return _colProcessor; }
            set { _colProcessor = value; }
        }

        /// <summary>
        /// Holds the code and message of the last failure passed to WriteErrInfo; each logged error
        /// replaces the previous one.
        /// </summary>
        public CErrInfo ErrInfo
        {
            get { return _ErrInfo; }
            set { _ErrInfo = value; }
        }

        /// <summary>
        /// Keeps the SQL text last built by HasSendOrReadOverPermission; no other method in this
        /// class reads it.
        /// </summary>
        private string _InnerSQL="";
        private string _FuWuQiBiaoShi = "";
        private CErrInfo _ErrInfo = null;
        /// <summary>
        /// WriteErrInfo sets this to true just before it is tested, so every logged error is
        /// written out.
        /// </summary>
        private bool _isWriteDebug = false;
        private long _CurUserBiaoShi = -1;    //当前用户的标识
        /// <summary>
        /// -1 is the unset value here; LoadDocPermission and LoadAttachsPermission refuse to work
        /// when this identifier and their instance argument are both -1.
        /// </summary>
        private long _WenZhongBiaoShi = -1;    //当前文种的标识
        /// <summary>
        /// A MiJi of -1 turns off the classification condition in both GetListFilterSQL overloads;
        /// any other value filters out rows whose MiJi is higher.
        /// </summary>
        private long _CurUserMiJi = -1;  //当前用户的密级
        private CDataWork _CurDataWork = null;
        private CFlowData _FlowData = null;
        /// <summary>
        /// Resolved once and reused by the list filters and the edit and delete checks. It is taken
        /// from the data work's BusyData when present, otherwise created here and opened by
        /// WenZhong identifier while its HangBiaoShi is still -1.
        /// </summary>
        private CYeWuLeiXing _objYeWuLeiXing = null;    //主业务数据对应的表
        /// <summary>
        /// Cache of the main-table row examined by HasFormEditPermission and
        /// HasFormDeletePermission; it is reloaded only when the requested row identifier differs
        /// from its HangBiaoShi.
        /// </summary>
        private CMainSysData _MainSysData = null;  //主数据表中的系统数据
        /// <summary>
        /// Once set, this table name is reused by later edit and delete checks that pass an empty
        /// name.
        /// </summary>
        private string _MainTableName = "";   //主数据表的名字
        private CProcessor_Cols _colProcessor = null;


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="asFuWuQiBiaoShi">服务器标识</param>
        public CAppRights(string asFuWuQiBiaoShi, long alUserBiaoShi, long alWenZhongBiaoShi, long alUserMiJi)
        {
            // The constructor only stores identifiers; nothing is read from the database until a
            // permission method first needs the processor collection.
            _FuWuQiBiaoShi = asFuWuQiBiaoShi;
            _CurUserBiaoShi = alUserBiaoShi;
            _CurUserMiJi = alUserMiJi;
            _WenZhongBiaoShi = alWenZhongBiaoShi;
            _ErrInfo = new CErrInfo();
        }

        /// <summary>
        /// 方法说明：检查当前用户是否是业务管理员
        /// </summary>
        /// <returns></returns>
        public bool isIncludeBusyTemplateAdmin()
        {
            //---------------------------------------返回值说明---------------------------------------
            bool vReturnResult = false;//函数返回值

            //---------------------------------------业务逻辑处理---------------------------------------
            int ivI=0;//循环用
            CProcessor orow;//一行数据
            // Lazy creation shared by most methods: the collection is built once per instance. The
            // string returned by Init is not examined here, so a failed Init shows up only as an
            // empty or partial collection.
            if(_colProcessor==null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
            }//if

            //循环检查
            for(ivI=0;ivI<_colProcessor.Count;ivI++)
            {
                orow=_colProcessor.Item(ivI);//取出第ivI行
                if(orow!=null)
                {
                    // Returns at the first row flagged as admin. Null rows are skipped, and an
                    // empty collection yields false.
                    if(orow.IsBusyTemplateAdmin==true)//判断是否是业务管理员
                    {
                        vReturnResult=true;
                        return vReturnResult;
                    }//if
                }//if
            }//for
            return vReturnResult;
        }//isIncludeBusyTemplateAdmin

        /// <summary>
        /// 方法说明：取所有业务模板权限的索引列表
        ///            每个业务模板权限用分号";"隔开
        /// </summary>
        /// <returns></returns>
        public string GetAllBusyTemplateRightIndexs()
        {
            //---------------------------------------返回值说明---------------------------------------
            string vReturnResult="";//函数返回值

            //---------------------------------------业务逻辑处理---------------------------------------
            int ivI=0;//循环用
            CProcessor orow;//一行数据

            if(_colProcessor==null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }//if

            // Example: rows carrying "3;5", an empty string and "7" produce "3;5;7". Null and
            // empty indexes are skipped, so no doubled separators appear.
            for(ivI=0;ivI<_colProcessor.Count;ivI++)
            {
                orow=_colProcessor.Item(ivI);//取出第ivI行
                if(orow!=null)
                {
                    if(orow.BusyTemplateRightIndex!=null && orow.BusyTemplateRightIndex!="")
                    {
                        if(vReturnResult=="")//是第一个的时候
                        {
                            vReturnResult=orow.BusyTemplateRightIndex;
                        }
                        else
                        {
                            vReturnResult=vReturnResult+";" + orow.BusyTemplateRightIndex;
                        }//if
                    }//if
                }//if
            }//for
            return vReturnResult;
        }//GetAllBusyTemplateRightIndexs

        /// <summary>
        /// 方法说明：检查用户对列表中的按钮是否有权限
        /// </summary>
        /// <param name="aiRightType">权限类型</param>
        /// <param name="asFlowSteps">流程步骤,多个中间用分号";"隔开</param>
        /// <param name="asRightRoles">权限角色，多个中间用逗号","隔开</param>
        public bool HasListButtonPermission(int aiRightType,
            string asFlowSteps, string asRightRoles)
        {
            // Any positive result counts as permitted.
            int viResult = ProcessListButtonWritePermission(aiRightType,
                asFlowSteps, asRightRoles);

            if (viResult > 0) return true;
            else return false;
        }//HasListButtonPermission

        /// <summary>
        /// 方法说明：检查用户对列表中的按钮是否有权限
        /// </summary>
        /// <param name="aiRightType">权限类型</param>
        /// <param name="asFlowSteps">流程步骤,多个中间用分号";"隔开</param>
        /// <param name="asRightRoles">权限角色，多个中间用逗号","隔开</param>
        /// <returns>返回1表示当前用户有对该权权限的操作；0表示当前用户没有该值限的操作</returns>
        private int ProcessListButtonWritePermission(int aiRightType,
            string asFlowSteps, string asRightRoles)
        {
            //---------------------------------------返回值说明---------------------------------------
            int viResult = 0;    //返回值
            //返回值说明：
            //0 无权限，不能操作
            //1 有权限，可以操作

            //---------------------------------------业务逻辑处理---------------------------------------
            string vsFlowSteps = "";    //流程步骤权限
            string vsRightRoles = "";   //角色权限
            int ivI;

            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }//if


            //去掉前后的分号
            vsFlowSteps = asFlowSteps.Replace("；", ";").Replace("，", ";").Replace(",", ";");
            // Full-width semicolons and both kinds of comma become ';', then outer separators are
            // trimmed. For example, "；3，5," turns into "3;5".
            vsFlowSteps = vsFlowSteps.Trim(';');

            //去掉前后的逗号
            vsRightRoles = asRightRoles.Replace("；", ",").Replace("，", ",").Replace("，", ",");
            // Role lists are normalized to commas the same way. For example, "；7；8" becomes "7,8"
            // before it is passed to GetRightCount.
            vsRightRoles = vsRightRoles.Trim(',');

            // With no processor rows the result stays 0. Even type 0 grants nothing here, unlike
            // the form checks, which grant type 0 without looking at the collection.
            if (_colProcessor != null && _colProcessor.Count > 0)
            {
                switch (aiRightType)
                {
                    #region 0 初始全
                    // Type 0 grants as soon as the user has at least one processor row.
                    case 0:
                        viResult = 1;
                        break;
                    #endregion
                    #region 1 角色权限
                    case 1:
                        if (vsRightRoles == "")
                        {
                            viResult = 0;
                            break;
                        }
                        for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                        {
                            // Each processor row gets its own CModuleRight, created on first need
                            // and stored on the row, so later checks reuse it.
                            if (_colProcessor.Item(ivI).ModuleRight == null)
                            {
                                _colProcessor.Item(ivI).ModuleRight =
                                    new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                            }
                            // A row whose GetRightCount returns exactly 1 grants access at once.
                            // Otherwise the loop continues, and the value from the last row is
                            // what remains.
                            viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                            if (viResult == 1) return viResult;
                        }//for
                        break;
                    #endregion
                    #region 2 串行环节
                    case 2:
                        break;
                    #endregion
                    #region 3 并行环节
                    case 3:
                        break;
                    #endregion
                    #region 4 串行环节+角色权限
                    case 4:
                        break;
                    #endregion
                }
            }
            return viResult;
        }

        /// <summary>
        /// 方法说明：取列表过滤时应该用到的SQL,不考虑用户、角色、部门的组合
        /// </summary>
        /// <param name="asFilterSQL">SQL语句</param>
        /// <returns></returns>
        public string GetListFilterSQL(out string asFilterSQL)
        {
            //---------------------------------------返回值说明---------------------------------------
            string vsErrorMsg = "";//函数返回值

            //---------------------------------------业务逻辑处理---------------------------------------
            asFilterSQL = " 1=2 ";//用于为空的过滤条件，保证有记录时返回为空
            // vsAnd holds the classification condition, vsOr1 the department and person visibility
            // clauses, and vsOr2 the pending-approval subquery; they are combined at the end.
            string vsAnd = "";//需要增加的SQL
            string vsOr1 = "";//需要增加的SQL1
            string vsOr2 = "";//需要增加的SQL2
            #region 判断参数

            // Only the list filters report a failed Init: its message is returned with the filter
            // still ' 1=2 '. When the collection already existed, the error check below sees an
            // empty string.
            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                vsErrorMsg = _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
            }
            if (vsErrorMsg != "")
            {
                //出错提示
                return vsErrorMsg;
            }//if

            // With no processor rows, none of the clauses are built and the filter stays ' 1=2 ',
            // so every record is hidden.
            if (_colProcessor != null && _colProcessor.Count > 0)
            {
                CWenJianZhongLei vWenJianZhongLei = new CWenJianZhongLei(_FuWuQiBiaoShi);
                vsErrorMsg = vWenJianZhongLei.OpenData(_WenZhongBiaoShi.ToString());
                if (vsErrorMsg != "") return vsErrorMsg;   //检查操作是否成功

                // The WenZhong record supplies QiYongLiuCheng, which decides below whether the
                // pending-approval subquery is added.
                if (vWenJianZhongLei.HangBiaoShi == -1)
                {
                    //出错提示
                    vsErrorMsg = "没有标识为" + _WenZhongBiaoShi.ToString() + "的文种";
                    return vsErrorMsg;
                }//if


                //主业务数据对应的表
                if (_objYeWuLeiXing == null)
                {
                    // The business type of the loaded business data is reused when present, so the
                    // column prefixes name its YeWuZhuBiao table.
                    if (_CurDataWork != null && _CurDataWork.BusyData != null && _CurDataWork.BusyData.YeWuLeiXing != null)
                        _objYeWuLeiXing = _CurDataWork.BusyData.YeWuLeiXing;
                    else
                        _objYeWuLeiXing = new CYeWuLeiXing(_FuWuQiBiaoShi);
                }//if

                // When the type opens without an error but still has HangBiaoShi -1, an empty
                // message is returned while asFilterSQL is still ' 1=2 '.
                if (_objYeWuLeiXing.HangBiaoShi == -1)
                {
                    vsErrorMsg = _objYeWuLeiXing.OpenData(_WenZhongBiaoShi);
                    if (vsErrorMsg != "" || _objYeWuLeiXing.HangBiaoShi == -1)
                    {
                        return vsErrorMsg;
                    }//if
                }//if

                //密级主件的过滤
                if (_CurUserMiJi != -1)
                {
                    // Example: YeWuZhuBiao T and MiJi 2 give "T.MiJi<=2". This condition stays in
                    // force for the admin and public cases below.
                    vsAnd = _objYeWuLeiXing.YeWuZhuBiao + ".MiJi<=" + _CurUserMiJi.ToString();
                }//if
                int vi;
                // An admin flag on any row returns at once with only the classification condition,
                // or ' 1=1 ' when there is none. No department, person or approval clause is
                // applied.
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    if (_colProcessor.Item(vi).IsBusyTemplateAdmin == true)
                    {
                        if (vsAnd != "")
                        {
                            asFilterSQL = vsAnd;
                        }
                        else
                        {
                            asFilterSQL = " 1=1 ";
                        }
                        return vsErrorMsg;
                    }//if
                }//for
                //检查有没有存在公开文种
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    if (_colProcessor.Item(vi).BusyTemplateRightIndex != "")
                    {
                        // Both strings are wrapped in ';' so the eAll index matches only as a
                        // whole entry, not as part of a longer number. Any row holding it makes
                        // the filter the same as for an admin.
                        string vsBusyTemplateRightIndex = ";" + ColProcessor.Item(vi).BusyTemplateRightIndex + ";";
                        string vsGKBusyTemplateRightIndex = ";" + CRightIndex.eAll.ToString() + ";";
                        if (vsBusyTemplateRightIndex.IndexOf(vsGKBusyTemplateRightIndex) != -1)
                        {
                            asFilterSQL = " 1=1 ";
                            if (vsAnd != "")
                            {
                                asFilterSQL = vsAnd;
                            }
                            return vsErrorMsg;
                        }//if
                    }//if
                }//for

                string vsDeptBiaoShiS = "";//部门标识集合
                string vsRengYuanBiaoShiS = "";//人员标识集合
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    // Both lists are cleared at the start of each row, so every processor row
                    // contributes its own In clause instead of one merged list.
                    vsDeptBiaoShiS = "";
                    vsRengYuanBiaoShiS = "";
                    if (_colProcessor.Item(vi).BusyTemplateRightIndex != "")
                    {
                        string vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";

                        //按部门浏览
                        string vsDeptBusyTemplateRightIndex = ";" + CRightIndex.eDeptBrowse.ToString() + ";";
                        // Department browsing takes precedence: a row holding the
                        // department-browse index is never checked for person browsing. Its
                        // DeptAndChildDeptBiaoShis may be ';'-separated, and the semicolons are
                        // turned into commas below.
                        if (vsBusyTemplateRightIndex.IndexOf(vsDeptBusyTemplateRightIndex) > -1)
                        {
                            if (_colProcessor.Item(vi).DeptAndChildDeptBiaoShis != "")
                            {
                                if (vsDeptBiaoShiS == "")
                                {
                                    vsDeptBiaoShiS = _colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                                }
                                else
                                {
                                    vsDeptBiaoShiS = vsDeptBiaoShiS + "," + _colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                                }//if
                            }//if
                        }
                        else
                        {
                            //按人员浏览
                            string vsPersonBusyTemplateRightIndex = ";" + CRightIndex.ePersonBrowse.ToString() + ";";
                            // Person browsing adds the row's own UserBiaoShi, so visibility is
                            // limited to records whose ZhuanGaoRenBiaoShi is that user. Rows with
                            // UserBiaoShi -1 add nothing.
                            if (vsBusyTemplateRightIndex.IndexOf(vsPersonBusyTemplateRightIndex) > -1)
                            {
                                if (_colProcessor.Item(vi).UserBiaoShi != -1)
                                {
                                    if (vsRengYuanBiaoShiS == "")
                                    {
                                        vsRengYuanBiaoShiS = _colProcessor.Item(vi).UserBiaoShi.ToString();
                                    }
                                    else
                                    {
                                        vsRengYuanBiaoShiS = vsRengYuanBiaoShiS + "," + _colProcessor.Item(vi).UserBiaoShi.ToString();
                                    }
                                }//if
                            }
                        }
                    }

                    if (vsDeptBiaoShiS != "")
                    {
                        // Example: "4;5" becomes "4,5", giving " (T.ZhuanWenDanWeiBiaoShi In
                        // (4,5)) ". A second row with "8" appends " Or (T.ZhuanWenDanWeiBiaoShi In
                        // (8)) ".
                        vsDeptBiaoShiS = vsDeptBiaoShiS.Replace(";", ",");
                        if (vsOr1 == "")
                        {
                            vsOr1 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In ("
                                + vsDeptBiaoShiS + ")) ";
                        }
                        else
                        {
                            // Clauses from separate processor rows are joined with Or, so a row
                            // that satisfies any row's department or person condition is seen.
                            vsOr1 = vsOr1 + " Or (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In ("
                                + vsDeptBiaoShiS + ")) ";
                        }
                    }//if
                    // Person clauses share vsOr1 with the department clauses, so a record passes
                    // if it matches any row's department or person condition.
                    if (vsRengYuanBiaoShiS != "")
                    {
                        vsRengYuanBiaoShiS = vsRengYuanBiaoShiS.Replace(";", ",");
                        if (vsOr1 == "")
                        {
                            vsOr1 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi in ("
                            + vsRengYuanBiaoShiS + "))";
                        }
                        else
                        {
                            vsOr1 = vsOr1 + " Or (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi in ("
                            + vsRengYuanBiaoShiS + ")) ";
                        }
                    }//if
                }//if


                #region 找出待处理的文
                // Only WenZhong types with a positive QiYongLiuCheng get the subquery that shows
                // records waiting for these users in the flow.
                if (vWenJianZhongLei.QiYongLiuCheng > 0)
                {
                    string vsUserBiaoShiS = "";//当前用户所有人员标识字符串
                    // Every processor row's UserBiaoShi is collected here, including -1, without
                    // looking at its right index.
                    for (vi = 0; vi < _colProcessor.Count; vi++)
                    {
                        if (vsUserBiaoShiS == "")
                        {
                            vsUserBiaoShiS = _colProcessor.Item(vi).UserBiaoShi.ToString();
                        }
                        else
                        {
                            vsUserBiaoShiS = vsUserBiaoShiS + "," + _colProcessor.Item(vi).UserBiaoShi.ToString();
                        }
                    }//for

                    if (vsUserBiaoShiS != "")
                    {
                        // Selects main-table rows whose HangBiaoShi is the ZhuGuanLianBiaoShi of a
                        // P_LiuZhuanZhuShuJu entry of this ZhongLei. That entry's LiuChengShiLi
                        // must also have a P_PiHe record naming one of these users as PiHeDuiXiang
                        // or DaiLiRenBiaoShi.
                        vsOr2 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".HangBiaoShi in " + 
                            " (Select P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi From P_LiuZhuanZhuShuJu Inner Join P_PiHe " +
                            " On P_LiuZhuanZhuShuJu.LiuChengShiLi=P_PiHe.LiuChengShiLi " +
                            " Where P_LiuZhuanZhuShuJu.ZhongLei=" + _WenZhongBiaoShi.ToString()
                            + " And (P_PiHe.PiHeDuiXiang in (" + vsUserBiaoShiS + ") Or P_PiHe.DaiLiRenBiaoShi in (" + vsUserBiaoShiS + ")) ) )";

                    }//if
                }//if
                #endregion
            }//if

            // Combination trace: vsAnd "T.MiJi<=2", vsOr1 A and vsOr2 B give "T.MiJi<=2 And ( A Or
            // B)". Without vsAnd, the result is " ( A Or B)".
            string vsActionAnd = "";
            if (vsAnd != "")
            {
                vsActionAnd = vsAnd;
            }//if
            if (vsOr1 != "")
            {
                if (vsActionAnd == "")
                    vsActionAnd = vsActionAnd + " (" + vsOr1;
                else
                    vsActionAnd = vsActionAnd + " And (" + vsOr1;
                if (vsOr2 != "")
                {
                    vsActionAnd = vsActionAnd + " Or " + vsOr2;
                }
                vsActionAnd = vsActionAnd + ")";
            }
            else
            {
                // When only the approval subquery is present, it is And-ed with the classification
                // condition or used alone.
                if (vsOr2 != "")
                {
                    if (vsActionAnd == "")
                        vsActionAnd = vsOr2;
                    else
                        vsActionAnd = vsActionAnd + " And " + vsOr2;
                }
                else
                {
                    // With neither Or clause, the filter stays ' 1=2 ' whether or not a
                    // classification condition exists, so nothing is listed.
                    if (vsActionAnd != "") return vsErrorMsg;
                }
            }//if

            if (vsActionAnd != "")
            {
                asFilterSQL=vsActionAnd;
            }//if

            #endregion

            return vsErrorMsg;
        }//GetListFilterSQL

        /// <summary>
        /// 方法说明：取列表过滤时应该用到的SQL
        /// </summary>
        /// <param name="asFilterSQL">SQL语句</param>
        /// <returns></returns>
        public string GetListFilterSQL(out string asFilterSQL, out string or1,out string or2)
        {
            //---------------------------------------返回值说明---------------------------------------
            string vsErrorMsg = "";//函数返回值
            // or1 and or2 stay null unless both the visibility and the approval clauses are built.
            or1 = null;
            or2=null;

            //---------------------------------------业务逻辑处理---------------------------------------
            asFilterSQL = " 1=2 ";//用于为空的过滤条件，保证有记录时返回为空
            string vsAnd = "";//需要增加的SQL
            string vsOr1 = "";//需要增加的SQL1
            string vsOr2 = "";//需要增加的SQL2
            #region 判断参数

            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                vsErrorMsg = _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
            }
            if (vsErrorMsg != "")
            {
                //出错提示
                return vsErrorMsg;
            }//if

            if (_colProcessor != null && _colProcessor.Count > 0)
            {
                CWenJianZhongLei vWenJianZhongLei = new CWenJianZhongLei(_FuWuQiBiaoShi);
                vsErrorMsg = vWenJianZhongLei.OpenData(_WenZhongBiaoShi.ToString());
                if (vsErrorMsg != "") return vsErrorMsg;   //检查操作是否成功

                if (vWenJianZhongLei.HangBiaoShi == -1)
                {
                    //出错提示
                    vsErrorMsg = "没有标识为" + _WenZhongBiaoShi.ToString() + "的文种";
                    return vsErrorMsg;
                }//if


                //主业务数据对应的表
                if (_objYeWuLeiXing == null)
                {
                    // The business type and main-table resolution here are the same as in the
                    // single-output overload.
                    if (_CurDataWork != null && _CurDataWork.BusyData != null && _CurDataWork.BusyData.YeWuLeiXing != null)
                        _objYeWuLeiXing = _CurDataWork.BusyData.YeWuLeiXing;
                    else
                        _objYeWuLeiXing = new CYeWuLeiXing(_FuWuQiBiaoShi);
                }//if
                if (_objYeWuLeiXing.HangBiaoShi == -1)
                {
                    vsErrorMsg = _objYeWuLeiXing.OpenData(_WenZhongBiaoShi);
                    if (vsErrorMsg != "" || _objYeWuLeiXing.HangBiaoShi == -1)
                    {
                        return vsErrorMsg;
                    }//if
                }//if

                //密级主件的过滤
                if (_CurUserMiJi != -1)
                {
                    // Example: table T, MiJi 2 and user 10 give " ( T.MiJi<=2 OR
                    // dbo.BaoMiShenHe(10,T.WenZhongBiaoShi,T.WenZhongShiLi)>0 ) ". A row above the
                    // user's MiJi still passes when that database function returns a positive
                    // value for the user and the row.
                    vsAnd = string.Format(" ( {0}.MiJi<={1} OR dbo.BaoMiShenHe({2},{0}.WenZhongBiaoShi,{0}.WenZhongShiLi)>0 ) ", _objYeWuLeiXing.YeWuZhuBiao, _CurUserMiJi, _CurUserBiaoShi);
                }//if

                int vi;

                // Admin and eAll handling returns early exactly as in the single-output overload,
                // with the extended classification condition.
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    if (_colProcessor.Item(vi).IsBusyTemplateAdmin == true)
                    {
                        if (vsAnd != "")
                        {
                            asFilterSQL = vsAnd;
                        }
                        else
                        {
                            asFilterSQL = " 1=1 ";
                        }
                        return vsErrorMsg;
                    }//if
                }//for
                //检查有没有存在公开文种
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    if (_colProcessor.Item(vi).BusyTemplateRightIndex != "")
                    {
                        string vsBusyTemplateRightIndex = ";" + ColProcessor.Item(vi).BusyTemplateRightIndex + ";";
                        string vsGKBusyTemplateRightIndex = ";" + CRightIndex.eAll.ToString() + ";";
                        if (vsBusyTemplateRightIndex.IndexOf(vsGKBusyTemplateRightIndex) != -1)
                        {
                            asFilterSQL = " 1=1 ";
                            if (vsAnd != "")
                            {
                                asFilterSQL = vsAnd;
                            }
                            return vsErrorMsg;
                        }//if
                    }//if
                }//for

                string vsDeptBiaoShiS = "";//部门标识集合
                string vsRengYuanBiaoShiS = "";//人员标识集合
                // The department, person and approval clauses are built exactly as in the
                // single-output overload.
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    vsDeptBiaoShiS = "";
                    vsRengYuanBiaoShiS = "";
                    if (_colProcessor.Item(vi).BusyTemplateRightIndex != "")
                    {
                        string vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";

                        //按部门浏览
                        string vsDeptBusyTemplateRightIndex = ";" + CRightIndex.eDeptBrowse.ToString() + ";";
                        if (vsBusyTemplateRightIndex.IndexOf(vsDeptBusyTemplateRightIndex) > -1)
                        {
                            if (_colProcessor.Item(vi).DeptAndChildDeptBiaoShis != "")
                            {
                                if (vsDeptBiaoShiS == "")
                                {
                                    vsDeptBiaoShiS = _colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                                }
                                else
                                {
                                    vsDeptBiaoShiS = vsDeptBiaoShiS + "," + _colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                                }//if
                            }//if
                        }
                        else
                        {
                            //按人员浏览
                            string vsPersonBusyTemplateRightIndex = ";" + CRightIndex.ePersonBrowse.ToString() + ";";
                            if (vsBusyTemplateRightIndex.IndexOf(vsPersonBusyTemplateRightIndex) > -1)
                            {
                                if (_colProcessor.Item(vi).UserBiaoShi != -1)
                                {
                                    if (vsRengYuanBiaoShiS == "")
                                    {
                                        vsRengYuanBiaoShiS = _colProcessor.Item(vi).UserBiaoShi.ToString();
                                    }
                                    else
                                    {
                                        vsRengYuanBiaoShiS = vsRengYuanBiaoShiS + "," + _colProcessor.Item(vi).UserBiaoShi.ToString();
                                    }
                                }//if
                            }
                        }
                    }

                    if (vsDeptBiaoShiS != "")
                    {
                        vsDeptBiaoShiS = vsDeptBiaoShiS.Replace(";", ",");
                        if (vsOr1 == "")
                        {
                            vsOr1 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In ("
                                + vsDeptBiaoShiS + ")) ";
                        }
                        else
                        {
                            vsOr1 = vsOr1 + " Or (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In ("
                                + vsDeptBiaoShiS + ")) ";
                        }
                    }//if
                    if (vsRengYuanBiaoShiS != "")
                    {
                        vsRengYuanBiaoShiS = vsRengYuanBiaoShiS.Replace(";", ",");
                        if (vsOr1 == "")
                        {
                            vsOr1 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi in ("
                            + vsRengYuanBiaoShiS + "))";
                        }
                        else
                        {
                            vsOr1 = vsOr1 + " Or (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi in ("
                            + vsRengYuanBiaoShiS + ")) ";
                        }
                    }//if
                }//if


                #region 找出待处理的文
                if (vWenJianZhongLei.QiYongLiuCheng > 0)
                {
                    string vsUserBiaoShiS = "";//当前用户所有人员标识字符串
                    for (vi = 0; vi < _colProcessor.Count; vi++)
                    {
                        if (vsUserBiaoShiS == "")
                        {
                            vsUserBiaoShiS = _colProcessor.Item(vi).UserBiaoShi.ToString();
                        }
                        else
                        {
                            vsUserBiaoShiS = vsUserBiaoShiS + "," + _colProcessor.Item(vi).UserBiaoShi.ToString();
                        }
                    }//for

                    if (vsUserBiaoShiS != "")
                    {
                        vsOr2 = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".HangBiaoShi in " +
                            " (Select P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi From P_LiuZhuanZhuShuJu Inner Join P_PiHe " +
                            " On P_LiuZhuanZhuShuJu.LiuChengShiLi=P_PiHe.LiuChengShiLi " +
                            " Where P_LiuZhuanZhuShuJu.ZhongLei=" + _WenZhongBiaoShi.ToString()
                            + " And (P_PiHe.PiHeDuiXiang in (" + vsUserBiaoShiS + ") Or P_PiHe.DaiLiRenBiaoShi in (" + vsUserBiaoShiS + ")) ) )";

                    }//if
                }//if
                #endregion
            }//if

            string vsActionAnd = "";
            if (vsAnd != "")
            {
                vsActionAnd = vsAnd;
            }//if
            if (vsOr1 != "")
            {
                // When both Or clauses exist, they are handed back separately through or1 and or2.
                // asFilterSQL then carries only the classification condition, or ' 1=2 ' when
                // there is none; this method does not join them.
                if (vsOr2 != "")
                {
                    or1 = vsOr1;
                    or2 = vsOr2;
                }
                else
                {
                    // When only visibility clauses exist, they are wrapped in parentheses and
                    // And-ed with the classification condition, as in the other overload.
                    if (vsActionAnd == "")
                        vsActionAnd = vsActionAnd + " (" + vsOr1;
                    else
                        vsActionAnd = vsActionAnd + " And (" + vsOr1;
                    vsActionAnd = vsActionAnd + ")";

                }
            }
            else
            {
                if (vsOr2 != "")
                {
                    if (vsActionAnd == "")
                        vsActionAnd = vsOr2;
                    else
                        vsActionAnd = vsActionAnd + " And " + vsOr2;
                }
                else
                {
                    // With neither Or clause, the filter stays ' 1=2 ' here too.
                    if (vsActionAnd != "") return vsErrorMsg;
                }
            }//if

            if (vsActionAnd != "")
            {
                asFilterSQL = vsActionAnd;
            }//if

            #endregion

            return vsErrorMsg;
        }//GetListFilterSQL

        /// <summary>
        /// 方法说明：检查用户对表单中的按钮是否有权限
        /// </summary>
        /// <param name="aiRightType">权限类型</param>
        /// <param name="asFlowSteps">流程步骤,多个中间用分号";"隔开</param>
        /// <param name="asRightRoles">权限角色，多个中间用逗号","隔开</param>
        public bool HasFormButtonPermission(int aiRightType,string asFlowSteps,string asRightRoles)
        {
            // Form buttons use the read rules, which also accept steps the user joined earlier in
            // the flow, not only the current step.
            int viResult = ProcessReadPermission(aiRightType,
                asFlowSteps, asRightRoles);

            if (viResult > 0) return true;
            else return false;
        }//HasFormButtonPermission

        /// <summary>
        /// 方法说明：检查用户对表单中的按钮是否有权限
        /// </summary>
        /// <param name="aiRightType">权限类型</param>
        /// <param name="asFlowSteps">流程步骤,多个中间用分号";"隔开</param>
        /// <param name="asRightRoles">权限角色，多个中间用逗号","隔开</param>
        /// <returns>返回1表示当前用户有对该权权限的操作；0表示当前用户没有该值限的操作</returns>
        private int ProcessReadPermission(int aiRightType,string asFlowSteps,string asRightRoles)
        {
            //---------------------------------------返回值说明---------------------------------------
            int viResult=0;    //返回值
            //返回值说明：
            //0 无权限，不能操作
            //1 有权限，可以操作

            //---------------------------------------业务逻辑处理---------------------------------------
            string vsFlowSteps = "";    //流程步骤权限
            string vsRightRoles="";   //角色权限
            int ivI;
            string vsTemp;
            string[] vsAllStepsOfCurUserJoined;

            // Flow data is taken from the current data work only if none was set, so an explicitly
            // assigned FlowData takes precedence.
            if(_FlowData==null)
            {
                if(_CurDataWork!=null && _CurDataWork.FlowData!=null)
                    _FlowData=_CurDataWork.FlowData;
            }//if

            // Steps and roles are normalized below in the same way as for list buttons.
            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }//if


            //去掉前后的分号
            vsFlowSteps=asFlowSteps.Replace("；", ";").Replace("，", ";").Replace(",", ";");
            vsFlowSteps = vsFlowSteps.Trim(';');

            //去掉前后的逗号
            vsRightRoles = asRightRoles.Replace("；", ",").Replace("，", ",").Replace("，", ",");
            vsRightRoles = vsRightRoles.Trim(',');

            vsTemp = "";

            switch(aiRightType)
            {
                #region -1 特殊权限 所有人都有的操作
                // Types -1 and 0 both grant without looking at steps, roles or the processor
                // collection.
                case -1:
                    viResult = 1;
                    break;
                #endregion
                #region 0 初始全
                case 0:
                    viResult=1;
                    break;
                #endregion
                #region 2 串行环节
                case 2:
                    if(_FlowData==null || vsFlowSteps=="")
                    {
                        viResult=0;
                        break;
                    }
                    // Step lists are wrapped in ';'. For example, ";3;15;" contains ";15;", but a
                    // current step 5 looks for ";5;" and does not match.
                    vsFlowSteps=";" + vsFlowSteps+";";
                    if (_FlowData.HuanJieBiaoShi != 0)
                    {
                        vsTemp = ";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                        // A current HuanJieBiaoShi of 0 skips this test and falls through to the
                        // steps the user has already joined.
                        if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                        {
                            viResult = 1;
                            break;
                        }
                    }
                    // AllStepsOfCurUserJoined is split on ';', and any one of its steps found in
                    // the configured list grants access. The inner break only leaves the loop; the
                    // case ends at the next break.
                    if (_FlowData.AllStepsOfCurUserJoined != "")
                    {
                        vsAllStepsOfCurUserJoined = _FlowData.AllStepsOfCurUserJoined.Split(';');
                        for (ivI = 0; ivI < vsAllStepsOfCurUserJoined.Length; ivI++)
                        {
                            vsTemp = ";" + vsAllStepsOfCurUserJoined[ivI] + ";";
                            if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                            {
                                viResult = 1;
                                break;
                            }
                        }//for
                    }
                    break;
                #endregion
                #region 1 角色权限
                case 1:
                    if(vsRightRoles=="")
                    {
                        viResult=0;
                        break;
                    }
                    for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                    {
                        if (_colProcessor.Item(ivI).ModuleRight == null)
                        {
                            _colProcessor.Item(ivI).ModuleRight =
                                new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                        }
                        // Role check: each processor row's CModuleRight is asked about the
                        // normalized role list, and the first row answering 1 returns immediately.
                        viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                        if (viResult == 1) return viResult;
                    }//for
                    break;
                #endregion
                #region 4 串行环节+角色权限
                case 4:
                    // Type 4 needs both a step list and a role list. A step match alone is not
                    // enough; the role test must pass as well.
                    if(_FlowData==null || vsRightRoles=="" || vsFlowSteps=="")
                    {
                        viResult=0;
                        break;
                    }

                    vsFlowSteps=";" + vsFlowSteps+";";
                    // If the current step is listed, only the role test follows. A current step
                    // that is not listed, or step 0, falls back to the joined-step test.
                    if (_FlowData.HuanJieBiaoShi != 0)
                    {
                        vsTemp = ";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                        if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                        {
                            for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                            {
                                if (_colProcessor.Item(ivI).ModuleRight == null)
                                {
                                    _colProcessor.Item(ivI).ModuleRight =
                                        new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                                }
                                viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                                if (viResult == 1) return viResult;
                            }//for
                        }
                        else
                        {
                            // With no joined steps, viResult stays 0 and access is denied.
                            if (_FlowData.AllStepsOfCurUserJoined == "")
                            {
                                break;
                            }

                            vsAllStepsOfCurUserJoined = _FlowData.AllStepsOfCurUserJoined.Split(';');
                            for (ivI = 0; ivI < vsAllStepsOfCurUserJoined.Length; ivI++)
                            {
                                vsTemp = ";" + vsAllStepsOfCurUserJoined[ivI] + ";";
                                if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                                {
                                    viResult = 1;
                                    break;
                                }
                            }//for
                            // A joined-step match sets viResult to 1 only provisionally; the role
                            // loop then overwrites it with GetRightCount results.
                            if (viResult == 1)
                            {
                                for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                                {
                                    if (_colProcessor.Item(ivI).ModuleRight == null)
                                    {
                                        _colProcessor.Item(ivI).ModuleRight =
                                            new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                                    }
                                    viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                                    if (viResult == 1) return viResult;
                                }//for
                            }
                        }//if
                    }
                    else 
                    {
                        // Same joined-step and role sequence, used when the current step is 0.
                        if (_FlowData.AllStepsOfCurUserJoined == "") 
                        {
                            break;
                        }

                        vsAllStepsOfCurUserJoined = _FlowData.AllStepsOfCurUserJoined.Split(';');
                        for(ivI=0;ivI<vsAllStepsOfCurUserJoined.Length;ivI++)
                        {
                            vsTemp=";" + vsAllStepsOfCurUserJoined[ivI] + ";";
                            if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                            {
                                viResult=1;
                                break;
                            }
                        }//for
                        if (viResult == 1)
                        {
                            for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                            {
                                if (_colProcessor.Item(ivI).ModuleRight == null)
                                {
                                    _colProcessor.Item(ivI).ModuleRight =
                                        new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                                }
                                viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                                if (viResult == 1) return viResult;
                            }//for
                        }
                    }//if

                    break;
                #endregion
                #region 3 并行环节
                case 3:
                    // Type 3 grants on either path: a matching current or joined step, otherwise
                    // the role test. A null FlowData or an empty step list goes straight to the
                    // role test.
                    if (_FlowData!=null && vsFlowSteps != "")
                    {
                        vsFlowSteps = ";" + vsFlowSteps + ";";
                        if (_FlowData.HuanJieBiaoShi != 0)
                        {
                            vsTemp = ";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                            if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                            {
                                viResult = 1;
                                break;
                            }
                        }
                        if(_FlowData.AllStepsOfCurUserJoined !="")
                        {
                            vsAllStepsOfCurUserJoined = _FlowData.AllStepsOfCurUserJoined.Split(';');
                            for (ivI = 0; ivI < vsAllStepsOfCurUserJoined.Length; ivI++)
                            {
                                vsTemp = ";" + vsAllStepsOfCurUserJoined[ivI] + ";";
                                if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                                {
                                    viResult = 1;
                                    break;
                                }
                            }//for
                            // This break leaves the switch with 1, so the role test is skipped.
                            if (viResult == 1) break;
                        }//if
                    }//if
                    for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                    {
                        if (_colProcessor.Item(ivI).ModuleRight == null)
                        {
                            _colProcessor.Item(ivI).ModuleRight =
                                new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                        }
                        viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                        if (viResult == 1) return viResult;
                    }//for
                    break;
                #endregion
            }//switch
            return viResult;
        }

        /// <summary>
        /// 方法说明：检查用户对表单中的按钮是否有权限
        /// </summary>
        /// <param name="aiRightType">权限类型</param>
        /// <param name="asFlowSteps">流程步骤,多个中间用分号";"隔开</param>
        /// <param name="asRightRoles">权限角色，多个中间用逗号","隔开</param>
        /// <returns>返回1表示当前用户有对该权权限的操作；0表示当前用户没有该值限的操作</returns>
        private int ProcessWritePermission(int aiRightType, string asFlowSteps, string asRightRoles)
        {
            //---------------------------------------返回值说明---------------------------------------
            int viResult=0;    //返回值
            //返回值说明：
            //0 无权限，不能操作
            //1 有权限，可以操作

            //---------------------------------------业务逻辑处理---------------------------------------
            string vsFlowSteps="";    //流程步骤权限
            string vsRightRoles="";   //角色权限
            int ivI;
            string vsTemp;

            // The write rules are stricter than the read rules. Only the current step counts, a
            // step of 0 fails, and a finished flow (FlowHasEnd) denies the step-based types 2 and
            // 4.
            if(_FlowData==null)
            {
                if(_CurDataWork!=null && _CurDataWork.FlowData!=null)
                    _FlowData=_CurDataWork.FlowData;
            }//if

            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }//if


            //去掉前后的分号
            vsFlowSteps = asFlowSteps.Replace("；", ";").Replace("，", ";").Replace(",", ";");
            vsFlowSteps = vsFlowSteps.Trim(';');

            //去掉前后的逗号
            vsRightRoles = asRightRoles.Replace("；", ",").Replace("，", ",").Replace("，", ",");
            vsRightRoles = vsRightRoles.Trim(',');

            vsTemp = "";

            switch(aiRightType)
            {
                #region -1 特殊权限 所有人都有的操作
                case -1:
                    viResult = 1;
                    break;
                #endregion
                #region 0 初始全
                case 0:
                    viResult=1;
                    break;
                #endregion
                #region 2 串行环节
                case 2:
                    // Example: configured "3;5", current step 5 and a flow that has not ended give
                    // 1. The same case after FlowHasEnd is set gives 0.
                    if (_FlowData == null || vsFlowSteps == "" || _FlowData.HuanJieBiaoShi == 0)
                    {
                        viResult = 0;
                        break;
                    }
                    if (_FlowData.FlowHasEnd == true)
                    {
                        viResult = 0;
                        break;
                    }
                    vsFlowSteps = ";" + vsFlowSteps + ";";
                    vsTemp = ";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                    if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                    {
                        viResult = 1;
                    }
                    break;
                #endregion
                #region 1 角色权限
                case 1:
                    if(vsRightRoles=="")
                    {
                        viResult=0;
                        break;
                    }
                    for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                    {
                        if (_colProcessor.Item(ivI).ModuleRight == null)
                        {
                            _colProcessor.Item(ivI).ModuleRight =
                                new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                        }
                        viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                        if (viResult == 1) return viResult;
                    }//for
                    break;
                #endregion
                #region 4 串行环节+角色权限
                case 4:
                    // Type 4 here needs a listed current step in an unfinished flow and a role
                    // match; steps the user joined earlier are not considered.
                    if(vsRightRoles=="" || vsFlowSteps=="" || _FlowData==null || _FlowData.HuanJieBiaoShi==0)
                    {
                        viResult=0;
                        break;
                    }
                    if (_FlowData.FlowHasEnd == true)
                    {
                        viResult = 0;
                        break;
                    }
                    vsFlowSteps=";" + vsFlowSteps+";";
                    vsTemp=";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                    if(vsFlowSteps.IndexOf(vsTemp)>=0)
                    {
                        for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                        {
                            if (_colProcessor.Item(ivI).ModuleRight == null)
                            {
                                _colProcessor.Item(ivI).ModuleRight =
                                    new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                            }
                            viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                            if (viResult == 1) return viResult;
                        }//for
                    }
                    break;
                #endregion
                #region 3 并行环节
                case 3:
                    // A current step of -1 or 0 skips the step test, so only roles can grant
                    // access.
                    if (_FlowData!=null && vsFlowSteps != "" && _FlowData.HuanJieBiaoShi != 0 && _FlowData.HuanJieBiaoShi != -1)
                    {
                        vsFlowSteps = ";" + vsFlowSteps + ";";
                        vsTemp = ";" + _FlowData.HuanJieBiaoShi.ToString() + ";";
                        if (vsFlowSteps.IndexOf(vsTemp) >= 0)
                        {
                            viResult=1;
                            break;
                        }
                    }//if
                    for (ivI = 0; ivI < _colProcessor.Count; ivI++)
                    {
                        if (_colProcessor.Item(ivI).ModuleRight == null)
                        {
                            _colProcessor.Item(ivI).ModuleRight =
                                new CModuleRight(_FuWuQiBiaoShi, _colProcessor.Item(ivI).UserBiaoShi);
                        }
                        viResult = _colProcessor.Item(ivI).ModuleRight.GetRightCount(vsRightRoles, "");
                        if (viResult == 1) return viResult;
                    }//for
                    break;
                #endregion
            }//switch
            return viResult;
        }

        /// <summary>
        /// 方法说明：检查表单中的删除按钮是否有权限，
        /// 该函数在每次列表界面进入表单界面，都会执行一次
        /// </summary>
        /// <param name="asMainTableName">主数据表的名字</param>
        /// <param name="alMainDataHangBiaoShi">对应主数据表的行标识</param>
        public bool HasFormDeletePermission(string asMainTableName, long alMainDataHangBiaoShi)
        {
            //---------------------------------------返回值说明---------------------------------------
            bool vReturnResult = false;//函数返回值

            //---------------------------------------参数测试---------------------------------------
            if (alMainDataHangBiaoShi == -1)
            {
                return false;
            }//if


            //---------------------------------------业务逻辑处理---------------------------------------
            string vsErrorMsg;
            string vsBusyTemplateRightIndex;            //权限索引字符串
            string vsDeleteBusyTemplateRightIndex;      //删除权限索引字符串

            int vi;
            #region 判断参数
            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }
            #endregion

            #region 检查是否是管理员
            // Admins may delete any record, before the record is even loaded.
            if (isIncludeBusyTemplateAdmin())
            {
                return true;
            }//if
            #endregion

            #region 主数据对应表对象
            // The main-table row is reloaded only when the cache is empty or holds another row.
            // The table name comes from the argument, the cached name, or the business type's
            // YeWuZhuBiao, in that order.
            if (_MainSysData == null || _MainSysData.HangBiaoShi!=alMainDataHangBiaoShi)
            {
                if (asMainTableName != "") _MainTableName = asMainTableName;
                if (_MainTableName == "")
                {
                    if (_objYeWuLeiXing == null)
                    {
                        if (_CurDataWork != null && _CurDataWork.BusyData != null && _CurDataWork.BusyData.YeWuLeiXing != null)
                            _objYeWuLeiXing = _CurDataWork.BusyData.YeWuLeiXing;
                        else
                            _objYeWuLeiXing = new CYeWuLeiXing(_FuWuQiBiaoShi);
                    }//if
                    if (_objYeWuLeiXing.HangBiaoShi == -1)
                    {
                        vsErrorMsg = _objYeWuLeiXing.OpenData(_WenZhongBiaoShi);//按文种标识赋值 
                        if (vsErrorMsg != "" || _objYeWuLeiXing.HangBiaoShi == -1)
                        {
                            WriteErrInfo(vsErrorMsg);
                            return false;
                        }//if
                    }//if
                    _MainTableName = _objYeWuLeiXing.YeWuZhuBiao;
                }//if
                // A load error is logged through WriteErrInfo and treated as no permission.
                _MainSysData = new CMainSysData(_FuWuQiBiaoShi, _MainTableName);
                vsErrorMsg = _MainSysData.OpenData(alMainDataHangBiaoShi);
                if (vsErrorMsg != "")
                {
                    WriteErrInfo(vsErrorMsg);
                    return false;
                }
            }//if
            // A row identifier that finds no record leaves HangBiaoShi -1 and denies deletion.
            if (_MainSysData.HangBiaoShi == -1) return false;
            #endregion


            #region 检查是否有"删除"权限
            // eDeleteAll_RoleRight on any processor row allows deleting every record, regardless
            // of owner or department.
            vsDeleteBusyTemplateRightIndex = ";" + CRightIndex.eDeleteAll_RoleRight.ToString() + ";";

            for (vi = 0; vi < _colProcessor.Count; vi++)
            {
                vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";
                if (vsBusyTemplateRightIndex.IndexOf(vsDeleteBusyTemplateRightIndex) > -1)
                {
                    return true;
                }//if
            }//for

            // Without a flow (QiYongLiuCheng below 1), owners with the person-write index and
            // department members with the department-write index may delete.
            if (_MainSysData.QiYongLiuCheng < 1)
            {
                vsDeleteBusyTemplateRightIndex = ";" + CRightIndex.ePersonWrite_RoleRight.ToString() + ";";
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";
                    if (vsBusyTemplateRightIndex.IndexOf(vsDeleteBusyTemplateRightIndex) > -1)
                    {
                        if (_colProcessor.Item(vi).UserBiaoShi != -1
                            && _colProcessor.Item(vi).UserBiaoShi == _MainSysData.ZhuanGaoRenBiaoShi)
                            return true;    //当前用户为该条信息的拥有者时，可以编辑
                    }//if
                }//for

                vsDeleteBusyTemplateRightIndex = ";" + CRightIndex.eDeptWrite_RoleRight.ToString() + ";";
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";
                    if (vsBusyTemplateRightIndex.IndexOf(vsDeleteBusyTemplateRightIndex) > -1)
                    {
                        // A record without ZhuanWenDanWeiBiaoShi ends the whole check with false
                        // at the first row holding the department-write index, even if a later row
                        // would match.
                        if (_MainSysData.ZhuanWenDanWeiBiaoShi == -1)
                        {
                            return false;   //没有转文单位时不能删除
                        }
                        else
                        {
                            // The user's own DanWeiBiaoShi is compared first. Otherwise the row's
                            // department-and-child list is searched with ';' delimiters, so unit 4
                            // matches "2;4;9" but not "14".
                            if (_CurDataWork != null && _CurDataWork.CurUser != null 
                                && _CurDataWork.CurUser.DanWeiBiaoShi == _MainSysData.ZhuanWenDanWeiBiaoShi)
                                return true;    //检测是否属于本部门的人
                            else
                            {
                                string vsDeptBiaoShiS=_colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                                vsDeptBiaoShiS=";" + vsDeptBiaoShiS + ";";
                                if (vsDeptBiaoShiS.IndexOf(";" + _MainSysData.ZhuanWenDanWeiBiaoShi.ToString() + ";") > -1)
                                {
                                    return true;    //检测是否属于本部门及其所有子部门的人员
                                }//if
                            }//if
                        }//if
                    }//if
                }//for
            }//if

            // With a flow enabled, only the owner rule applies; department write rights do not
            // allow deleting.
            if (_MainSysData.QiYongLiuCheng > 0)
            {
                vsDeleteBusyTemplateRightIndex = ";" + CRightIndex.ePersonWrite_RoleRight.ToString() + ";";
                for (vi = 0; vi < _colProcessor.Count; vi++)
                {
                    vsBusyTemplateRightIndex = ";" + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";
                    if (vsBusyTemplateRightIndex.IndexOf(vsDeleteBusyTemplateRightIndex) > -1)
                    {
                        if (_colProcessor.Item(vi).UserBiaoShi != -1
                            && _colProcessor.Item(vi).UserBiaoShi == _MainSysData.ZhuanGaoRenBiaoShi)
                            return true;    //当前用户为该条信息的拥有者时，可以编辑
                    }//if
                }//for
            }
            #endregion
            return vReturnResult;
        }//HasFormDeletePermission

        
        /// <summary>
        /// 给属性加读取的权限
        /// </summary>
        /// <param name="aoPropItem">属性数据类</param>
        public string LoadPropReadPermission(CProp aoPropItem)
        {
            string vsErrView = "";
            try
            {
                // The field is set directly, bypassing the CurDataWork setter, so _FlowData is not
                // refreshed here. ProcessReadPermission takes FlowData from this data work only
                // when _FlowData is still null.
                _CurDataWork = aoPropItem.CurDataWork;

                #region 首先判断是不是业务管理员
                int ivJ;
                #region 判断参数
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                }//if
                #endregion
                CProcessor orw;

                // Admins get read access without consulting the property's own read rules.
                for (ivJ = 0; ivJ < _colProcessor.Count; ivJ++)
                {
                    orw = _colProcessor.Item(ivJ);
                    if (orw.IsBusyTemplateAdmin == true)//判断是否是业务管理员
                    {
                        aoPropItem.ReadPermission = true;
                        return vsErrView;
                    }//if
                }//for

                #endregion

                // DuQuanXianLeiXing supplies the right type, DuQuanXianHuanJie the step list and
                // DuXiTongQuanXian the role list.
                int viResult = ProcessReadPermission((int)aoPropItem.DuQuanXianLeiXing,
                aoPropItem.DuQuanXianHuanJie, aoPropItem.DuXiTongQuanXian);

                if (viResult > 0) aoPropItem.ReadPermission = true;
                else aoPropItem.ReadPermission = false;
            }
            catch (Exception err)
            {
                // Any exception is returned as its message, and ReadPermission keeps whatever
                // value it had at that point.
                vsErrView = err.Message;
            }
            return vsErrView;
        }

        public string LoadPropWritePermission(CProp aoPropItem)
        {
            string vsErrView = "";
            try
            {
                // The data work is assigned to the field here too, so the CurDataWork setter's
                // FlowData copy is skipped.
                _CurDataWork = aoPropItem.CurDataWork;

                #region 首先判断是不是业务管理员
                int ivJ;
                #region 判断参数
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                }//if
                #endregion
                CProcessor orw;

                for (ivJ = 0; ivJ < _colProcessor.Count; ivJ++)
                {
                    orw = _colProcessor.Item(ivJ);
                    if (orw.IsBusyTemplateAdmin == true)//判断是否是业务管理员
                    {
                        if (aoPropItem.LaiYuanLeiXing == 2
                            || aoPropItem.LaiYuanLeiXing == 8)
                        {
                            aoPropItem.WritePermission = false;
                            break;
                        }
                    }//if
                }//for

                #endregion
                // WritePermission is set from the write rules applied to XieQuanXianLeiXing,
                // XieQuanXianHuanJie and XieXiTongQuanXian.
                int viResult = ProcessWritePermission((int)aoPropItem.XieQuanXianLeiXing,
                aoPropItem.XieQuanXianHuanJie, aoPropItem.XieXiTongQuanXian);

                if (viResult > 0) aoPropItem.WritePermission = true;
                else aoPropItem.WritePermission = false;
            }
            catch (Exception err)
            {
                vsErrView = err.Message;
            }
            return vsErrView;
        }


        /// <summary>
        /// 载入表单中的权限
        /// </summary>
        /// <param name="aoDataWork">数据操作实例</param>
        public string LoadFormPermission(CDataWork aoDataWork)
        {
            //---------------------------------------返回值说明---------------------------------------
            string vsErrorMsg = "";//函数返回值

            //---------------------------------------业务逻辑处理---------------------------------------
            try
            {
                // The passed data work replaces the current one before it is validated, so it
                // stays assigned even when a check below returns an error.
                _CurDataWork = aoDataWork;

                #region 判断参数
                if (_CurDataWork == null)
                {
                    vsErrorMsg = "没有为DataWork赋值";
                    return vsErrorMsg;
                }

                if (_CurDataWork.FormDocAttachsRights == null)
                {
                    vsErrorMsg = "没有初始化表单正文附件的权限";
                    return vsErrorMsg;
                }//if

                if (_CurDataWork.Form == null)
                {
                    vsErrorMsg = "没有初始化表单内容";
                    return vsErrorMsg;
                }//if

                // Tabs are built on demand; an error from InitAllFormId is returned before any
                // permission is set.
                if (_CurDataWork.Form.FormTabs == null || _CurDataWork.Form.FormTabs.Count == 0)
                {
                    vsErrorMsg = _CurDataWork.Form.InitAllFormId();
                    if (vsErrorMsg != "") return vsErrorMsg;
                }
                #endregion
                CFormTabs oFormTabs = _CurDataWork.Form.FormTabs;


                #region 没有设置权限时可以读所有的表单
                // An empty rights collection means no restriction: every tab becomes readable, and
                // the processor collection is not created.
                if (_CurDataWork.FormDocAttachsRights.Count == 0)
                {
                    for (int i = 0; i < oFormTabs.Count; i++)
                    {
                        oFormTabs.Item(i).ReadPermission = true;
                    }//for
                    return vsErrorMsg;
                }//if
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                }
                #region 管理员可以读所有的表单

                // Admins can read every tab.
                for (int i = 0; i < _colProcessor.Count; i++)
                {

                    if (_colProcessor.Item(i).IsBusyTemplateAdmin == true)
                    {
                        for (int j = 0; j < oFormTabs.Count; j++)
                        {
                            oFormTabs.Item(j).ReadPermission = true;
                        }//for
                        return vsErrorMsg;
                    }//if
                }//for

                #endregion

                #endregion

                #region 将表单的权限取出来
                CFormAttDocRight orw;
                //取出所有权限
                for (int vi = 0; vi < _CurDataWork.FormDocAttachsRights.Count; vi++)
                {

                    // Only rows whose QuanXianDuiXiang is 0 apply to tabs, and rows naming a
                    // BiaoDanDaiMa without a tab are skipped. Tabs without any row keep their
                    // current ReadPermission, and a later row for the same tab overrides an
                    // earlier one.
                    orw = _CurDataWork.FormDocAttachsRights.Item(vi);
                    //判断该行对象的操作对象是不是表单，如果是就取表单的操作权限
                    if (orw.QuanXianDuiXiang == 0)
                    {
                        #region 浏览表单的权限
                        CFormTab ofTab = oFormTabs.Item(orw.BiaoDanDaiMa);
                        if (ofTab == null) continue;//没有对应的表单时，继续循环

                        int viTemp = ProcessReadPermission((int)orw.QuanXianLeiXing,
                        orw.HuanJieQuanXian, orw.XiTongQuanXian);

                        if (viTemp > 0) ofTab.ReadPermission = true;
                        else ofTab.ReadPermission = false;
                        #endregion
                    }//if
                }//for
                #endregion
            }
            catch (Exception err)
            {
                vsErrorMsg = err.Message;
            }//try
            return vsErrorMsg;
        }

        /// <summary>
        /// 载入正文操作权限
        /// </summary>
        /// <param name="aoDoc"></param>
        ///<param name="alWenZhongShiLi"></param>
        public string LoadDocPermission(CDoc aoDoc, long alWenZhongShiLi)
        {
            #region 定义变量
            //---------------------------------------返回值说明---------------------------------------
            string vsErrorMsg = "";//函数返回值
            #endregion
            try
            {
                #region 检查参数
                // This fails only when both identifiers are -1; with an unset WenZhong but a valid
                // instance, the rights are loaded by instance.
                if (_WenZhongBiaoShi == -1 && alWenZhongShiLi == -1)
                {
                    vsErrorMsg = "请给文种或文种实例赋值";
                    return vsErrorMsg;
                }
                #endregion

                #region 赋值
                CFormAttDocRights oFormAttRights = null;
                // Rights already loaded on the data work are used as they are, including rows that
                // are not for the document; the switch below ignores kinds it does not handle.
                if (_CurDataWork != null && _CurDataWork.FormDocAttachsRights != null)
                    oFormAttRights = _CurDataWork.FormDocAttachsRights;
                #endregion

                #region 赋值
                // The current data work's FlowData replaces _FlowData here whenever it is present,
                // so step rules see the latest flow.
                if (_CurDataWork != null && _CurDataWork.FlowData != null)
                    _FlowData = _CurDataWork.FlowData;
                #endregion

                #region 如果为空的话，要初始化
                // Otherwise, document rights (QuanXianDuiXiang=1) are loaded: by WenZhongShiLi
                // through Init when the instance is positive, or by template through
                // InitByTemplate for the WenZhong identifier.
                if (oFormAttRights == null)
                {
                    oFormAttRights = new CFormAttDocRights(_FuWuQiBiaoShi);
                    if (alWenZhongShiLi > 0)
                        vsErrorMsg = oFormAttRights.Init("QuanXianDuiXiang=1 And WenZhongShiLi=" + alWenZhongShiLi.ToString(), "");
                    else
                        vsErrorMsg = oFormAttRights.InitByTemplate("QuanXianDuiXiang=1 And WenZhongBiaoShi=" + _WenZhongBiaoShi.ToString(), "");
                }//if
                #endregion

                if (vsErrorMsg != "") return vsErrorMsg;

                #region 判断参数
                int viCount = oFormAttRights.Count;

                #endregion
                #region 没有设置正文权限的情况
                // With no document rights configured, copy-out, print, read and write are all
                // allowed; MarkPermission is left unchanged.
                if (viCount == 0)
                {
                    aoDoc.CopyOutPermission = true;
                    aoDoc.PrintPermission = true;
                    aoDoc.ReadPermission = true;
                    aoDoc.WritePermission = true;
                    return vsErrorMsg;
                }//if
                #endregion
                #region 逐条取出正文的权限

                int viResult = 0;
                CFormAttDocRight orw;
                for (int vi = 0; vi < viCount; vi++)
                {
                    orw = oFormAttRights.Item(vi);
                    #region 判断参数
                    // The collection is created on the first loop iteration only.
                    if (_colProcessor == null)
                    {
                        _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                        _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                    }//if
                    #endregion

                    // Each row sets one document flag. Viewing and printing use the read rules,
                    // while writing, marking and copying out use the stricter write rules. Admins
                    // get every flag that has a row, and flags without a row keep their previous
                    // values.
                    switch (orw.DuiXiangBiaoShi)
                    {
                        #region 浏览权限
                        case (int)CFormAttDocRightsDuiXiang.eDocWord:
                            if (isIncludeBusyTemplateAdmin())//判断是否是业务管理员
                            {
                                aoDoc.ReadPermission = true;
                                break;
                            }
                            viResult = ProcessReadPermission((int)orw.QuanXianLeiXing,
                            orw.HuanJieQuanXian, orw.XiTongQuanXian);

                            if (viResult > 0) aoDoc.ReadPermission = true;
                            else aoDoc.ReadPermission = false;
                            break;
                        #endregion
                        #region 写权限
                        case (int)CFormAttDocRightsDuiXiang.eDocWrite:
                            if (isIncludeBusyTemplateAdmin())
                            {
                                aoDoc.WritePermission = true;
                                break;
                            }
                            viResult = ProcessWritePermission((int)orw.QuanXianLeiXing,
                            orw.HuanJieQuanXian, orw.XiTongQuanXian);

                            if (viResult > 0) aoDoc.WritePermission = true;
                            else aoDoc.WritePermission = false;
                            break;
                        #endregion
                        #region 标识权限
                        case (int)CFormAttDocRightsDuiXiang.eDocMark:
                            if (isIncludeBusyTemplateAdmin())
                            {
                                aoDoc.MarkPermission = true;
                                break;
                            }
                            viResult = ProcessWritePermission((int)orw.QuanXianLeiXing,
                            orw.HuanJieQuanXian, orw.XiTongQuanXian);

                            if (viResult > 0) aoDoc.MarkPermission = true;
                            else aoDoc.MarkPermission = false;
                            break;
                        #endregion
                        #region 外发权限
                        case (int)CFormAttDocRightsDuiXiang.eDocCopyOut:
                            if (isIncludeBusyTemplateAdmin())
                            {
                                aoDoc.CopyOutPermission = true;
                                break;
                            }
                            viResult = ProcessWritePermission((int)orw.QuanXianLeiXing,
                            orw.HuanJieQuanXian, orw.XiTongQuanXian);

                            if (viResult > 0) aoDoc.CopyOutPermission = true;
                            else aoDoc.CopyOutPermission = false;
                            break;
                        #endregion
                        #region 打印权限
                        case (int)CFormAttDocRightsDuiXiang.eDocPrint:
                            if (isIncludeBusyTemplateAdmin())
                            {
                                aoDoc.PrintPermission = true;
                                break;
                            }
                            viResult = ProcessReadPermission((int)orw.QuanXianLeiXing,
                            orw.HuanJieQuanXian, orw.XiTongQuanXian);

                            if (viResult > 0) aoDoc.PrintPermission = true;
                            else aoDoc.PrintPermission = false;
                            break;
                        #endregion
                    }//switch
                }//for
                #endregion
            }
            catch (Exception err)
            {
                vsErrorMsg = err.Message;
            }//try


            return vsErrorMsg;
        }


        /// <summary>
        /// 通过附件权限对象，载入附件操作权限
        /// </summary>
        /// <param name="aoAttachs">附件集合</param>
        public string LoadAttachsPermission(CAttachs aoAttachs, long alWenZhongShiLi)
        {
            #region 定义变量
            //---------------------------------------返回值说明---------------------------------------
            string vsErrorMsg = "";//函数返回值

            //----------------------------------------------判断变量-------------------------------
            if (aoAttachs == null) return vsErrorMsg;

            #endregion
            try
            {
                #region 判断参数

                //---------------------------------------参数测试---------------------------------------
                if (_WenZhongBiaoShi == -1 && alWenZhongShiLi == -1)
                {
                    vsErrorMsg = "请给文种或文种实例赋值";
                    return vsErrorMsg;
                }
                //---------------------------------------业务逻辑处理---------------------------------------
                #endregion

                #region 赋值
                CFormAttDocRights oFormAttRights = null;
                // Rights are resolved as for documents, but a fresh load selects attachment rows
                // with QuanXianDuiXiang=2.
                if (_CurDataWork != null && _CurDataWork.FormDocAttachsRights != null)
                    oFormAttRights = _CurDataWork.FormDocAttachsRights;
                #endregion

                #region 赋值
                if (_CurDataWork != null && _CurDataWork.FlowData != null)
                    _FlowData = _CurDataWork.FlowData;
                #endregion

                #region 如果为空的话，要初始化
                if (oFormAttRights == null)
                {
                    oFormAttRights = new CFormAttDocRights(_FuWuQiBiaoShi);
                    if (alWenZhongShiLi > 0)
                        vsErrorMsg = oFormAttRights.Init("QuanXianDuiXiang=2 And WenZhongShiLi=" + alWenZhongShiLi.ToString(), "");
                    else
                        vsErrorMsg = oFormAttRights.InitByTemplate("QuanXianDuiXiang=2 And WenZhongBiaoShi=" + _WenZhongBiaoShi.ToString(), "");
                }//if
                #endregion

                if (vsErrorMsg != "") return vsErrorMsg;

                #region 判断参数
                int viCount = oFormAttRights.Count;

                //从组角色表中取值
                #region 
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                }//if

                #endregion

                #endregion
                #region 没有设置权限或是管理员可以直接返回
                // With zero rights rows, or an admin user, adding, reading and deleting are
                // granted for every attachment currently in the collection.
                if (viCount == 0 || isIncludeBusyTemplateAdmin())//判断是否是业务管理员
                {
                    aoAttachs.AddPermission = true;
                    aoAttachs.ReadPermission = true;
                    for (int vi = 0; vi < aoAttachs.Count; vi++)
                    {
                        aoAttachs.Item(vi).DeletePermission = true;
                    }//for
                    return vsErrorMsg;
                }//if
                #endregion

                #region 查看浏览附件的权限
                int viResult = 0;
                // Only the first eForm row is used. If reading is denied, the method returns at
                // once and AddPermission and DeletePermission are left untouched.
                for (int vi = 0; vi < viCount; vi++)
                {
                    CFormAttDocRight orw = oFormAttRights.Item(vi);
                    if (orw.DuiXiangBiaoShi == (int)CFormAttDocRightsDuiXiang.eForm)//判断当前对象是不是浏览附件
                    {
                        #region 浏览权限
                        viResult = ProcessReadPermission((int)orw.QuanXianLeiXing,
                        orw.HuanJieQuanXian, orw.XiTongQuanXian);

                        if (viResult > 0) aoAttachs.ReadPermission = true;
                        else
                        {
                            aoAttachs.ReadPermission = false;
                            return vsErrorMsg;
                        }
                        #endregion
                        break;
                    }//if

                }//for
                #endregion
                #region 判断该用户是否有读写附件的权限
                for (int vi = 0; vi < viCount; vi++)
                {
                    CFormAttDocRight orw = oFormAttRights.Item(vi);
                    // The first eFormAttWrite row alone decides AddPermission through the write
                    // rules; without such a row, AddPermission keeps its earlier value.
                    if (orw.DuiXiangBiaoShi == (int)CFormAttDocRightsDuiXiang.eFormAttWrite)//判断当前对象是不是读写附件
                    {
                        #region 编辑权限
                        viResult = ProcessWritePermission((int)orw.QuanXianLeiXing,
                        orw.HuanJieQuanXian, orw.XiTongQuanXian);

                        if (viResult > 0) aoAttachs.AddPermission = true;
                        else aoAttachs.AddPermission = false;
                        #endregion
                        break;
                    }
                }//for
                #endregion
                #region 判断该用户是否有删除附件权限
                bool vbDeletePermission = false;
                for (int vi = 0; vi < viCount; vi++)
                {
                    CFormAttDocRight orw = oFormAttRights.Item(vi);
                    if (orw.DuiXiangBiaoShi == (int)CFormAttDocRightsDuiXiang.eFormAttDelete)//判断当前对象是不是删除附件
                    {
                        #region 删除权限
                        // The first eFormAttDelete row decides deletion for every attachment
                        // alike. vbDeletePermission starts false, so a denied check clears the
                        // flag on all items.
                        viResult = ProcessWritePermission((int)orw.QuanXianLeiXing,
                        orw.HuanJieQuanXian, orw.XiTongQuanXian);

                        if (viResult > 0) vbDeletePermission = true;

                        for (int vj = 0; vj < aoAttachs.Count; vj++)
                        {
                            aoAttachs.Item(vj).DeletePermission = vbDeletePermission;
                        }//for;
                        #endregion
                        break;
                    }//if
                }//for
                #endregion
            }
            catch (Exception err)
            {
                vsErrorMsg = err.Message;
            }//try


            return vsErrorMsg;
        }


        /// <summary>
        /// 方法说明：检查当前数据是否正被其他用户锁定
        /// 该函数在每次列表界面进入表单界面，都会执行一次
        /// </summary>
        /// <param name="alHangBiaoShi">数据的行标识</param>
        public bool HasCheckOutPermission(long alHangBiaoShi,out string asLockInfo)
        {
            asLockInfo = "";
            CLock oLock = new CLock(_FuWuQiBiaoShi);    //锁定集类定义对象

            // True means another user holds the lock on this row; asLockInfo then names the
            // FangWenZhe from the lock record. A false result leaves asLockInfo empty.
            bool vbResult = oLock.isLockedByOther(_CurUserBiaoShi, _WenZhongBiaoShi, alHangBiaoShi);

            if (vbResult)
            {
                asLockInfo = "正在被" + oLock.FangWenZhe + "处理，请稍候再试！";
            }//if

            return vbResult;
        }//HasCheckOutPermission

        /// <summary>
        /// 方法说明：检查表单中的编辑按钮是否有权限
        /// </summary>
        /// <param name="asMainTableName">主数据表的名字</param>
        /// <param name="alMainDataHangBiaoShi">对应主数据表的行标识</param>
        public bool HasFormEditPermission(string asMainTableName, long alMainDataHangBiaoShi)
        {
            //---------------------------------------返回值说明---------------------------------------
            bool vReturnResult = false;//函数返回值

            //---------------------------------------参数测试---------------------------------------
            if (alMainDataHangBiaoShi == -1)
            {
                return false;
            }//if

            //---------------------------------------业务逻辑处理---------------------------------------
            string vsErrorMsg;
            string vsBusyTemplateRightIndex = "";            //权限索引字符串
            string vsMyBusyTemplateRightIndex = "";          //将权限索引转换成字符串后的值      

            int vi;
            #region 判断参数
            if (_colProcessor == null)
            {
                _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                _colProcessor.Init(_WenZhongBiaoShi,_CurUserBiaoShi);//初始化集合
            }
            #endregion

            #region 检查是否是管理员
            // Admins may edit any record without it being loaded.
            if (isIncludeBusyTemplateAdmin())
            {
                return true;
            }//if
            #endregion

            #region 主数据对应表对象
            // The main-table row is loaded and cached with the same name resolution as the delete
            // check.
            if (_MainSysData == null || _MainSysData.HangBiaoShi != alMainDataHangBiaoShi)
            {
                if (asMainTableName != "") _MainTableName = asMainTableName;
                if (_MainTableName == "")
                {
                    if (_objYeWuLeiXing == null)
                    {
                        if (_CurDataWork != null && _CurDataWork.BusyData != null && _CurDataWork.BusyData.YeWuLeiXing != null)
                            _objYeWuLeiXing = _CurDataWork.BusyData.YeWuLeiXing;
                        else
                            _objYeWuLeiXing = new CYeWuLeiXing(_FuWuQiBiaoShi);
                    }//if

                    if (_objYeWuLeiXing.HangBiaoShi == -1)
                    {
                        vsErrorMsg = _objYeWuLeiXing.OpenData(_WenZhongBiaoShi);//按文种标识赋值 
                        if (vsErrorMsg != "" || _objYeWuLeiXing.HangBiaoShi == -1)
                        {
                            WriteErrInfo(vsErrorMsg);
                            return false;
                        }//if
                    }//if
                    _MainTableName = _objYeWuLeiXing.YeWuZhuBiao;
                }//if
                _MainSysData = new CMainSysData(_FuWuQiBiaoShi, _MainTableName);
                vsErrorMsg = _MainSysData.OpenData(alMainDataHangBiaoShi);
                if (vsErrorMsg != "")
                {
                    WriteErrInfo(vsErrorMsg);
                    return false;
                }
            }//if 
            #endregion
            if (_MainSysData.HangBiaoShi == -1) return false;


            #region ************* 开始检查权限 ****************
            #region 检查当前用户是否具有"检出权限-个人-所创建的文"
            vsBusyTemplateRightIndex = "";
            // Rows are checked in order. Any row with the person-read index whose UserBiaoShi
            // equals the record's ZhuanGaoRenBiaoShi allows editing.
            for (vi = 0; vi < _colProcessor.Count; vi++)
            {
                vsBusyTemplateRightIndex = ";"
                    + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";

                vsMyBusyTemplateRightIndex = ";"
                    + CRightIndex.ePersonRead_RoleRight.ToString() + ";";

                // The ePersonRead index grants editing of the records that processor's user
                // created.
                if (vsBusyTemplateRightIndex.IndexOf(vsMyBusyTemplateRightIndex) > -1)
                {
                    if (_colProcessor.Item(vi).UserBiaoShi != -1
                        && _colProcessor.Item(vi).UserBiaoShi == _MainSysData.ZhuanGaoRenBiaoShi)
                        return true;
                }//if
            }//for
            #endregion 检查当前用户是否具有"检出权限-个人-所创建的文"

            #region 检查当前用户是否具有"检出权限-部门-本部门所创的文"
            vsBusyTemplateRightIndex = "";
            for (vi = 0; vi < _colProcessor.Count; vi++)
            {
                vsBusyTemplateRightIndex = ";"
                    + _colProcessor.Item(vi).BusyTemplateRightIndex + ";";

                vsMyBusyTemplateRightIndex = ";"
                    + CRightIndex.eDeptRead_RoleRight.ToString() + ";";

                // The first row holding the department-read index settles the result. A record
                // without ZhuanWenDanWeiBiaoShi, an empty department list or a department outside
                // that list returns false without checking later rows.
                if (vsBusyTemplateRightIndex.IndexOf(vsMyBusyTemplateRightIndex) > -1)
                {
                    if (_MainSysData.ZhuanWenDanWeiBiaoShi == -1) return false;
                    if (_CurDataWork != null && _CurDataWork.CurUser != null && _CurDataWork.CurUser.DanWeiBiaoShi == _MainSysData.ZhuanWenDanWeiBiaoShi)
                        return true;
                    else
                    {
                        // Example: the list "2;4", wrapped as ";2;4;", matches
                        // ZhuanWenDanWeiBiaoShi 4 but not 24.
                        string vsDeptAndDeptChilds=_colProcessor.Item(vi).DeptAndChildDeptBiaoShis;
                        if(vsDeptAndDeptChilds=="") return false;
                        vsDeptAndDeptChilds=";" + vsDeptAndDeptChilds+";";

                        if (vsDeptAndDeptChilds.IndexOf(";" + _MainSysData.ZhuanWenDanWeiBiaoShi.ToString() + ";") > -1) return true;
                        return false;
                    }//if
                }//if
            }//for

            #endregion 检查当前用户是否具有"检出权限-部门-本部门所创的文"
            #endregion ************* 结束检查权限 ****************

            // Without any matching rule, the result is false.
            return vReturnResult;
        }//HasFormEditPermission


        /// <summary>
        /// 判断用户是否有发送操作权限或阅读操作权限，有则返回true
        /// </summary>
        /// <param name="alHangBiaoShi">当前数据的行标识</param>
        /// <param name="aiPiHeJieDianBiaoShi">当前用户正在批阅的文件中的节点标识</param>
        /// <param name="isReadOverPermission">是否有阅读操作的权限</param>
        public bool HasSendOrReadOverPermission(long alHangBiaoShi, int aiPiHeJieDianBiaoShi, out bool isReadOverPermission)
        {
            isReadOverPermission = false;
            bool vbResult = false;  //返回值

            // A node identifier of -1 returns at once, with both outputs false.
            if (aiPiHeJieDianBiaoShi == -1) return vbResult;    //当aiPiHeJieDianBiaoShi为-1时，直接返回false
            CDBBase vDBase = null;
            IDataReader vRd;
            try
            {
                #region 判断参数是否需要初始化
                if (_colProcessor == null)
                {
                    _colProcessor = new CProcessor_Cols(_FuWuQiBiaoShi);
                    _colProcessor.Init(_WenZhongBiaoShi, _CurUserBiaoShi);//初始化集合
                }//if
                #endregion

                #region 查出该文种是否已经发送过

                // Looks for P_PiHe_DaiBan entries of this record and WenZhong at the given
                // JieDianBiaoShi. The P_LiuZhuanZhuShuJu LiuZhuanZhuangTai must be 0,
                // ShiFouShengXiao must be 1, and the DaiBan LiuZhuanZhuangTai must be 0 or 3.
                _InnerSQL = "Select P_PiHe_DaiBan.HangBiaoShi,P_PiHe_HuanJieShiLi.QiYongYueDu From P_PiHe_DaiBan Inner Join P_LiuZhuanZhuShuJu On P_PiHe_DaiBan.LiuChengShiLi = P_LiuZhuanZhuShuJu.LiuChengShiLi ";
                _InnerSQL += " Inner Join P_PiHe_HuanJieShiLi On P_PiHe_DaiBan.LiuChengShiLi = P_PiHe_HuanJieShiLi.ShiLiBiaoShi And  P_PiHe_DaiBan.HuanJieBiaoShi=P_PiHe_HuanJieShiLi.HuanJieBiaoShi ";
                _InnerSQL = _InnerSQL + " Where P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi=" + alHangBiaoShi.ToString()
                    + " And P_LiuZhuanZhuShuJu.ZhongLei=" + _WenZhongBiaoShi.ToString();
                _InnerSQL = _InnerSQL + " And P_LiuZhuanZhuShuJu.LiuZhuanZhuangTai=0 And P_PiHe_DaiBan.JieDianBiaoShi=" + aiPiHeJieDianBiaoShi.ToString();
                // ProcessorBiaoShis supplies the In list of PiHeDuiXiang values, so any of the
                // user's processor identities can match.
                _InnerSQL = _InnerSQL + " And ShiFouShengXiao=1 And P_PiHe_DaiBan.LiuZhuanZhuangTai in(0,3) And ( PiHeDuiXiang in (" + _colProcessor.ProcessorBiaoShis + ")";

                _InnerSQL = _InnerSQL + ")";

                // Results are ordered by SheZhiRiQi, so the earliest entry decides the read-over
                // flag.
                _InnerSQL = _InnerSQL + " Order by SheZhiRiQi";

                vDBase = new CDBBase(_FuWuQiBiaoShi);
                vDBase.DataAccessManage.Open();
                vRd = vDBase.DataAccessManage.ExecuteReader(_InnerSQL);
                while (vRd.Read())
                {
                    // Only the first row matters: any row sets the send result, and a QiYongYueDu
                    // of "1" on that row also sets the read-over flag.
                    if (vRd["QiYongYueDu"] != System.DBNull.Value && vRd["QiYongYueDu"].ToString() == "1")//如果启用阅读，则说明该文种已经发送过了
                    {
                        isReadOverPermission = true;
                    }//if
                    vbResult = true;
                    break;
                }//while

                vRd = null;
                vDBase.DataAccessManage.Close();
                vDBase.Clear();
                vDBase = null;
                #endregion 查出该文种是否已经发送过
            }
            catch (Exception err)
            {
                // Any failure is logged, the database wrapper is cleared, and false is returned;
                // isReadOverPermission keeps whatever was set before the failure.
                WriteErrInfo(err.Message);
                if (vDBase != null) vDBase.Clear();

                vbResult = false;
            }
            return vbResult;
        }

        /// <summary>
        /// 记录日志调试
        /// </summary>
        public void WriteErrInfo(string strErrInfo)
        {
            try
            {
                #region 将错误信息记入
                if (_ErrInfo == null)
                    _ErrInfo = new CErrInfo();
                // ErrCode records the full type name of this class, so logged messages show where
                // they came from.
                _ErrInfo.ErrCode = this.GetType().FullName;
                _ErrInfo.ErrMessage = strErrInfo;
                #endregion

                #region 记录日志
                // Because the flag is set just before the test, WriteLog runs on every call; any
                // exception raised while logging is swallowed.
                _isWriteDebug = true;
                if (_isWriteDebug == true)
                {
                    ErrInfo.WriteLog();
                }//if
                #endregion
            }
            catch { }
        }//WriteErrInfo
    }
}
