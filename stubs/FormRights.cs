// Stand-in for the platform's classes CForm, CFormTabs, CFormTab, CFormAttDocRights,
// CFormAttDocRight, CFormAttDocRightsDuiXiang and CLock (namespace
// PRITATO.KaiFaPingTai.FormPlat.DataWork): form tabs (G_BiaoDan), form, body and attachment rights
// (G_BiaoDanQuanXian for a document type, P_BiaoDanQuanXian for an instance) and record locks
// (P_SuoDing), read from PostgreSQL.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using PRITATO.KaiFaPingTai.Base;

namespace PRITATO.KaiFaPingTai.FormPlat.DataWork
{
	/// <summary>
	/// 正文及附件权限的对象标识（同CDocAttachRihtIndex）
	/// </summary>
	public enum CFormAttDocRightsDuiXiang
	{
		eDocWord = 101, eDocWrite = 102, eDocMark = 103, eDocCopyOut = 104, eDocPrint = 105,
		eForm = 200, eFormAttWrite = 201, eFormAttDelete = 202
	}

	/// <summary>
	/// 文种的表单
	/// </summary>
	public class CForm
	{
		private string _FuWuQiBiaoShi = "";
		private long _WenZhongBiaoShi = -1;
		private CFormTabs _FormTabs = new CFormTabs();

		public CForm(string asFuWuQiBiaoShi, long alWenZhongBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			_WenZhongBiaoShi = alWenZhongBiaoShi;
		}

		public CFormTabs FormTabs
		{
			get { return _FormTabs; }
		}

		/// <summary>
		/// 从G_BiaoDan载入该文种的所有表单页
		/// </summary>
		public string InitAllFormId()
		{
			_FormTabs = new CFormTabs();
			try
			{
				DataTable dt = CDBBase.Query("Select BiaoDanDaiMa From G_BiaoDan Where WenZhongBiaoShi=@wz Order By BiaoDanDaiMa",
					new NpgsqlParameter("wz", _WenZhongBiaoShi));
				foreach (DataRow row in dt.Rows)
					_FormTabs.Add(new CFormTab(row["BiaoDanDaiMa"].ToString()));
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}

	public class CFormTabs
	{
		private List<CFormTab> _Items = new List<CFormTab>();

		public int Count
		{
			get { return _Items.Count; }
		}

		public CFormTab Item(int index)
		{
			return _Items[index];
		}

		/// <summary>
		/// 按表单代码取表单页，没有时返回null
		/// </summary>
		public CFormTab Item(string asBiaoDanDaiMa)
		{
			foreach (CFormTab tab in _Items)
			{
				if (tab.BiaoDanDaiMa == asBiaoDanDaiMa) return tab;
			}
			return null;
		}

		internal void Add(CFormTab aoTab)
		{
			_Items.Add(aoTab);
		}
	}

	public class CFormTab
	{
		private string _BiaoDanDaiMa = "";
		private bool _ReadPermission = false;

		internal CFormTab(string asBiaoDanDaiMa)
		{
			_BiaoDanDaiMa = asBiaoDanDaiMa;
		}

		public string BiaoDanDaiMa
		{
			get { return _BiaoDanDaiMa; }
		}

		public bool ReadPermission
		{
			get { return _ReadPermission; }
			set { _ReadPermission = value; }
		}
	}

	/// <summary>
	/// 表单、正文、附件权限设置的集合
	/// </summary>
	public class CFormAttDocRights
	{
		private string _FuWuQiBiaoShi = "";
		private List<CFormAttDocRight> _Items = new List<CFormAttDocRight>();

		public CFormAttDocRights(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		public CFormAttDocRight Item(int index)
		{
			return _Items[index];
		}

		/// <summary>
		/// 载入文种实例的权限（P_BiaoDanQuanXian）
		/// </summary>
		public string Init(string asFilter, string asOrder)
		{
			return Load("P_BiaoDanQuanXian", asFilter, asOrder);
		}

		/// <summary>
		/// 载入文种模板的权限（G_BiaoDanQuanXian）
		/// </summary>
		public string InitByTemplate(string asFilter, string asOrder)
		{
			return Load("G_BiaoDanQuanXian", asFilter, asOrder);
		}

		private string Load(string asTable, string asFilter, string asOrder)
		{
			_Items.Clear();
			try
			{
				foreach (DataRow row in CDBBase.Query(CDBBase.SelectSQL(asTable, asFilter, asOrder)).Rows)
					_Items.Add(new CFormAttDocRight(row));
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return "";
		}
	}

	public class CFormAttDocRight
	{
		private int _QuanXianDuiXiang = 0;
		private int _DuiXiangBiaoShi = 0;
		private int _QuanXianLeiXing = 0;
		private string _BiaoDanDaiMa = "";
		private string _HuanJieQuanXian = "";
		private string _XiTongQuanXian = "";

		internal CFormAttDocRight(DataRow aoRow)
		{
			_QuanXianDuiXiang = Convert.ToInt32(aoRow["QuanXianDuiXiang"]);
			_DuiXiangBiaoShi = Convert.ToInt32(aoRow["DuiXiangBiaoShi"]);
			_QuanXianLeiXing = Convert.ToInt32(aoRow["QuanXianLeiXing"]);
			_BiaoDanDaiMa = aoRow["BiaoDanDaiMa"].ToString();
			_HuanJieQuanXian = aoRow["HuanJieQuanXian"].ToString();
			_XiTongQuanXian = aoRow["XiTongQuanXian"].ToString();
		}

		/// <summary>
		/// 权限对象：0表单，1正文，2附件
		/// </summary>
		public int QuanXianDuiXiang
		{
			get { return _QuanXianDuiXiang; }
		}

		/// <summary>
		/// 对象标识，见CFormAttDocRightsDuiXiang
		/// </summary>
		public int DuiXiangBiaoShi
		{
			get { return _DuiXiangBiaoShi; }
		}

		public int QuanXianLeiXing
		{
			get { return _QuanXianLeiXing; }
		}

		public string BiaoDanDaiMa
		{
			get { return _BiaoDanDaiMa; }
		}

		public string HuanJieQuanXian
		{
			get { return _HuanJieQuanXian; }
		}

		public string XiTongQuanXian
		{
			get { return _XiTongQuanXian; }
		}
	}

	/// <summary>
	/// 记录的锁定（P_SuoDing）
	/// </summary>
	public class CLock
	{
		private string _FuWuQiBiaoShi = "";
		private string _FangWenZhe = "";

		public CLock(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		/// <summary>
		/// 锁定该记录的其他用户的名字
		/// </summary>
		public string FangWenZhe
		{
			get { return _FangWenZhe; }
		}

		/// <summary>
		/// 该记录是否被其他用户锁定
		/// </summary>
		public bool isLockedByOther(long alUserBiaoShi, long alWenZhongBiaoShi, long alHangBiaoShi)
		{
			_FangWenZhe = "";
			DataTable dt = CDBBase.Query("Select FangWenZhe From P_SuoDing Where WenZhongBiaoShi=@wz And HangBiaoShi=@id And FangWenZheBiaoShi<>@user",
				new NpgsqlParameter("wz", alWenZhongBiaoShi), new NpgsqlParameter("id", alHangBiaoShi), new NpgsqlParameter("user", alUserBiaoShi));
			if (dt.Rows.Count == 0) return false;
			_FangWenZhe = dt.Rows[0]["FangWenZhe"].ToString();
			return true;
		}
	}
}
