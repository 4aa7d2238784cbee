// Stand-in for the platform's classes CDaiLi, CDaiLi_Cols, CXiTongKongZhi and CXiTongKongZhi_Cols
// (namespace PRITATO.KaiFaPingTai.PingTaiData.SysRight): delegations (G_DaiLi) and control switches
// (G_XiTongKongZhi, G_YeWuKongZhi), read from PostgreSQL.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using PRITATO.KaiFaPingTai.Base;

namespace PRITATO.KaiFaPingTai.PingTaiData.SysRight
{
	/// <summary>
	/// 代理设置（G_DaiLi的一行）
	/// </summary>
	public class CDaiLi
	{
		private string _FuWuQiBiaoShi = "";
		private long _WenJianZhongLei = -1;
		private long _SheZhiRenBiaoShi = -1;

		public CDaiLi(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		internal CDaiLi(string asFuWuQiBiaoShi, DataRow aoRow) : this(asFuWuQiBiaoShi)
		{
			_WenJianZhongLei = Convert.ToInt64(aoRow["WenJianZhongLei"]);
			_SheZhiRenBiaoShi = Convert.ToInt64(aoRow["SheZhiRenBiaoShi"]);
		}

		public long WenJianZhongLei
		{
			get { return _WenJianZhongLei; }
		}

		public long SheZhiRenBiaoShi
		{
			get { return _SheZhiRenBiaoShi; }
		}

		/// <summary>
		/// 现在有效的、把该文种委托给该用户的委托人标识，用逗号隔开
		/// </summary>
		public string GetWeiTuoRenBiaoShis(long alWenZhongBiaoShi, long alUserBiaoShi)
		{
			DataTable dt = CDBBase.Query("Select Distinct SheZhiRenBiaoShi From G_DaiLi Where DaiLiRenBiaoShi=@user And WenJianZhongLei=@wz"
				+ " And localtimestamp>=DaiLiKaiShiShiJian And localtimestamp<=DaiLiJieShuShiJian Order By SheZhiRenBiaoShi",
				new NpgsqlParameter("user", alUserBiaoShi), new NpgsqlParameter("wz", alWenZhongBiaoShi));
			string sResult = "";
			foreach (DataRow row in dt.Rows)
			{
				sResult += (sResult == "" ? "" : ",") + row[0].ToString();
			}
			return sResult;
		}
	}

	public class CDaiLi_Cols
	{
		private string _FuWuQiBiaoShi = "";
		private List<CDaiLi> _Items = new List<CDaiLi>();

		public CDaiLi_Cols(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		public CDaiLi Item(int index)
		{
			return _Items[index];
		}

		public string Init(string asFilter, string asOrder)
		{
			_Items.Clear();
			try
			{
				foreach (DataRow row in CDBBase.Query(CDBBase.SelectSQL("G_DaiLi", asFilter, asOrder)).Rows)
					_Items.Add(new CDaiLi(_FuWuQiBiaoShi, row));
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}

	/// <summary>
	/// 系统控制状态（G_XiTongKongZhi或G_YeWuKongZhi的一行）
	/// </summary>
	public class CXiTongKongZhi
	{
		private long _GuanLianBiaoShi = -1;
		private int _JiLuLeiXing = 0;
		private string _ZhuangTaiDaiMa = "";
		private int _ZhuangTai = 0;

		internal CXiTongKongZhi(DataRow aoRow)
		{
			_GuanLianBiaoShi = Convert.ToInt64(aoRow["GuanLianBiaoShi"]);
			_JiLuLeiXing = Convert.ToInt32(aoRow["JiLuLeiXing"]);
			_ZhuangTaiDaiMa = aoRow["ZhuangTaiDaiMa"].ToString();
			_ZhuangTai = Convert.ToInt32(aoRow["ZhuangTai"]);
		}

		public long GuanLianBiaoShi
		{
			get { return _GuanLianBiaoShi; }
		}

		public int JiLuLeiXing
		{
			get { return _JiLuLeiXing; }
		}

		public string ZhuangTaiDaiMa
		{
			get { return _ZhuangTaiDaiMa; }
		}

		public int ZhuangTai
		{
			get { return _ZhuangTai; }
		}
	}

	public class CXiTongKongZhi_Cols
	{
		private string _FuWuQiBiaoShi = "";
		private string _TableName = "";
		private string _InnerSQL = "";
		private List<CXiTongKongZhi> _Items = new List<CXiTongKongZhi>();

		public CXiTongKongZhi_Cols(string asFuWuQiBiaoShi, string asTableName)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			_TableName = asTableName;
		}

		public string InnerSQL
		{
			get { return _InnerSQL; }
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		public CXiTongKongZhi Item(int index)
		{
			return _Items[index];
		}

		public string Init(string asFilter, string asOrder)
		{
			_Items.Clear();
			_InnerSQL = CDBBase.SelectSQL(_TableName, asFilter, asOrder);
			try
			{
				foreach (DataRow row in CDBBase.Query(_InnerSQL).Rows)
					_Items.Add(new CXiTongKongZhi(row));
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}
}
