// Stand-in for the platform's form objects CDataWork, CFlowData, CBusyData, CProp, CDoc, CAttachs
// and CAttach (namespace PRITATO.KaiFaPingTai.FormPlat.DataWork): plain holders that the form
// platform fills and the rights classes read and set.
using System.Collections.Generic;
using PRITATO.KaiFaPingTai.PingTaiData.DeptAndUser;
using PRITATO.KaiFaPingTai.PingTaiData.YeWu;

namespace PRITATO.KaiFaPingTai.FormPlat.DataWork
{
	/// <summary>
	/// 当前数据操作实例
	/// </summary>
	public class CDataWork
	{
		private CFlowData _FlowData = null;
		private CFormAttDocRights _FormDocAttachsRights = null;
		private CForm _Form = null;
		private CBusyData _BusyData = null;
		private CUser _CurUser = null;

		public CFlowData FlowData
		{
			get { return _FlowData; }
			set { _FlowData = value; }
		}

		public CFormAttDocRights FormDocAttachsRights
		{
			get { return _FormDocAttachsRights; }
			set { _FormDocAttachsRights = value; }
		}

		public CForm Form
		{
			get { return _Form; }
			set { _Form = value; }
		}

		public CBusyData BusyData
		{
			get { return _BusyData; }
			set { _BusyData = value; }
		}

		public CUser CurUser
		{
			get { return _CurUser; }
			set { _CurUser = value; }
		}
	}

	/// <summary>
	/// 流程数据：当前环节（0为无）、当前用户参与过的环节（用;分隔）、流程是否结束
	/// </summary>
	public class CFlowData
	{
		private long _HuanJieBiaoShi = 0;
		private string _AllStepsOfCurUserJoined = "";
		private bool _FlowHasEnd = false;

		public long HuanJieBiaoShi
		{
			get { return _HuanJieBiaoShi; }
			set { _HuanJieBiaoShi = value; }
		}

		public string AllStepsOfCurUserJoined
		{
			get { return _AllStepsOfCurUserJoined; }
			set { _AllStepsOfCurUserJoined = value; }
		}

		public bool FlowHasEnd
		{
			get { return _FlowHasEnd; }
			set { _FlowHasEnd = value; }
		}
	}

	public class CBusyData
	{
		private CYeWuLeiXing _YeWuLeiXing = null;

		public CYeWuLeiXing YeWuLeiXing
		{
			get { return _YeWuLeiXing; }
			set { _YeWuLeiXing = value; }
		}
	}

	/// <summary>
	/// 表单字段及其读写权限设置
	/// </summary>
	public class CProp
	{
		private CDataWork _CurDataWork = null;
		private bool _ReadPermission = false;
		private bool _WritePermission = false;
		private int _DuQuanXianLeiXing = 0;
		private string _DuQuanXianHuanJie = "";
		private string _DuXiTongQuanXian = "";
		private int _XieQuanXianLeiXing = 0;
		private string _XieQuanXianHuanJie = "";
		private string _XieXiTongQuanXian = "";
		private int _LaiYuanLeiXing = 0;

		public CDataWork CurDataWork
		{
			get { return _CurDataWork; }
			set { _CurDataWork = value; }
		}

		public bool ReadPermission
		{
			get { return _ReadPermission; }
			set { _ReadPermission = value; }
		}

		public bool WritePermission
		{
			get { return _WritePermission; }
			set { _WritePermission = value; }
		}

		public int DuQuanXianLeiXing
		{
			get { return _DuQuanXianLeiXing; }
			set { _DuQuanXianLeiXing = value; }
		}

		public string DuQuanXianHuanJie
		{
			get { return _DuQuanXianHuanJie; }
			set { _DuQuanXianHuanJie = value; }
		}

		public string DuXiTongQuanXian
		{
			get { return _DuXiTongQuanXian; }
			set { _DuXiTongQuanXian = value; }
		}

		public int XieQuanXianLeiXing
		{
			get { return _XieQuanXianLeiXing; }
			set { _XieQuanXianLeiXing = value; }
		}

		public string XieQuanXianHuanJie
		{
			get { return _XieQuanXianHuanJie; }
			set { _XieQuanXianHuanJie = value; }
		}

		public string XieXiTongQuanXian
		{
			get { return _XieXiTongQuanXian; }
			set { _XieXiTongQuanXian = value; }
		}

		public int LaiYuanLeiXing
		{
			get { return _LaiYuanLeiXing; }
			set { _LaiYuanLeiXing = value; }
		}
	}

	/// <summary>
	/// 正文权限
	/// </summary>
	public class CDoc
	{
		private bool _ReadPermission = false;
		private bool _WritePermission = false;
		private bool _PrintPermission = false;
		private bool _MarkPermission = false;
		private bool _CopyOutPermission = false;

		public bool ReadPermission
		{
			get { return _ReadPermission; }
			set { _ReadPermission = value; }
		}

		public bool WritePermission
		{
			get { return _WritePermission; }
			set { _WritePermission = value; }
		}

		public bool PrintPermission
		{
			get { return _PrintPermission; }
			set { _PrintPermission = value; }
		}

		public bool MarkPermission
		{
			get { return _MarkPermission; }
			set { _MarkPermission = value; }
		}

		public bool CopyOutPermission
		{
			get { return _CopyOutPermission; }
			set { _CopyOutPermission = value; }
		}
	}

	/// <summary>
	/// 附件集合及其权限
	/// </summary>
	public class CAttachs
	{
		private bool _AddPermission = false;
		private bool _ReadPermission = false;
		private List<CAttach> _Items = new List<CAttach>();

		public bool AddPermission
		{
			get { return _AddPermission; }
			set { _AddPermission = value; }
		}

		public bool ReadPermission
		{
			get { return _ReadPermission; }
			set { _ReadPermission = value; }
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		public CAttach Item(int index)
		{
			return _Items[index];
		}

		public void Add(CAttach aoAttach)
		{
			_Items.Add(aoAttach);
		}
	}

	public class CAttach
	{
		private bool _DeletePermission = false;

		public bool DeletePermission
		{
			get { return _DeletePermission; }
			set { _DeletePermission = value; }
		}
	}
}
