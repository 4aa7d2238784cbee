/*
 * Defines the status and type codes used for processors and templates, and CProcessor, which for
 * one server id, user id and document type id looks up three things only when first read and then
 * caches them: the user's department list, the template right index and the template-admin flag.
 * All three lookups go through one CModuleRight. It is created on first need from the server and
 * user ids, unless a caller has set ModuleRight beforehand. A failed lookup is passed to
 * WriteErrInfo, which records it in ErrInfo and the log, and the getter then returns an empty
 * string or false instead of throwing.
 */
using System;
using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.PingTaiData.SysRight;

namespace PRITATO.KaiFaPingTai.RightModel
{
	/// <summary>
	/// The values skip 2, and End is -1, which puts it below every other status.
	/// </summary>
	public enum DealStatus
	{
		WaitReceive = 0,	//等待签收
		Waitting = 1,		//接收
		InProcess = 3,		//处理中
		Sended = 4,			//已传阅
		JumpOver = 5,		//跳过
		End = -1
	}	

	/// <summary>
	/// These are plain sequential codes, not bit flags. WaitTransactAndWaitRead is 8, not
	/// WaitTransact | WaitRead (1 | 2 = 3, which is InTransact), so each combined state has to be
	/// tested by its own value.
	/// </summary>
	public enum TransactType
	{
		No = 0,							//无
		WaitTransact = 1,				//待办
		WaitRead = 2,					//待阅
		InTransact = 3,					//办理中
		NewCommentTip = 4,				//新评办
		TransactOver = 5,				//办完
		ReadOver = 6,					//阅完
		inReading = 7,					//阅读中
		WaitTransactAndWaitRead = 8,	//待办待阅
		InTransactAndInReading = 9,		//办理中阅读中
		TransactOverAndReadOver = 10,	//办完也阅完
		WaitTransactAndInTransact = 11,	//待办或办理中
		WaitReadAndInReading = 12,		//待阅或阅读中
		AllWaitAndIn = 13				//办理中或阅读中
	}

	public enum CInfoType
	{
		BusyCato = 1,		//业务分类
		BusyTemplat = 10	//业务模版
	}

	public enum CBusyTemplateRightType
	{//1：有模板管理权限 2：没有权限 3：新建权限 4：读 5：删除 6：修改 7：映射 8：催办 9：归档
		TemplatAdmin = 1, NoRight = 2, NewRight = 3, ReadRight = 4,
		DeleteRight = 5, ModifyRight = 6, MapRight = 7, UrgeRight = 8, ArchiveRight = 9
	}


	/// <summary>
	/// CDocProcessor 的摘要说明。
	/// 所有对定义文种的处理者（阅办人根据定义文种表中条件生成）及阅办人进行状态管理.
	/// </summary>
	public class CProcessor
	{
		#region internal var
		private string _InnerSQL = "";
		private string _FuWuQiBiaoShi = "";
		#endregion
		/// <summary>
		/// The constructor creates this; if a caller sets ErrInfo to null, WriteErrInfo creates a
		/// new one before recording.
		/// </summary>
		private CErrInfo _ErrInfo = null;

		private bool _isWriteDebug = false;
		
		/// <summary>
		/// 模块权限定义
		/// </summary>
		private CModuleRight _ModuleRight = null;
		/// <summary>
		/// 当前处理用户有权查看的公文模板ID序列
		/// </summary>
		private string _BusyTemplateRightIndex = "";
		/// <summary>
		/// 当前处理用户的公文模板管理权限
		/// </summary>
		private int _BusyTemplateAdminFlag = -1;
		/// <summary>
		/// 当前处理用户及部门的子部门权限
		/// </summary>
		private int _ChildDeptFlag = -1;
		/// <summary>
		/// 当前处理用户的部门及所有子部门的ID号
		/// </summary>
		private string _DeptAndChildDeptBiaoShis = "";
		/// <summary>
		/// 当前处理人的人员ID标识
		/// </summary>
		private long _UserBiaoShi = -1;
		/// <summary>
		/// 当前处理的公文ID标识
		/// </summary>
		private long _WenZhongBiaoShi = -1;

