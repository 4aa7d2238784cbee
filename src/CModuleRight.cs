/*
 * Answers permission questions for one user against one server's database by building SQL text and
 * reading back counts or id lists. Most queries filter on the user's department/group ids.
 * GetDeptGroupUserSQL loads these into _DeptGroupUserSQL; the query methods fill it on first use,
 * wrap it in parentheses and then reuse it in an IN clause. The last query built stays in
 * _InnerSQL, and errors caught while counting go to _sErrInfo. The Is... helpers turn
 * GetRightCount results into booleans, and GetVisibleCatoLog uses IsBusyCatoAdmin to widen the
 * visible category set.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;

namespace PRITATO.KaiFaPingTai.RightModel
{
	public class CModuleRight
	{
		/// <summary>
		/// Text of the most recent query built by any method; each call overwrites it, so read
		/// InnerSQL right after the call you care about.
		/// </summary>
		private string _InnerSQL = "";
		private string _FuWuQiBiaoShi = "";
		/// <summary>
		/// Cached id list of the user's departments and groups. GetDeptGroupUserSQL stores it bare,
		/// as "7,9", and the query methods store it as "(7,9)" before splicing it after IN. While
		/// it is non-empty, no method reloads it.
		/// </summary>
		private string _DeptGroupUserSQL = "";
		private string _DeptAndChildDeptBiaoShis = "";
		/// <summary>
		/// Set only by the catch blocks of the GetRightCount overloads; a later successful call
		/// does not clear it.
		/// </summary>
		private string _sErrInfo = "";
		private long _UserBiaoShi = -1;

		public string ErrInfo
		{
			get{return _sErrInfo;}
			set{_sErrInfo = value;}
		}

		public string InnerSQL
		{
			get{return _InnerSQL;}
			set{_InnerSQL = value;}
		}

		public string DeptGroupUserSQL
		{
			get{return _DeptGroupUserSQL;}
			set{_DeptGroupUserSQL = value;}
		}

		public string DeptAndChildDeptBiaoShis
		{
			get{return _DeptAndChildDeptBiaoShis;}
			set{_DeptAndChildDeptBiaoShis = value;}
		}

		/// <summary>
		/// Only stores the server id and user id; no query runs until a method is called.
		/// </summary>
		public CModuleRight(string asFuWuQiBiaoShi, long alUserBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			_UserBiaoShi = alUserBiaoShi;
		}

		/// <summary>
		/// Collects distinct BiaoShi values from the first table, comma-joined in row order. For
		/// rows 7, 9, 7 the Hashtable drops the second 7 and the field becomes "7,9". A null
		/// DataSet returns early and leaves the field as it was.
		/// </summary>
		public void GetDeptGroupUserSQL()
		{
			CSysRight lcSR = new CSysRight();
			DataSet lcDataSet = lcSR.GetDeptGroupUserBiaoShi(_UserBiaoShi);
			if(lcDataSet == null) return;
            System.Text.StringBuilder tmp = new System.Text.StringBuilder();
            Hashtable ht = new Hashtable();
			string tmpStr;
			for(int i=0; i<lcDataSet.Tables[0].Rows.Count; i++)
			{
                tmpStr = lcDataSet.Tables[0].Rows[i]["BiaoShi"].ToString();
                if (ht[tmpStr] == null)
                {
                    ht.Add(tmpStr, tmpStr);
                    // The separator depends on the row index, and row 0 can never be a duplicate,
                    // so the list never starts with a comma.
                    if (i == 0) tmp.Append(tmpStr); else tmp.Append("," + tmpStr);
                }
			}
			lcDataSet.Dispose();
			lcDataSet = null;
			lcSR = null;
			_DeptGroupUserSQL = tmp.ToString();
		}

		/// <summary>
		/// Builds a semicolon-joined list and skips empty and -1 values, so rows 4, -1, 6 give
		/// "4;6". The field is cleared first, so a null DataSet leaves it empty rather than stale.
		/// </summary>
		public void GetDeptAndChildDept()
		{
			_DeptAndChildDeptBiaoShis = "";
			CSysRight lcSR = new CSysRight();
			DataSet lcDataSet = lcSR.GetDeptAndChildDeptBiaoShi(_UserBiaoShi);
			if(lcDataSet == null) return;
			string tmp = "";
			string tmpStr;
			for(int i=0; i<lcDataSet.Tables[0].Rows.Count; i++)
			{
				tmpStr = lcDataSet.Tables[0].Rows[i]["BiaoShi"].ToString();
				if(tmpStr != "" && tmpStr != "-1")
				{
					_DeptAndChildDeptBiaoShis = _DeptAndChildDeptBiaoShis + tmp + tmpStr;
					// tmp is the separator: empty before the first kept value and ";" after it.
					tmp = ";";
				}
			}
			lcDataSet.Dispose();
			lcDataSet = null;
			lcSR = null;
		}

		/// <summary>
		/// The Is... helpers treat any positive count as granted. The -1 that GetRightCount returns
		/// on failure counts as not granted, the same as zero.
		/// </summary>
		public bool IsBusyDbAdmin()
		{
			if(GetRightCount("业务数据库结构管理权限") > 0) return true; else return false;
		}

		public bool IsTopBusyCatoAdmin()
		{
			if(GetRightCount("顶级应用分类管理权限") > 0) return true; else return false;
		}

		public bool IsTopBusyCatoReader()
		{
			if(GetRightCount("顶级应用分类浏览权") > 0) return true; else return false;
		}

		public bool IsFuncAdmin()
		{
			if(GetRightCount("二次开发权限") > 0) return true; else return false;
		}

		public bool IsBusyCatoAdmin(long alWenZhongBiaoShi)
		{
			if(GetRightCount(alWenZhongBiaoShi, (int)CInfoType.BusyCato, CRightIndex.YingYongFenLeiGuanLiYuan) > 0) return true; else return false;
		}

		/// <summary>
		/// Returns the distinct QuanXianSuoYin values, ';'-joined, from rows with DuiXiangLeiXing
		/// 10 whose DuiXiangBiaoShi is -1 or the given id. Index 1000 is excluded and only the
		/// user's node ids count. An empty string means no rows matched.
		/// </summary>
		public string GetBusyTemplateRightIndex(long alDuiXiangBiaoShi)
		{
			string ls = "";
			// This method fills the cache from CRightInfo's node list instead of
			// GetDeptGroupUserSQL, and adds the parentheses itself.
			if(_DeptGroupUserSQL == "")
			{
                PRITATO.Frame.Manager.QuanXianGuanLi.CRightInfo tmpRI = new PRITATO.Frame.Manager.QuanXianGuanLi.CRightInfo("mainframe");
				_DeptGroupUserSQL = "(" + tmpRI.GetUserAllJieDianBiaoShis(_UserBiaoShi.ToString()) + ")";
			}
			_InnerSQL = "Select Distinct QuanXianSuoYin From G_QuanXianSheZhi Where DuiXiangLeiXing=10";
            _InnerSQL += " And QuanXianSuoYin<>1000";
            _InnerSQL += " And (DuiXiangBiaoShi=-1 Or DuiXiangBiaoShi=" + alDuiXiangBiaoShi.ToString() + ") ";
			_InnerSQL += " And CaoZuoDuiXiangBiaoShi In " + _DeptGroupUserSQL;
			PRITATO.KaiFaPingTai.Base.CDBBase cDB = new PRITATO.KaiFaPingTai.Base.CDBBase(_FuWuQiBiaoShi);
			DataSet cDs = cDB.OpenData(_InnerSQL);
			for(int i=0; i<cDs.Tables[0].Rows.Count; i++)
			{
				if(i == 0) ls = cDs.Tables[0].Rows[i][0].ToString(); else ls = ls + ";" + cDs.Tables[0].Rows[i][0].ToString();
			}
			cDs.Dispose();
			cDs = null;
			cDB = null;
			return ls;
		}

		/// <summary>
		/// Counts G_QuanXian rows that meet four conditions: the row is in the named category,
		/// shifoushengxiao is '1', the row belongs to one of the user's ids, and its date window
		/// covers today. Returns -1 when no ids load or the query fails.
		/// </summary>
		public int GetRightCount(string asQuanXianFenLeiMingCheng)
		{
			int li = -1;
			if(_DeptGroupUserSQL == "")
			{
				GetDeptGroupUserSQL();
				// Without ids no IN list can be formed, so the method returns -1 before querying.
				if(_DeptGroupUserSQL == "") return -1;
				_DeptGroupUserSQL = "(" + _DeptGroupUserSQL + ")";
			}
			// Doubling single quotes keeps a name that contains ' inside the SQL string literal.
			string lsMingCheng = asQuanXianFenLeiMingCheng == null ? null : asQuanXianFenLeiMingCheng.Replace("'", "''");
			_InnerSQL = "select Count(HangBiaoShi) from G_QuanXian where quanxianbiaoshi in " + 
				"(select BiaoShi from G_QuanXianFenLei where mingcheng = '" + lsMingCheng + "') and " + 
				"shifoushengxiao = '1' and (duixiangbiaoshi in " + _DeptGroupUserSQL + ") and ";
			// Dates are compared as eight-digit yyyyMMdd strings in the invariant culture, so text
			// order matches date order whatever the thread's calendar.
			_InnerSQL = _InnerSQL + "KaiShiRiQi <= '" + (DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "' and ";
			_InnerSQL = _InnerSQL + "JieShuRiQi >= '" + (DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "' ";
			PRITATO.KaiFaPingTai.Base.CDBBase cDB = new PRITATO.KaiFaPingTai.Base.CDBBase(_FuWuQiBiaoShi);
			string tmp = "";
			try
			{
				// An empty return from GetOnlyFieldValue is treated as success and the count is
				// read from tmp; an empty tmp leaves -1.
				if(cDB.GetOnlyFieldValue(_InnerSQL, ref tmp) == "" && tmp!="") li = Convert.ToInt32(tmp);
			}
			catch(Exception err)
			{
				li = -1;
                _sErrInfo = err.Message;
			}
			cDB = null;
			return li;
		}

		/// <summary>
		/// Same count as the name-based overload, but it takes category ids directly and can add a
		/// filter. The ids are normalised: "(3；4;5，)" loses its outer parentheses, semicolons and
		/// full-width commas become commas, and edge commas are trimmed, giving "3,4,5".
		/// </summary>
		public int GetRightCount(string asQuanXianFenLeiBiaoShis, string asFilter)
		{
			int li = -1;
			if(_DeptGroupUserSQL == "")
			{
				GetDeptGroupUserSQL();
				if(_DeptGroupUserSQL == "") return -1;
				_DeptGroupUserSQL = "(" + _DeptGroupUserSQL + ")";
			}
            string ls = asQuanXianFenLeiBiaoShis.TrimStart('(').TrimEnd(')');
            ls = ls.Replace("；", ",").Replace(";", ",").Replace("，", ",");
            ls = ls.Trim(',');
			_InnerSQL = "select Count(HangBiaoShi) from G_QuanXian where (quanxianbiaoshi in (" + 
				ls + ") and " + 
				"shifoushengxiao = '1' and (duixiangbiaoshi in " + _DeptGroupUserSQL + ") and ";
			_InnerSQL = _InnerSQL + "KaiShiRiQi <= '" + (DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "' and ";
			_InnerSQL = _InnerSQL + "JieShuRiQi >= '" + (DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "' )";
			// asFilter is added only when non-empty, in its own parentheses after the grouped base
			// conditions.
			if(asFilter != "")
			{
				_InnerSQL = _InnerSQL + " And (" + asFilter + ")";
			}
			PRITATO.KaiFaPingTai.Base.CDBBase cDB = new PRITATO.KaiFaPingTai.Base.CDBBase(_FuWuQiBiaoShi);
			string tmp = "";
			try
			{
				if(cDB.GetOnlyFieldValue(_InnerSQL, ref tmp) == "" && tmp!="") li = Convert.ToInt32(tmp);
			}
			catch(Exception err)
			{
				li = -1;
                _sErrInfo = err.Message;
			}
			cDB = null;
			return li;
		}

		/// <summary>
		/// Counts G_QuanXianSheZhi rows that match one permission index, object type and object id
		/// exactly and are granted to any of the user's ids. Returns -1 when no ids load or the
		/// query fails.
		/// </summary>
		public int GetRightCount(long alDuiXiangBiaoShi, int aiDuiXiangLeiXing, int aiQuanXianSuoYin)
		{
			int li = -1;
			if(_DeptGroupUserSQL == "")
			{
				GetDeptGroupUserSQL();
				if(_DeptGroupUserSQL == "") return -1;
				_DeptGroupUserSQL = "(" + _DeptGroupUserSQL + ")";
			}
			_InnerSQL = "Select Count(HangBiaoShi) From G_QuanXianSheZhi Where QuanXianSuoYin=" + aiQuanXianSuoYin.ToString();
			_InnerSQL = _InnerSQL + " And DuiXiangLeiXing=" + aiDuiXiangLeiXing.ToString();
			_InnerSQL = _InnerSQL + " And DuiXiangBiaoShi=" + alDuiXiangBiaoShi.ToString();
			_InnerSQL = _InnerSQL + " And CaoZuoDuiXiangBiaoShi in " + _DeptGroupUserSQL;
			PRITATO.KaiFaPingTai.Base.CDBBase cDB = new PRITATO.KaiFaPingTai.Base.CDBBase(_FuWuQiBiaoShi);
			string tmp = "";
			try
			{
				if(cDB.GetOnlyFieldValue(_InnerSQL, ref tmp) == "" && tmp!="") li = Convert.ToInt32(tmp);
			}
			catch(Exception err)
			{
				li = -1;
                _sErrInfo = err.Message;
			}
			cDB = null;
			return li;
		}

		/// <summary>
		/// Returns "" on success or an error message, and passes the visible category ids out
		/// through asDuiXiangBiaoShis, ';'-joined. It first loads the six level columns of every
		/// displayed G_WenJianZhongLei row granted to the user's ids with DuiXiangLeiXing=1.
		/// </summary>
		public string GetVisibleCatoLog(out string asDuiXiangBiaoShis)
		{
			string ls = "";
			asDuiXiangBiaoShis = "";
			if(_DeptGroupUserSQL == "")
			{
				GetDeptGroupUserSQL();
				// Because the return value carries errors here, missing ids produce a message
				// instead of -1.
				if(_DeptGroupUserSQL == "") return "获取用户所属部门组时发生错误！";
				_DeptGroupUserSQL = "(" + _DeptGroupUserSQL + ")";
			}
			_InnerSQL = "Select YiJiFenLeiBiaoShi,ErJiFenLeiBiaoShi,SanJiFenLeiBiaoShi,SiJiFenLeiBiaoShi,WuJiFenLeiBiaoShi,LiuJiFenLeiBiaoShi From G_WenJianZhongLei ";
			_InnerSQL = _InnerSQL + " Where XianShi=1 And BiaoShi In (";
			_InnerSQL = _InnerSQL + "Select DuiXiangBiaoShi From G_QuanXianSheZhi Where DuiXiangLeiXing=1 And CaoZuoDuiXiangBiaoShi in " + _DeptGroupUserSQL;
			_InnerSQL = _InnerSQL + ")";
			PRITATO.KaiFaPingTai.Base.CDBBase cDB = new PRITATO.KaiFaPingTai.Base.CDBBase(_FuWuQiBiaoShi);
			DataSet cDs = new DataSet();
			try
			{
				cDs = cDB.OpenData(_InnerSQL);
				Hashtable tmpHa = new Hashtable();
				for(int i=0; i<cDs.Tables[0].Rows.Count; i++)
				{
					DataRow tmpDr = cDs.Tables[0].Rows[i];
					string tmpStr = tmpDr[0].ToString();
					// Each row's levels are walked from the first, and the first -1 stops that
					// row. A row 5, 12, -1, ... adds 5 and 12 and ignores the deeper columns. The
					// Hashtable removes repeats across rows.
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
					tmpStr = tmpDr[1].ToString();
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
					tmpStr = tmpDr[2].ToString();
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
					tmpStr = tmpDr[3].ToString();
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
					tmpStr = tmpDr[4].ToString();
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
					tmpStr = tmpDr[5].ToString();
					if(tmpStr != "-1") {if(tmpHa[tmpStr] == null) tmpHa.Add(tmpStr, tmpStr);} else continue;
				}
				IDictionaryEnumerator ide = tmpHa.GetEnumerator();
				DataSet lcDs=null;
				while(ide.MoveNext())
				{
					string lsSub = ide.Value.ToString();
					// For a category the user administers, the CASE picks the column one level
					// below wherever lsSub appears, so the query lists its direct children.
					// Children already collected are skipped.
					if(IsBusyCatoAdmin(Convert.ToInt64(lsSub)))
					{
						string lsNewSql = "";
						lsNewSql = " Case When YiJiFenLeiBiaoShi=" + lsSub + " Then ErJiFenLeiBiaoShi ";
						lsNewSql = lsNewSql + " When ErJiFenLeiBiaoShi=" + lsSub + " Then SanJiFenLeiBiaoShi ";
						lsNewSql = lsNewSql + " When SanJiFenLeiBiaoShi=" + lsSub + " Then SiJiFenLeiBiaoShi ";
						lsNewSql = lsNewSql + " When SiJiFenLeiBiaoShi=" + lsSub + " Then WuJiFenLeiBiaoShi ";
						lsNewSql = lsNewSql + " When WuJiFenLeiBiaoShi=" + lsSub + " Then LiuJiFenLeiBiaoShi ";
						lsNewSql = lsNewSql + " Else -1 End ";
						lsNewSql = "Select Distinct " + lsNewSql + " From G_WenJianZhongLei Where XianShi=1 And (" + lsNewSql + ")<>-1 ";
						lsNewSql = lsNewSql + " And ( YiJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + " Or ErJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + " Or SanJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + " Or SiJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + " Or WuJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + " Or LiuJiFenLeiBiaoShi=" + lsSub;
						lsNewSql = lsNewSql + ")";
						lcDs = cDB.OpenData(lsNewSql);
						for(int i=0; i<lcDs.Tables[0].Rows.Count; i++)
						{
							if(tmpHa[lcDs.Tables[0].Rows[i][0].ToString()] != null)
								continue;
							asDuiXiangBiaoShis = asDuiXiangBiaoShis + lcDs.Tables[0].Rows[i][0].ToString() + ";";
						}
					}
					// Every collected category is output itself, after any of its children. The
					// order follows Hashtable enumeration, which is unspecified.
					asDuiXiangBiaoShis = asDuiXiangBiaoShis + ide.Value.ToString() + ";";
				}
				asDuiXiangBiaoShis = asDuiXiangBiaoShis.Trim(';');
			}
			catch(Exception err)
			{
				// On any failure the partial id list is discarded, so callers never see a
				// half-built result.
				ls = err.Message;
				asDuiXiangBiaoShis = "";
			}
			return ls;
		}
	}
}
