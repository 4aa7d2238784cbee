/*
 * Builds SQL text from user ids and right names, runs it through SysData, and returns datasets,
 * counts or classification level codes. The department queries gather the ids stored in a user's
 * unit-level columns (YiJi through LiuJi, plus Zu), skipping -1. The rights checks count active
 * G_QuanXian rows owned by the user or any of those units whose date range covers today.
 * GetMiJiKongZhiQuanXian combines the level derived from the login method with a rights-based
 * level, but only when the control switch is 1, and keeps the login-method level in DengLuMiJi.
 */
using System;
using System.Data;
using System.Globalization;
using PRITATO.KaiFaPingTai.PingTaiData.SysRight;
using PRITATO.KaiFaPingTai.PingTaiData.DeptAndUser;
using PRITATO.KaiFaPingTai.Base;

namespace PRITATO.KaiFaPingTai.RightModel
{
	/// <summary>
    /// CKaiFaPingTaiSysRight ///客户端对象
	/// </summary>
	public class CSysRight
	{
		#region 对象属性
		/// <summary>
		/// Only the three department query methods write this; the rights and level methods build
		/// their SQL in locals.
		/// </summary>
		public string InnerSQL
		{
			get
			{
				return _InnerSQL;
			}
			set
			{
				_InnerSQL = value;
			}
		}
		#endregion

		#region 私有属性值
		private string _InnerSQL= "";
		// 设置当前用户登陆方式的权值。自动设置登陆密级的时候可以从此获取。
		private string _strDengLuFangShi = "99";
		/// <summary>
		/// 当前用户的登陆密级，只有使用Get方法取值才有效。默认最小密级为内部知悉。若查询到此值不符合要求则返回 20。
		/// </summary>
		private int _iDengLuMiJi = 20;
		#endregion

		public CSysRight()
		{
			// 设置当前用户登陆方式的权值。自动设置登陆密级的时候可以从此获取。
			_strDengLuFangShi = PRITATO.KaiFaPingTai.Base.CStaticValue.LogType;
		}
		
		
		#region 获取系统权限所需用户信息
		public DataSet GetDeptGroupUser(long alUserBiaoShi)
		{
			// The derived table unions the user's own BiaoShi with every unit column not equal to
			// -1, and the join returns full DW_JiGouFenLei rows for those ids. For example, user 5
			// with YiJi 1, ErJi 2 and the rest -1 yields the rows for 5, 1 and 2. UNION removes
			// repeated ids.
			_InnerSQL =
				"Select * " +
				"From Dw_JiGouFenLei a inner join (\r\n" +
				"Select BiaoShi From Dw_JiGouFenLei Where biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select YiJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where YiJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select ErJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where ErJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select SanJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where SanJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select SiJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where SiJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select WuJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where WuJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select LiuJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where LiuJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" + 
				"Select ZuBiaoShi BiaoShi From DW_JiGouFenLei Where ZuBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" + 
				")\r\n" + 
				"b on a.biaoshi=b.biaoshi";
			SysData x = new SysData() ;
			return x.OpenData(_InnerSQL);
		}