		private bool _isMainProcessor = false;
		/// <summary>
        /// 构造函数。根据个人id来查找对应的个人模版权限
		/// </summary>
		/// <param name="alUserBiaoShi">个人id值</param>
        public CProcessor(string asFuWuQiBiaoShi, long alUserBiaoShi, long alWenZhongBiaoShi)
		{
			// The constructor only stores the ids; no right is loaded until one of the getters
			// below is first read.
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			_UserBiaoShi = alUserBiaoShi;
			_WenZhongBiaoShi = alWenZhongBiaoShi;

			_ErrInfo = new CErrInfo();
		}
		#region 属性
		/// <summary>
		/// 错误信息
		/// </summary>
		public CErrInfo ErrInfo
		{
			get
			{
				return _ErrInfo;
			}
			set
			{
				_ErrInfo = value;
			}
		}
		/// <summary>
		/// 设置内部SQL语句.不关闭连接，需要人工关闭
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
		/// <summary>
		/// 对象用户ID标识
		/// </summary>
		public long UserBiaoShi
		{
			get
			{
				return _UserBiaoShi;
			}
			set
			{
				_UserBiaoShi = value;
			}
		}
		/// <summary>
		/// 当前处理用户的部门及子部门权限
		/// </summary>
		public string DeptAndChildDeptBiaoShis
		{
			get
			{
				// _ChildDeptFlag is -1 until the first read, 0 after a load and -2 after an
				// exception. Only -1 starts a load, so neither an empty result nor a failure is
				// retried on later reads.
				if (_ChildDeptFlag == -1)
				{
					try
					{
						if (_ModuleRight == null)
						{
							_ModuleRight = new CModuleRight(_FuWuQiBiaoShi, _UserBiaoShi);
						}
						_DeptAndChildDeptBiaoShis = _ModuleRight.DeptAndChildDeptBiaoShis;
						// When CModuleRight's list is still empty, GetDeptAndChildDept is called
						// once and the property is read again; if it is still empty, that empty
						// string is what gets cached.
						if (_DeptAndChildDeptBiaoShis == "")
						{
							_ModuleRight.GetDeptAndChildDept();
							_DeptAndChildDeptBiaoShis = _ModuleRight.DeptAndChildDeptBiaoShis;
						}
						_ChildDeptFlag = 0;
					}
					catch (Exception ex)
					{
						WriteErrInfo(ex.Message);
						_ChildDeptFlag = -2;
					}

				}
				return _DeptAndChildDeptBiaoShis;
			}
		}
		/// <summary>
		/// 对象模块权限
		/// </summary>
		public CModuleRight ModuleRight
		{
			get
			{
				return _ModuleRight;
			}
			set
			{
				// A CModuleRight set here is used by the lazy getters only if it is set before
				// their first read; values they have already cached are not reloaded.
				_ModuleRight = value;
			}
		}
		/// <summary>
		/// 当前处理用户的公文模板权限
		/// </summary>
		public string BusyTemplateRightIndex
		{
			get
			{
				// Only the empty string counts as not loaded. An empty right index is therefore
				// fetched again on every read, while a value set through the setter is returned
				// without a query.
				if (_BusyTemplateRightIndex == "")
				{
					if (_ModuleRight == null) _ModuleRight = new CModuleRight(_FuWuQiBiaoShi, _UserBiaoShi);
					_BusyTemplateRightIndex = _ModuleRight.GetBusyTemplateRightIndex(_WenZhongBiaoShi);
				}
				return _BusyTemplateRightIndex;
			}
			set
			{
				_BusyTemplateRightIndex = value;
			}
		}
		/// <summary>
		/// 当前处理用户的公文模板管理权限，是不是公文模板管理员
		/// </summary>
		public bool IsBusyTemplateAdmin
		{
			get
			{
				string strTemp;
				// _BusyTemplateAdminFlag is -1 before the first check, 1 for admin, 0 for not
				// admin and -2 after an exception. Once it leaves -1 the answer is fixed, even if
				// BusyTemplateRightIndex is set later.
				if (_BusyTemplateAdminFlag == -1)
				{

					try
					{
						if (_ModuleRight == null)
						{
							_ModuleRight = new CModuleRight(_FuWuQiBiaoShi, _UserBiaoShi);
						}
						// This shares the cache of BusyTemplateRightIndex: an index already read
						// or set there is used as it is, and an index fetched here is kept there.
						if (_BusyTemplateRightIndex == "")
						{
							_BusyTemplateRightIndex = _ModuleRight.GetBusyTemplateRightIndex(_WenZhongBiaoShi);
							if (_BusyTemplateRightIndex == "")
							{
								// An empty index is cached here as not admin, even though the
								// BusyTemplateRightIndex getter would still query again.
								_BusyTemplateAdminFlag = 0;
								return false;
							}
						}

						// Full-width semicolons become ASCII ones and the list is wrapped in
						// semicolons, so only whole entries match. For example, "101；102" becomes
						// ";101;102;", which contains ";102;" (YingYongGuanLiYuan), while "1102"
						// gives ";1102;" and does not match.
						strTemp = ";" + _BusyTemplateRightIndex.Replace("；",";") + ";";
						if (strTemp.IndexOf(";" + CRightIndex.YingYongGuanLiYuan + ";") >= 0 )
						{
							_BusyTemplateAdminFlag = 1;
							return true;
						}
						else
						{
							_BusyTemplateAdminFlag = 0;
							return false;
						}
					}
					catch (Exception ex)
					{
						WriteErrInfo(ex.Message);
						_BusyTemplateAdminFlag = -2;
						return false;

					}
				}
				else
					if (_BusyTemplateAdminFlag == 0 || _BusyTemplateAdminFlag == -2)
					return false;
				else
					return true;
			}
		}
		#endregion


		public void WriteErrInfo(string strErrInfo)
		{
			// Any exception from recording or logging is swallowed, so reporting an error never
			// throws into the getters that call this method.
			try
			{
				if (_ErrInfo == null)
					_ErrInfo = new CErrInfo();
				// ErrCode is the full name of the runtime type and ErrMessage is the given text.
				// Both are overwritten on each call, so ErrInfo holds only the latest error.
				_ErrInfo.ErrCode = this.GetType().FullName;
				_ErrInfo.ErrMessage = strErrInfo;
				// The flag is set just before the check, so every call writes the log.
				_isWriteDebug = true;
				if (_isWriteDebug)
				{
					_ErrInfo.WriteLog();
				}
			}
			catch
			{

			}
		}
	}
}
