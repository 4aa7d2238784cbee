// Stand-in for the platform's classes CUser (PingTaiData.DeptAndUser), CWenJianZhongLei
// (PingTaiData.WenZhong), CYeWuLeiXing (PingTaiData.YeWu) and CMainSysData (PingTaiData.InstData):
// a user, a document type, its business type and a record of its main table, read from PostgreSQL.
using System;
using System.Data;
using Npgsql;
using PRITATO.KaiFaPingTai.Base;

namespace PRITATO.KaiFaPingTai.PingTaiData.DeptAndUser
{
	/// <summary>
	/// 当前用户
	/// </summary>
	public class CUser
	{
		private long _DanWeiBiaoShi = -1;

		public long DanWeiBiaoShi
		{
			get { return _DanWeiBiaoShi; }
			set { _DanWeiBiaoShi = value; }
		}
	}
}

namespace PRITATO.KaiFaPingTai.PingTaiData.WenZhong
{
	/// <summary>
	/// 文种（G_WenJianZhongLei的一行）
	/// </summary>
	public class CWenJianZhongLei
	{
		private string _FuWuQiBiaoShi = "";
		private long _HangBiaoShi = -1;
		private int _QiYongLiuCheng = 0;

		public CWenJianZhongLei(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		public long HangBiaoShi
		{
			get { return _HangBiaoShi; }
		}

		public int QiYongLiuCheng
		{
			get { return _QiYongLiuCheng; }
		}

		public string OpenData(string asBiaoShi)
		{
			_HangBiaoShi = -1;
			try
			{
				DataTable dt = CDBBase.Query("Select BiaoShi,QiYongLiuCheng From G_WenJianZhongLei Where BiaoShi=@id",
					new NpgsqlParameter("id", Convert.ToInt64(asBiaoShi)));
				if (dt.Rows.Count > 0)
				{
					_HangBiaoShi = Convert.ToInt64(dt.Rows[0]["BiaoShi"]);
					_QiYongLiuCheng = Convert.ToInt32(dt.Rows[0]["QiYongLiuCheng"]);
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}
}

namespace PRITATO.KaiFaPingTai.PingTaiData.YeWu
{
	/// <summary>
	/// 文种的业务类型（G_YeWuLeiXing的一行），YeWuZhuBiao为主数据表名
	/// </summary>
	public class CYeWuLeiXing
	{
		private string _FuWuQiBiaoShi = "";
		private long _HangBiaoShi = -1;
		private string _YeWuZhuBiao = "";

		public CYeWuLeiXing(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		public long HangBiaoShi
		{
			get { return _HangBiaoShi; }
		}

		public string YeWuZhuBiao
		{
			get { return _YeWuZhuBiao; }
		}

		public string OpenData(long alWenZhongBiaoShi)
		{
			_HangBiaoShi = -1;
			try
			{
				DataTable dt = CDBBase.Query("Select HangBiaoShi,YeWuZhuBiao From G_YeWuLeiXing Where WenZhongBiaoShi=@wz",
					new NpgsqlParameter("wz", alWenZhongBiaoShi));
				if (dt.Rows.Count > 0)
				{
					_HangBiaoShi = Convert.ToInt64(dt.Rows[0]["HangBiaoShi"]);
					_YeWuZhuBiao = dt.Rows[0]["YeWuZhuBiao"].ToString();
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}
}

namespace PRITATO.KaiFaPingTai.PingTaiData.InstData
{
	/// <summary>
	/// 主数据表中一条记录的系统数据
	/// </summary>
	public class CMainSysData
	{
		private string _FuWuQiBiaoShi = "";
		private string _TableName = "";
		private long _HangBiaoShi = -1;
		private int _QiYongLiuCheng = 0;
		private long _ZhuanGaoRenBiaoShi = -1;
		private long _ZhuanWenDanWeiBiaoShi = -1;

		public CMainSysData(string asFuWuQiBiaoShi, string asTableName)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			_TableName = asTableName;
		}

		public long HangBiaoShi
		{
			get { return _HangBiaoShi; }
		}

		public int QiYongLiuCheng
		{
			get { return _QiYongLiuCheng; }
		}

		public long ZhuanGaoRenBiaoShi
		{
			get { return _ZhuanGaoRenBiaoShi; }
		}

		public long ZhuanWenDanWeiBiaoShi
		{
			get { return _ZhuanWenDanWeiBiaoShi; }
		}

		/// <summary>
		/// 主数据表是否有该字段
		/// </summary>
		public bool HasField(string asFieldName)
		{
			DataTable dt = CDBBase.Query("Select count(*) From information_schema.columns Where table_name=lower(@t) And column_name=lower(@c)",
				new NpgsqlParameter("t", _TableName), new NpgsqlParameter("c", asFieldName));
			return Convert.ToInt64(dt.Rows[0][0]) > 0;
		}

		public string OpenData(long alHangBiaoShi)
		{
			_HangBiaoShi = -1;
			try
			{
				DataTable dt = CDBBase.Query("Select HangBiaoShi,QiYongLiuCheng,ZhuanGaoRenBiaoShi,ZhuanWenDanWeiBiaoShi From " + _TableName + " Where HangBiaoShi=@id",
					new NpgsqlParameter("id", alHangBiaoShi));
				if (dt.Rows.Count > 0)
				{
					_HangBiaoShi = Convert.ToInt64(dt.Rows[0]["HangBiaoShi"]);
					_QiYongLiuCheng = Convert.ToInt32(dt.Rows[0]["QiYongLiuCheng"]);
					_ZhuanGaoRenBiaoShi = Convert.ToInt64(dt.Rows[0]["ZhuanGaoRenBiaoShi"]);
					_ZhuanWenDanWeiBiaoShi = Convert.ToInt64(dt.Rows[0]["ZhuanWenDanWeiBiaoShi"]);
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}
}