		/// <summary>
		/// 获取用户部门的唯一部门编号
		/// </summary>
		/// <param name="alUserBiaoShi"></param>
		/// <returns></returns>
		public DataSet GetDeptGroupUserBiaoShi(long alUserBiaoShi)
		{
			// The same id set as GetDeptGroupUser, returned as bare BiaoShi values without the
			// join.
			_InnerSQL =
				"\r\nSelect BiaoShi From Dw_JiGouFenLei Where biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select YiJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where YiJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select ErJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where ErJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select SanJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where SanJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select SiJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where SiJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select WuJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where WuJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select LiuJiDanWeiBiaoShi BiaoShi From DW_JiGouFenLei Where LiuJiDanWeiBiaoShi<>-1 And biaoshi= " + alUserBiaoShi + "\r\n" +
				"union \r\n" +
				"Select ZuBiaoShi BiaoShi From DW_JiGouFenLei Where ZuBiaoShi<>-1 And biaoshi= " + alUserBiaoShi;

			SysData x = new SysData();
			return x.OpenData(_InnerSQL);
		}
		/// <summary>
		/// 获取用户部门及所有下级部门的唯一部门编号
		/// </summary>
		/// <param name="alUserBiaoShi"></param>
		/// <returns></returns>
		public DataSet GetDeptAndChildDeptBiaoShi(long alUserBiaoShi)
		{
			string sWhere = "";
			// The CASE picks the deepest set level, meaning the first level that is not -1 while
			// the next one is. For example, YiJi 1, ErJi 2, SanJi -1 gives 2. If YiJi is -1, no
			// branch matches and LiuJiDanWeiBiaoShi is used.
			sWhere = "Case When B.YiJiDanWeiBiaoShi<>-1 And B.ErJiDanWeiBiaoShi=-1 Then B.YiJiDanWeiBiaoShi ";
			sWhere += "When B.ErJiDanWeiBiaoShi<>-1 And B.SanJiDanWeiBiaoShi=-1 Then B.ErJiDanWeiBiaoShi ";
			sWhere += "When B.SanJiDanWeiBiaoShi<>-1 And B.SiJiDanWeiBiaoShi=-1 Then B.SanJiDanWeiBiaoShi ";
			sWhere += "When B.SiJiDanWeiBiaoShi<>-1 And B.WuJiDanWeiBiaoShi=-1 Then B.SiJiDanWeiBiaoShi ";
			sWhere += "When B.WuJiDanWeiBiaoShi<>-1 And B.LiuJiDanWeiBiaoShi=-1 Then B.WuJiDanWeiBiaoShi ";
			sWhere += "Else B.LiuJIDanWeiBiaoSHi End ";

			// B must be the user row (JiLuLeiXing 2). The query returns A rows with JiLuLeiXing 0
			// that have the chosen id in any of their six level columns.
			_InnerSQL = "select A.BiaoShi from DW_JiGouFenLei A ,DW_JiGouFenlei B ";
			_InnerSQL += "Where B.BiaoShi=" + alUserBiaoShi.ToString() + " And B.JiLuLeiXing=2 And ";
			_InnerSQL += sWhere;
			_InnerSQL += "In (A.YiJiDanWeiBiaoShi,A.ErJiDanWeiBiaoShi,A.SanJiDanWeiBiaoShi,A.SiJiDanWeiBiaoShi,";
			_InnerSQL += "A.WuJiDanWeiBiaoShi,A.LiuJIDanWeiBiaoSHi) ";
			_InnerSQL += "And A.JiLuLeiXing=0 ";

			SysData x = new SysData();
			return x.OpenData(_InnerSQL);
		}
		#endregion


		#region 自动设置登陆密级，并且实现给定文种权限的判断
		/// <summary>
		/// 当前用户的登陆密级。由本类自动设置登陆密级，公文类可直接Get取值。
		/// </summary>
		public int DengLuMiJi
		{
			get
			{
				return _iDengLuMiJi;
			}
		}
		/// <summary>
		/// 用户登陆方式的权值，取值范围[1,99]，权值越小可解密公文越多
		/// </summary>
		public string DengLuFangShi
		{
			get
			{
				return _strDengLuFangShi;
			}
			set
			{
				_strDengLuFangShi = value;
			}
		}
		/// <summary>
		/// 查询密级控制用户的密级权限全开状态.
		/// </summary>
		/// <returns>权限状态码，1为系统全开，其它为关闭全开</returns>
		private int MiJiChaXunKongZhi()
		{
			int iRet = 0;
			SysData x = new SysData() ;

			try
			{
					string strCmd = "SELECT ZhuangTai FROM G_XiTongKongZhi WHERE ZhuangTaiDaiMa = 'MiJiChaXunKongZhi'";
					string strRet = "";

					// An empty return from GetOnlyFieldValue is treated as success. The result
					// stays 0 on an error, an empty value or a non-numeric value, because the
					// conversion exception is swallowed.
					if ( "" == x.GetOnlyFieldValue(strCmd, out strRet)
						&& "" != strRet )
					{
						iRet = Convert.ToInt32(strRet);
					}
			}
			catch {}

			x = null;
			return iRet;

		}
		/// <summary>
		/// 查询系统控制状态.保存在标识为1000上
		/// </summary>
		/// <returns>权限状态码，1为系统全开，其它为关闭全开</returns>
		public int XiTongKongZhiZhuanTai(string asZhuangTaiDaiMa)
		{
			int iRet = 0;
			SysData x = new SysData() ;

			try
			{
				// Apostrophes are doubled so the code stays inside the string literal, and a null
				// code becomes an empty one.
				string strCmd = "SELECT ZhuangTai FROM G_XiTongKongZhi WHERE ZhuangTaiDaiMa = '" + (asZhuangTaiDaiMa == null ? "" : asZhuangTaiDaiMa.Replace("'", "''")) + "'";
				string strRet = "";

				if ( "" == x.GetOnlyFieldValue(strCmd, out strRet)
					&& "" != strRet )
				{
					iRet = Convert.ToInt32(strRet);
				}
			}
			catch {}
			return iRet;
		}
		/// <summary>
		/// 自动确定用户的最小密级
		/// </summary>
		/// <param name="asDengLuFangShi">传入的用户登陆方式标识字符串，用;分隔</param>
		/// <returns>数字化的密级代码</returns>
		public int GetDengLuMiJi( string asDengLuFangShi )
		{
			int iRet = 20;
			SysData x = new SysData() ;

			try
			{
				// Semicolons become commas and trailing commas are dropped, so "1;3;" turns into
				// "1,3".
				string strIds = asDengLuFangShi.Replace(";",",").Trim().TrimEnd(',');
				foreach (char ch in strIds)
				{
					// 只允许数字标识列表
					if ((ch < '0' || ch > '9') && ch != ',' && ch != '-' && !char.IsWhiteSpace(ch))
						return iRet;
				}
				string strCmd = "SELECT min(MiJiBiaoShi) FROM G_MiJiKongZhi WHERE DengLuFangShiBiaoShi in( " + strIds + ")";
				string strRet = "";

				if ( "" == x.GetOnlyFieldValue(strCmd, out strRet)
					&& null != strRet
					&& "" != strRet )
				{
					// MIN picks the smallest MiJiBiaoShi among the listed login methods. If no row
					// is found, the result stays 20.
					iRet = Convert.ToInt32(strRet);
				}
			}
			catch
			{
				iRet = -2;
			}

			return iRet;

		}
		/// <summary>
		/// 查询密级权限：返回用户所能查询的最大密级代码
		/// </summary>
		/// <param name="alUserBiaoShi">用户标识</param>
		/// <returns>返回用户所能查询的最大密级代码</returns>
		public int GetMiJiKongZhiQuanXian(long alUserBiaoShi)
		{
			int iRet = -1;
			int iTemp = -1;
			try
			{
				_iDengLuMiJi = this.GetDengLuMiJi(_strDengLuFangShi);
				// A -2 from GetDengLuMiJi is returned as is, before the switch is read.
				if (_iDengLuMiJi == -2)
				{
					iRet = _iDengLuMiJi;
					return iRet;
				}
				// Rights are checked only when the switch is 1, from the first name down, and the
				// first one held wins (0 to 4, or 20 if none is held). Otherwise iTemp stays -1.
				if (MiJiChaXunKongZhi() == 1)
				{
					if (0 < HasRight(alUserBiaoShi,"绝密文种查询权"))
						iTemp = 0;
					else if (0 < HasRight(alUserBiaoShi,"机密文种查询权"))
						iTemp = 1;
					else if (0 < HasRight(alUserBiaoShi,"秘密文种查询权"))
						iTemp = 2;
					else if (0 < HasRight(alUserBiaoShi,"内部文种查询权"))
						iTemp = 3;
					else if (0 < HasRight(alUserBiaoShi,"公开文种查询权"))
						iTemp = 4;
					else
						iTemp = 20;
				}
				// The larger code wins. For example, rights give 1 and the login level is 3, so
				// the result is 3. With the switch off, -1 against 20 gives 20.
				iRet = iTemp > _iDengLuMiJi ? iTemp : _iDengLuMiJi;

			}
			catch
			{
				iRet = -2;
			}

			return iRet;
		}
		/// <summary>
		/// 自定义函数 - 用户权限检查
		/// </summary>
		/// <param name="alDuiXiangBiaoShi">当前用户标识即权限拥有者标识</param>
		/// <param name="asRightName">所要检查的权限名称</param>
		/// <returns></returns>
		public int HasRight(long alDuiXiangBiaoShi, string asRightName)
		{
			int iRet = 0;			// 启用的权限条数默认值为0，表明该用户无相应权限
			string strDuiXiangBiaoShi = alDuiXiangBiaoShi.ToString();	// 当前用户标识即权限拥有者标识
			// Apostrophes are doubled so the name stays inside the literal; null becomes an empty
			// name.
			string strRightName = asRightName == null ? "" : asRightName.Replace("'", "''");
			// The query counts effective rows (shifoushengxiao '1') for the named right class. The
			// owner must be the user or one of the user's Zu or unit ids. Today's date in yyyyMMdd
			// form must lie between KaiShiRiQi and JieShuRiQi, compared as strings.
			string strRightHead = 
				"select Count(HangBiaoShi) from G_QuanXian where quanxianbiaoshi in (select BiaoShi from G_QuanXianFenLei where mingcheng = '" + strRightName + "') and shifoushengxiao = '1' and (duixiangbiaoshi = '" + strDuiXiangBiaoShi + "' or duixiangbiaoshi in (select ZuBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select YiJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select ErJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select SanJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select SiJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select WuJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select LiuJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') ) and KaiShiRiQi <= '" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and JieShuRiQi >= '" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' ";
			
			string strRight = strRightHead;			// 检查pubo权限
			
			string strRet = "";					// 检查SQL后返回的状态
			SysData x = new SysData();
			
			try
			{
				if (""==x.GetOnlyFieldValue(strRight,out strRet))
				{
					iRet = Convert.ToInt32(strRet);
				}
				else
				{
					// A non-empty return is treated as a query failure and reported as -1, as is a
					// failed conversion below.
					iRet = -1;
				}
			}
			catch
			{
				iRet = -1;
			}
			finally
			{
				x = null;
			}			
			return iRet;
		}

		#endregion


		#region 判断当前用户权限
		/// <summary>
		/// 判断当前用户和权限标识生成SQL语句并返回结果
		/// </summary>
		/// <param name="alDuiXiangBiaoShi">当前用户标识</param>
		/// <param name="alQuanXianHangBiaoShi">权限标识</param>
		/// <returns>如果返回的值大于0说明有该权限</returns>
		public int HasRight(long alDuiXiangBiaoShi, long alQuanXianHangBiaoShi)
		{
			int iRet = 0;			// 启用的权限条数默认值为0，表明该用户无相应权限
			string strDuiXiangBiaoShi = alDuiXiangBiaoShi.ToString();	// 当前用户标识即权限拥有者标识
			// The same count as the name-based overload, except the right is matched directly by
			// its quanxianbiaoshi value.
			string strRightHead =
				"select Count(HangBiaoShi) from G_QuanXian where quanxianbiaoshi= " + alQuanXianHangBiaoShi.ToString() + " and shifoushengxiao = '1' and (duixiangbiaoshi = '" + strDuiXiangBiaoShi + "' or duixiangbiaoshi in (select ZuBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select YiJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select ErJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select SanJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select SiJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select WuJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') or duixiangbiaoshi in (select LiuJiDanWeiBiaoShi from dw_jigoufenlei where biaoshi = '" + strDuiXiangBiaoShi + "') ) and KaiShiRiQi <= '" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and JieShuRiQi >= '" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' ";

			string strRight = strRightHead;			// 检查pubo权限

			string strRet = "";					// 检查SQL后返回的状态
			
			SysData x = new SysData();

			try
			{
				if (""==x.GetOnlyFieldValue(strRight,out strRet))
				{
					iRet = Convert.ToInt32(strRet);
				}
				else
				{
					iRet = -1;
				}
			}
			catch
			{
				iRet = -1;
			}
			finally
			{
				x = null;
			}

			return iRet;
		}
		#endregion

		#region 判断开发平台管理员
		/// <summary>
		/// 判断当前用户是否为开发平台管理员，即是否具有"开发平台管理员"权限
		/// </summary>
		/// <param name="alUserBiaoShi">当前用户标识</param>
		/// <returns></returns>
		public bool IsKaiFaPingTaiAdmin(long alUserBiaoShi)
		{
			// A -1 query failure counts as not being an administrator.
			return HasRight(alUserBiaoShi, "开发平台管理员") > 0;
		}
		#endregion

	}
}
