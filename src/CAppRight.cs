/*
 * Works out what one user may do with one document type: read and write form fields, read form
 * tabs, use the body document and attachments, see which records appear in a list (as a SQL WHERE
 * fragment), and edit, delete, send or add records. The constructor only stores the server, user
 * and document type ids; the helper CModuleRight, the admin flag and the department list are
 * loaded on first use and cached. Every field, tab, document and attachment check passes a rule
 * (type, step list, role list) to ProcessReadPermission or ProcessWritePermission. Those judge
 * steps against the current FlowData and roles through CModuleRight.GetRightCount. A business
 * template admin is granted almost everything early. Set CurDataWork, or pass a DataWork-bearing
 * object, before loading permissions so that step rules can see the flow; errors come back as
 * message strings or go into ErrInfo through WriteErrInfo.
 */
using System;
using PRITATO.KaiFaPingTai.Base;

 
namespace PRITATO.KaiFaPingTai.RightModel
{
	// ===============================================================================
	// 
	// 应用模块相关权限处理类
	// 
	// 功能：处理应用模块相关权限
	// 
	// ===============================================================================
	 
	public class CAppRight
	{
		/// <summary>
		/// Holds the last query text built by HasSendOrReadOverPermission; it is also readable and
		/// writable through InnerSQL.
		/// </summary>
		private string _InnerSQL = "";
		
		/// <summary>
		/// Server identifier passed to every data object, lock, database helper and CModuleRight
		/// this class creates.
		/// </summary>
		private string _FuWuQiBiaoShi = "";
		private PRITATO.KaiFaPingTai.FormPlat.DataWork.CDataWork _CurDataWork = null;
		private CErrInfo _ErrInfo = null;
		
		/// <summary>
		/// WriteErrInfo sets this to true just before it checks it, so each recorded error is also
		/// written to the log.
		/// </summary>
		private bool _isWriteDebug = false;
		
		/// <summary>
		/// Created on first need from the server and user ids unless a caller assigns one through
		/// ModuleRight; it is then reused for role counts, the rights index and the department
		/// list.
		/// </summary>
		private CModuleRight _ModuleRight = null;
		
		/// <summary>
		/// Rights indexes separated by semicolons. Checks wrap the list in semicolons and search
		/// for ";n;" so only whole entries match.
		/// </summary>
		private string _BusyTemplateRightIndex = "";//系统功能权限List
		/// <summary>
		/// Once this leaves -1 it is never recomputed, so assigning BusyTemplateRightIndex later
		/// does not change the cached admin answer.
		/// </summary>
		private int _BusyTemplateAdminFlag = -1;//系统管理权限判断标识 -1 未判断,-2 出错,0不是系统管理员,1是系统管理员
		
		/// <summary>
		/// -1 means not loaded, 0 loaded, -2 load failed; only -1 triggers a load, so a failure is
		/// not retried.
		/// </summary>
		private int _ChildDeptFlag = -1;
		/// <summary>
		/// Department ids separated by semicolons; callers turn them into a comma list for SQL or
		/// wrap them in semicolons for a whole-entry search.
		/// </summary>
		private string _DeptAndChildDeptBiaoShis = "";
		
		/// <summary>
		/// -1 stands for no user; the draft-delete rule refuses the author match when the id is -1.
		/// </summary>
		private long _CurUserBiaoShi = -1;
		
		/// <summary>
		/// -1 means unset; LoadDocPermission and LoadAttachsPermission refuse to run when both this
		/// and the instance id they receive are -1.
		/// </summary>
		private long _WenZhongBiaoShi = -1;//文种标识
		
		private PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing _objYeWuLeiXing = null;//业务类型对象
		
		/// <summary>
		/// Main-table record. The list filter asks it whether a MiJi field exists, and the edit and
		/// delete checks reopen it whenever the requested row differs.
		/// </summary>
		private PRITATO.KaiFaPingTai.PingTaiData.InstData.CMainSysData _MainSysData = null;
		/// <summary>
		/// Table used to build _MainSysData; it comes from a caller's argument or from the business
		/// type's YeWuZhuBiao.
		/// </summary>
		private string _MainTableName = "";
		
		/// <summary>
		/// Flow state for step rules. It is filled from CurDataWork by the CurDataWork setter, the
		/// document and attachment loaders, and by the Process methods when it is still null.
		/// </summary>
		private PRITATO.KaiFaPingTai.FormPlat.DataWork.CFlowData _FlowData = null;
		
		private CProcessor_Cols _colProcessor = null;
		
		/// <summary>
		/// Stores the ids and a fresh CErrInfo; no data is read until a property or method needs
		/// it.
		/// </summary>
		public CAppRight(string asFuWuQiBiaoShi, long alUserBiaoShi, long alWenZhongBiaoShi)
		{
			this._FuWuQiBiaoShi = asFuWuQiBiaoShi;
			this._CurUserBiaoShi = alUserBiaoShi;
			
			this._WenZhongBiaoShi = alWenZhongBiaoShi;//文种标识
			
			this._ErrInfo = new CErrInfo();
		}
		
		public PRITATO.KaiFaPingTai.PingTaiData.InstData.CMainSysData MainSysData
		{
			get
			{
				return _MainSysData;
			}
			// A record supplied here is used as it is by the first GetListFilterSQL; that method
			// only builds one when none is set.
			set
			{
				_MainSysData = value;
			}
		}
		
		public PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing objYeWuData//业务类型对象
		{
			get
			{
				return _objYeWuLeiXing;
			}
			// When this is left null, the list filters and record checks take the type from
			// CurDataWork.BusyData, or create one and open it by the document type id.
			set
			{
				_objYeWuLeiXing = value;
			}
		}
		
		public PRITATO.KaiFaPingTai.FormPlat.DataWork.CDataWork CurDataWork // 当前内存对象
		{
			get
			{
				return _CurDataWork;
			}
			// The DataWork's FlowData is copied only when present, so a null DataWork or one
			// without flow leaves the earlier _FlowData in place.
			set
			{
				_CurDataWork = value;
				if (_CurDataWork != null && _CurDataWork.FlowData != null)_FlowData = _CurDataWork.FlowData;
			}
		}
		
		public CModuleRight ModuleRight // 模块权限
		{
			get
			{
				return _ModuleRight;
			}
			// Lets a caller share an already prepared CModuleRight instead of having one created
			// lazily.
			set
			{
				_ModuleRight = value;
			}
		}
		
		//系统功能权限List
		public string BusyTemplateRightIndex
		{
			get
			{
				return _BusyTemplateRightIndex;
			}
			// A list assigned before the first IsBusyTemplateAdmin read is used as it is, and
			// GetBusyTemplateRightIndex is not called.
			set
			{
				_BusyTemplateRightIndex = value;
			}
		}
		
		//获取是否是系统管理员
		public bool IsBusyTemplateAdmin
		{
			get
			{
				// The answer is computed only on the first read; later reads map the cached flag 1
				// to true and 0 or -2 to false.
				if (_BusyTemplateAdminFlag == -1)
				{
					try
					{
						if (_ModuleRight == null)
						{
							_ModuleRight = new CModuleRight(_FuWuQiBiaoShi, this._CurUserBiaoShi);
						}
						// The rights list is fetched only when empty, and the result is kept for
						// the list filters and record checks that search it later.
						if (_BusyTemplateRightIndex == "")
						{
							_BusyTemplateRightIndex = _ModuleRight.GetBusyTemplateRightIndex(this._WenZhongBiaoShi);
							// An empty rights list caches 0, so later reads return false without
							// querying again.
							if (_BusyTemplateRightIndex == "")
							{
								_BusyTemplateAdminFlag = 0;
								return false;
							}
						}
						// Full-width semicolons are normalized and the list is wrapped so only
						// whole entries match: for "3；12" the text becomes ";3;12;", which
						// contains ";12;" but not ";1;".
						string sBusyTemplateRightIndex = ";" + _BusyTemplateRightIndex.Replace("；",";") + ";";
						if (sBusyTemplateRightIndex.IndexOf(";" + ((int)CRightEnum.业务模板_是否整个业务模板管理).ToString() + ";") >= 0)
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
						// Any failure is recorded in ErrInfo and cached as -2, which later reads
						// report as false.
						WriteErrInfo(ex.Message);
						_BusyTemplateAdminFlag = -2;
						return false;
					}
				}
				else
				{
					if (_BusyTemplateAdminFlag == 0 || _BusyTemplateAdminFlag == -2)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}
		}
		
		public string DeptAndChildDeptBiaoShis // 部门和下级部门的标识清单
		{
			get
			{
				// The list is loaded once; later reads return the cached text even when the load
				// failed.
				if (_ChildDeptFlag == -1)
				{
					try
					{
						if (_ModuleRight == null)
						{
							_ModuleRight = new CModuleRight(_FuWuQiBiaoShi, this._CurUserBiaoShi);
						}
						
						// The list CModuleRight already holds is used first; GetDeptAndChildDept
						// fills it only when it is still empty.
						_DeptAndChildDeptBiaoShis = _ModuleRight.DeptAndChildDeptBiaoShis;
						if (_DeptAndChildDeptBiaoShis == "")
						{
							_ModuleRight.GetDeptAndChildDept();
							_DeptAndChildDeptBiaoShis = _ModuleRight.DeptAndChildDeptBiaoShis;
						}
						
						_ChildDeptFlag = 0;
					}
					catch (Exception exp) {
						WriteErrInfo(exp.Message);
						// With the flag at -2 no retry happens, and callers see whatever text was
						// cached, often empty.
						_ChildDeptFlag = -2;
					}
				}
				return _DeptAndChildDeptBiaoShis;
			}
		}
		
		public CErrInfo ErrInfo // 错误信息
		{
			get
			{
				return _ErrInfo;
			}
			// Replacing the object means later WriteErrInfo calls write into the new one; if it is
			// set to null, WriteErrInfo creates a new one.
			set
			{
				_ErrInfo = value;
			}
		}
		
		public string InnerSQL // 内部SQL语句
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
		
		public PRITATO.KaiFaPingTai.FormPlat.DataWork.CFlowData FlowData // 流转对象
		{
			get
			{
				return _FlowData;
			}
			// A value set here is used by the Process methods; a later CurDataWork assignment or
			// document/attachment load that finds a DataWork flow replaces it.
			set
			{
				_FlowData = value;
			}
		}
		
		/// <summary>
		/// 获取字段读权限
		/// </summary>
		/// <param name="aoPropItem">字段信息对象</param>
		/// <returns>错误信息</returns>
		public string LoadPropReadPermission(PRITATO.KaiFaPingTai.FormPlat.DataWork.CProp aoPropItem)
		{
			// Returns an empty string on success or the exception message; after an exception
			// ReadPermission keeps its earlier value.
			string sResult = "";
			try {
				// Taking the DataWork from the field lets the Process methods fall back to its
				// FlowData, but only when _FlowData is still null.
				this._CurDataWork = aoPropItem.CurDataWork;
				// An admin is granted read before the field's own rule is looked at.
				if (this.IsBusyTemplateAdmin)
				{
					aoPropItem.ReadPermission = true;
					return sResult;
				}
				// The field's read rule type, step list and system role list go to the shared
				// evaluator; any count above zero grants read.
				int iResult = this.ProcessReadPermission((int)aoPropItem.DuQuanXianLeiXing, aoPropItem.DuQuanXianHuanJie, aoPropItem.DuXiTongQuanXian);
				if (iResult > 0)
					aoPropItem.ReadPermission = true;
				else
					aoPropItem.ReadPermission = false;
			}
			catch (Exception exp) {
				sResult = exp.Message;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取字段写权限
		/// </summary>
		/// <param name="aoPropItem"></param>
		/// <returns>错误信息</returns>
		public string LoadPropWritePermission(PRITATO.KaiFaPingTai.FormPlat.DataWork.CProp aoPropItem) {
			string sResult = "";
			try {
				this._CurDataWork = aoPropItem.CurDataWork;
				if (this.IsBusyTemplateAdmin)
				{
					// For an admin, fields with source type 2 or 8 get false first and then fall
					// through to the normal write rule; every other source type is granted write
					// and returns at once.
					if (aoPropItem.LaiYuanLeiXing == 2 || aoPropItem.LaiYuanLeiXing == 8)
					{
						aoPropItem.WritePermission = false;
					}
					else
					{
						aoPropItem.WritePermission = true;
						return sResult;
					}
				}
				// Write rules are stricter than read rules: step-based types also need an open
				// flow and the current step; see ProcessWritePermission.
				int iResult = this.ProcessWritePermission((int)aoPropItem.XieQuanXianLeiXing, aoPropItem.XieQuanXianHuanJie, aoPropItem.XieXiTongQuanXian);
				if (iResult > 0)
					aoPropItem.WritePermission = true;
				else
					aoPropItem.WritePermission = false;
			}
			catch (Exception exp) {
				sResult = exp.Message;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取表单权限信息
		/// </summary>
		/// <param name="aoDataWork">数据对象</param>
		/// <returns>错误信息</returns>
		public string LoadFormPermission(PRITATO.KaiFaPingTai.FormPlat.DataWork.CDataWork aoDataWork)
		{
			string sResult = "";
			try {
				// The DataWork given here replaces the cached one for this and later calls.
				this._CurDataWork = aoDataWork;
				if (this._CurDataWork == null)
				{
					sResult = "没有为DataWork赋值";
					return sResult;
				}
				if (this._CurDataWork.FormDocAttachsRights == null)
				{
					sResult = "没有初始化表单正文附件的权限";
					return sResult;
				}
				if (this._CurDataWork.Form == null)
				{
					sResult = "没有初始化表单内容";
					return sResult;
				}
				// Tabs are built on demand; an error from InitAllFormId is returned and no
				// permission is set.
				if (this._CurDataWork.Form.FormTabs == null || this._CurDataWork.Form.FormTabs.Count == 0)
				{
					sResult = this._CurDataWork.Form.InitAllFormId();
					if (sResult != "") return sResult;
				}
				PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormTabs aoFormTabs = this._CurDataWork.Form.FormTabs;
				// With no rights rows at all, every tab is readable.
				if (this._CurDataWork.FormDocAttachsRights.Count == 0)
				{
					int iNum = 0;
					for (iNum=0; iNum<aoFormTabs.Count; iNum++)
					{
						aoFormTabs.Item(iNum).ReadPermission = true;
					}
					return sResult;
				}
				if (this.IsBusyTemplateAdmin)
				{
					int iNum = 0;
					for (iNum=0; iNum<aoFormTabs.Count; iNum++)
					{
						aoFormTabs.Item(iNum).ReadPermission = true;
					}
					return sResult;
				}
				int iNum1;
				// Only rows whose QuanXianDuiXiang is 0 apply to tabs; each is matched to a tab by
				// its BiaoDanDaiMa. Tabs without a row keep their earlier ReadPermission, and when
				// several rows name one tab the last one wins.
				for (iNum1=0; iNum1<this._CurDataWork.FormDocAttachsRights.Count; iNum1++)
				{
					PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRight aoFormAttRight = this._CurDataWork.FormDocAttachsRights.Item(iNum1);
					if (aoFormAttRight.QuanXianDuiXiang == 0)
					{
						PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormTab aoFormTab = aoFormTabs.Item(aoFormAttRight.BiaoDanDaiMa);
						// A row that names a tab the form lacks is skipped, not treated as an
						// error.
						if (aoFormTab == null)
						{
							continue;
						}
						int iRight = this.ProcessReadPermission((int)aoFormAttRight.QuanXianLeiXing, aoFormAttRight.HuanJieQuanXian, aoFormAttRight.XiTongQuanXian);
						if (iRight > 0)
							aoFormTab.ReadPermission = true;
						else
							aoFormTab.ReadPermission = false;
					}
				}
			}
			catch (Exception exp) {
				sResult = exp.Message;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取内容权限
		/// </summary>
		/// <param name="aoDoc"></param>
		/// <param name="alWenZhongShiLi"></param>
		/// <returns>错误信息</returns>
		public string LoadDocPermission(PRITATO.KaiFaPingTai.FormPlat.DataWork.CDoc aoDoc, long alWenZhongShiLi)
		{
			string sResult = "";
			try
			{
				// One of the two ids is needed to load document rules; the check comes before the
				// DataWork's list is examined.
				if (this._WenZhongBiaoShi == -1L && alWenZhongShiLi == -1L)
				{
					sResult = "请给文种或文种实例赋值";
					return sResult;
				}
				// Rights and flow are taken from the cached DataWork when it has them, so call
				// LoadFormPermission or set CurDataWork first to reuse its rights list.
				PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRights oFormAttRights = null;
				if (this._CurDataWork != null && this._CurDataWork.FormDocAttachsRights != null)
					oFormAttRights = this._CurDataWork.FormDocAttachsRights;
				if (this._CurDataWork != null && this._CurDataWork.FlowData != null)
					this._FlowData = this._CurDataWork.FlowData;
				// A rights list already on the DataWork is used as it is. Otherwise rows with
				// QuanXianDuiXiang=1 are loaded: per instance when the id is > 0, else from the
				// document type template.
				if (oFormAttRights == null)
				{
					oFormAttRights = new PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRights(this._FuWuQiBiaoShi);
					if (alWenZhongShiLi > 0)
						sResult = oFormAttRights.Init("QuanXianDuiXiang=1 And WenZhongShiLi=" + alWenZhongShiLi.ToString(), "");
					else
						sResult = oFormAttRights.InitByTemplate("QuanXianDuiXiang=1 And WenZhongBiaoShi=" + this._WenZhongBiaoShi.ToString(), "");
				}
				// A load error is returned before any permission is touched.
				if (sResult != "") return sResult;
				int iCount = oFormAttRights.Count;
				// With no rules, copy-out, print, read and write are granted; MarkPermission is
				// left as it was.
				if (iCount == 0)
				{
					aoDoc.CopyOutPermission = true;
					aoDoc.PrintPermission = true;
					aoDoc.ReadPermission = true;
					aoDoc.WritePermission = true;
					return sResult;
				}
				int iResult = 0;
				int iRight = 0;
				// Each row sets one document permission chosen by DuiXiangBiaoShi; unknown indexes
				// are ignored, and if two rows share an index the later one wins. Read and print
				// use read rules, while write, mark and copy-out use write rules.
				for (iRight=0; iRight<iCount; iRight++)
				{
					PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRight item = oFormAttRights.Item(iRight);
					switch(item.DuiXiangBiaoShi) {
						case CDocAttachRihtIndex.DocReadIndex://读
							// For an admin each matched permission is set true; the break leaves
							// only the switch, so the loop goes on to the next row.
							if (this.IsBusyTemplateAdmin)
							{
								aoDoc.ReadPermission = true;
								break;
							}
							iResult = this.ProcessReadPermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
							if (iResult > 0)
								aoDoc.ReadPermission = true;
							else
								aoDoc.ReadPermission = false;
							break;
						case CDocAttachRihtIndex.DocWriteIndex://写
							if (this.IsBusyTemplateAdmin)
							{
								aoDoc.WritePermission = true;
								break;
							}
							iResult = this.ProcessWritePermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
							if (iResult > 0)
								aoDoc.WritePermission = true;
							else
								aoDoc.WritePermission = false;
							break;
						case CDocAttachRihtIndex.DocPrintIndex://打印
							if (this.IsBusyTemplateAdmin)
							{
								aoDoc.PrintPermission = true;
								break;
							}
							iResult = this.ProcessReadPermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
							if (iResult > 0)
								aoDoc.PrintPermission = true;
							else
								aoDoc.PrintPermission = false;
							break;
						case CDocAttachRihtIndex.DocMarkIndex://批注
							if (this.IsBusyTemplateAdmin)
							{
								aoDoc.MarkPermission = true;
								break;
							}
							iResult = this.ProcessWritePermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
							if (iResult > 0)
								aoDoc.MarkPermission = true;
							else
								aoDoc.MarkPermission = false;
							break;
						case CDocAttachRihtIndex.DocCopyOutIndex://导出
							if (this.IsBusyTemplateAdmin)
							{
								aoDoc.CopyOutPermission = true;
								break;
							}
							iResult = this.ProcessWritePermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
							if (iResult > 0)
								aoDoc.CopyOutPermission = true;
							else
								aoDoc.CopyOutPermission = false;
							break;
					}
				}
			}
			catch (Exception exp) {
				sResult = exp.Message;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取附件权限
		/// </summary>
		/// <param name="aoAttachs">附件对象</param>
		/// <param name="alWenZhongShiLi">文种实例标识</param>
		/// <returns>错误信息</returns>
		public string LoadAttachsPermission(PRITATO.KaiFaPingTai.FormPlat.DataWork.CAttachs aoAttachs, long alWenZhongShiLi) {
			string sResult = "";
			try
			{
				// A null collection is not an error: the method returns an empty message and
				// changes nothing.
				if (aoAttachs == null) return sResult;
				if (this._WenZhongBiaoShi == -1L && alWenZhongShiLi == -1L)
				{
					sResult = "请给文种或文种实例赋值";
					return sResult;
				}
				PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRights oFormAttRights = null;
				if (this._CurDataWork != null && this._CurDataWork.FormDocAttachsRights != null)
					oFormAttRights = this._CurDataWork.FormDocAttachsRights;
				if (this._CurDataWork != null && this._CurDataWork.FlowData != null)
					this._FlowData = this._CurDataWork.FlowData;
				// Unlike the document loader, rows are loaded here with QuanXianDuiXiang=2, per
				// instance when its id is above 0, otherwise from the template.
				if (oFormAttRights == null)
				{
					oFormAttRights = new PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRights(this._FuWuQiBiaoShi);
					if (alWenZhongShiLi > 0)
						sResult = oFormAttRights.Init("QuanXianDuiXiang=2 And WenZhongShiLi=" + alWenZhongShiLi.ToString(), "");
					else
						sResult = oFormAttRights.InitByTemplate("QuanXianDuiXiang=2 And WenZhongBiaoShi=" + this._WenZhongBiaoShi.ToString(), "");
				}
				if (sResult != "") return sResult;
				int iCount = oFormAttRights.Count;
				// With no rules, or for an admin, adding and reading are granted and every
				// attachment may be deleted.
				if (iCount == 0 || this.IsBusyTemplateAdmin)
				{
					aoAttachs.AddPermission = true;
					aoAttachs.ReadPermission = true;
					for (iCount=0; iCount<aoAttachs.Count; iCount++)
					{
						aoAttachs.Item(iCount).DeletePermission = true;
					}
					return sResult;
				}
				int iResult = 0;
				int iRight = 0;
				// Only the first read row counts. Failing it sets read false and returns at once,
				// leaving add and delete permissions as they were.
				for (iRight=0; iRight<iCount; iRight++)
				{
					PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRight item = oFormAttRights.Item(iRight);
					if (item.DuiXiangBiaoShi == CDocAttachRihtIndex.AttahcReadIndex)//读
					{
						iResult = this.ProcessReadPermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
						if (iResult > 0)
							aoAttachs.ReadPermission = true;
						else
						{
							aoAttachs.ReadPermission = false;
							return sResult;
						}
						break;
					}
				}
				
				// Only the first add row is used; without one, AddPermission keeps its earlier
				// value.
				for (iRight=0; iRight<iCount; iRight++)
				{
					PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRight item = oFormAttRights.Item(iRight);
					if (item.DuiXiangBiaoShi == CDocAttachRihtIndex.AttachAddIndex)//添加
					{
						iResult = this.ProcessWritePermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
						if (iResult > 0)
							aoAttachs.AddPermission = true;
						else
							aoAttachs.AddPermission = false;
						break;
					}
				}
				
				// The first delete-all row decides deletion for every attachment at once: all get
				// true or all get false. Without such a row the attachments keep their earlier
				// values.
				bool isDelete = false;
				for (iRight=0; iRight<iCount; iRight++)
				{
					PRITATO.KaiFaPingTai.FormPlat.DataWork.CFormAttDocRight item = oFormAttRights.Item(iRight);
					if (item.DuiXiangBiaoShi == CDocAttachRihtIndex.AttachDelAllIndex)//删除
					{
						iResult = this.ProcessWritePermission((int)item.QuanXianLeiXing, item.HuanJieQuanXian, item.XiTongQuanXian);
						if (iResult > 0)
							isDelete = true;
						
						for(int iRowNo = 0; iRowNo < aoAttachs.Count; iRowNo++)
						{
							aoAttachs.Item(iRowNo).DeletePermission = isDelete;
						}
						break;
					}
				}
			}
			catch (Exception exp) {
				sResult = exp.Message;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取列表过滤
		/// </summary>
		/// <param name="asFilterSQL"></param>
		/// <returns>错误信息</returns>
		public string GetListFilterSQL(out string asFilterSQL) {
			// The default " 1=2 " matches no row, and every early return that carries an error
			// message leaves it in place.
			asFilterSQL = " 1=2 ";
			string sResult = "";
			string strPermission = "";
			string strSure = "";
			string strProcess = "";
			
			// An admin sees every record: the filter becomes " 1=1 ".
			if (this.IsBusyTemplateAdmin)
			{
				asFilterSQL = " 1=1 ";
				return sResult;
			}
			
			// The document type is opened by its id; HangBiaoShi -1 afterwards means no such row,
			// reported with the id in the message.
			PRITATO.KaiFaPingTai.PingTaiData.WenZhong.CWenJianZhongLei oWenLei = new PRITATO.KaiFaPingTai.PingTaiData.WenZhong.CWenJianZhongLei(this._FuWuQiBiaoShi);
			sResult = oWenLei.OpenData(this._WenZhongBiaoShi.ToString());
			if (sResult != "") return sResult;
			if (oWenLei.HangBiaoShi == -1)
			{
				sResult = "没有标识为" + this._WenZhongBiaoShi.ToString() + "的文种";
				return sResult;
			}
			
			if (this._MainSysData == null || this._objYeWuLeiXing == null)
			{
				// The business type is resolved when no table name is cached yet or when no
				// business type object is held.
				if (this._MainTableName == "" || this._objYeWuLeiXing == null)
				{
					if (this._objYeWuLeiXing == null)
					{
						if (this._CurDataWork != null && this._CurDataWork.BusyData != null && this._CurDataWork.BusyData.YeWuLeiXing != null)
							this._objYeWuLeiXing = this._CurDataWork.BusyData.YeWuLeiXing;
						else
							this._objYeWuLeiXing = new PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing(_FuWuQiBiaoShi);
					}
					
					// An unopened type is opened by the document type id; if that fails, or it
					// yields no row, the method returns with the filter still " 1=2 " (and an
					// empty message when only the row is missing).
					if (_objYeWuLeiXing.HangBiaoShi == -1)
					{
						sResult = this._objYeWuLeiXing.OpenData(this._WenZhongBiaoShi);
						if (sResult != "" || this._objYeWuLeiXing.HangBiaoShi == -1)
						{
							return sResult;
						}
					}
					this._MainTableName = this._objYeWuLeiXing.YeWuZhuBiao;
				}
				// A MainSysData supplied earlier is kept; one is built from the resolved table
				// name only when none is set.
				if (this._MainSysData == null) this._MainSysData = new PRITATO.KaiFaPingTai.PingTaiData.InstData.CMainSysData(_FuWuQiBiaoShi, this._MainTableName);
			}
			
			// The terms below take the table name from _objYeWuLeiXing.YeWuZhuBiao, so
			// _objYeWuLeiXing is loaded above even when MainSysData was supplied from outside or
			// left by a record check. The level term is added only when the main table has a MiJi
			// field.
			if (this._MainSysData.HasField( "MiJi" ))
			{
				// The user's level-control value decides the MiJi term: -2 returns an error, 20
				// ends the method with an empty message and the default filter, and any other
				// value 0 or above gives "T.MiJi>n-1". For 3 and table T the term is "T.MiJi>2";
				// other negative values add no term.
				CSysRight oRight = new CSysRight();
				int iResult = oRight.GetMiJiKongZhiQuanXian(this._CurUserBiaoShi);
				sResult = "检验密级权时发生错误！";
				if (iResult == -2)
					return sResult;
				sResult = "";
				if (iResult == 20)
					return sResult;
				if (iResult >= 0 )
					strPermission = _objYeWuLeiXing.YeWuZhuBiao +  ".MiJi>" + (iResult-1).ToString();
			}
			
			//增加条件，无数据权限
			if (_BusyTemplateRightIndex != "")
			{
				// The rights list is the one the admin check above cached. A list with no matching
				// scope right leaves the scope term empty; an empty list gives " (1=2) ".
				string strRightIndex = ";" + _BusyTemplateRightIndex + ";";
				string strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看所有文种).ToString() + ";";
				if (strRightIndex.IndexOf(strRightOne) < 0)
				{
					strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看本部门文种).ToString() + ";";
					if (strRightIndex.IndexOf(strRightOne) > -1)
					{
						string sDeptBiaoShis = DeptAndChildDeptBiaoShis;
						if (sDeptBiaoShis != "")
						{
							// Department ids become a SQL list: "5;8" becomes "5,8", giving "
							// (T.ZhuanWenDanWeiBiaoShi In (5,8)) ". An empty department list adds
							// no scope term.
							sDeptBiaoShis = sDeptBiaoShis.Replace(";",",");
							strProcess = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In (" + sDeptBiaoShis + ")) ";
						}
					}
					else
					{
						strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看个案文件).ToString() + ";";
						if (strRightIndex.IndexOf(strRightOne) > -1)
						{
							strProcess = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi=" + _CurUserBiaoShi.ToString() + ") ";
						}
					}
				}
				else
				{
					strProcess = " (1=1) ";
				}
			}else{
				strProcess = " (1=2) ";
			}
			
			// For types with a flow enabled, a participation term admits rows linked through
			// P_LiuZhuanZhuShuJu to an approval row in P_PiHe whose PiHeDuiXiang or
			// DaiLiRenBiaoShi is the user.
			if (oWenLei.QiYongLiuCheng > 0)
			{
				strSure = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".HangBiaoShi in (Select P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi From P_LiuZhuanZhuShuJu Inner Join P_PiHe On P_LiuZhuanZhuShuJu.LiuChengShiLi=P_PiHe.LiuChengShiLi " +
				" Where P_LiuZhuanZhuShuJu.ZhongLei=" + _WenZhongBiaoShi.ToString() + " And (P_PiHe.PiHeDuiXiang=" + _CurUserBiaoShi.ToString() + " Or P_PiHe.DaiLiRenBiaoShi=" + _CurUserBiaoShi.ToString() + ")))";
			}
			
			string strResult = "";
			if (strPermission != "")
			{
				strResult = strPermission;
			}
			
			// Scope and participation are joined with Or inside one bracket, and that bracket is
			// added to the level term with And. For level "T.MiJi>2", scope " (1=1) " and
			// participation S the result is "T.MiJi>2 And ( (1=1)  Or S)".
			if ( strProcess != "" )
			{
				if ( strResult == "" )
					strResult += " (" + strProcess;
				else
					strResult += " And (" + strProcess;
				if ( strSure != "" )
				{
					strResult += " Or " + strSure;
				}
				strResult += ")" ;
			}
			else
			{
				// With no scope term, participation is joined to the level term with And, or
				// stands alone. With neither, the level term alone does not open the list and the
				// filter stays " 1=2 ".
				if ( strSure != "" )
				{
					if ( strResult == "" )
						strResult = strSure;
					else
						strResult += " And " + strSure;
				}
				else
				{
					if ( strResult != "" )
						return sResult;
				}
			}
			
			// An empty combined result leaves the default " 1=2 " in place.
			if (strResult != "")
			{
				asFilterSQL = strResult;
			}
			return sResult;
		}
		
		/// <summary>
		/// 获取列表过滤
		/// </summary>
		/// <param name="asUserMiJi">用户密级</param>
		/// <param name="asFilterSQL"></param>
		/// <returns>错误信息</returns>
		public string GetListFilterSQL(string asUserMiJi, out string asFilterSQL) {
			// Same as the other overload, except that the level term comes from the caller's
			// value, not a lookup, and the main-table record is not used; no try block here, so
			// data-layer and conversion exceptions reach the caller.
			asFilterSQL = " 1=2 ";
			string sResult = "";
			string strPermission = "";
			string strSure = "";
			string strProcess = "";
			if (this.IsBusyTemplateAdmin)
			{
				asFilterSQL = " 1=1 ";
				return sResult;
			}
			
			PRITATO.KaiFaPingTai.PingTaiData.WenZhong.CWenJianZhongLei oWenLei = new PRITATO.KaiFaPingTai.PingTaiData.WenZhong.CWenJianZhongLei(this._FuWuQiBiaoShi);
			sResult = oWenLei.OpenData(this._WenZhongBiaoShi.ToString());
			if (sResult != "") return sResult;
			if (oWenLei.HangBiaoShi == -1)
			{
				sResult = "没有标识为" + this._WenZhongBiaoShi.ToString() + "的文种";
				return sResult;
			}
			
			// The business type is always resolved here, since every term below needs the
			// YeWuZhuBiao table name.
			if (this._objYeWuLeiXing == null)
			{
				if (this._CurDataWork != null && this._CurDataWork.BusyData != null && this._CurDataWork.BusyData.YeWuLeiXing != null)
					this._objYeWuLeiXing = this._CurDataWork.BusyData.YeWuLeiXing;
				else
					this._objYeWuLeiXing = new PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing(_FuWuQiBiaoShi);
			}
			
			if (_objYeWuLeiXing.HangBiaoShi == -1)
			{
				sResult = this._objYeWuLeiXing.OpenData(this._WenZhongBiaoShi);
				if (sResult != "" || this._objYeWuLeiXing.HangBiaoShi == -1)
				{
					return sResult;
				}
			}
			
			// An empty value or "-1" adds no level term; otherwise it must parse as an integer,
			// and "3" gives "T.MiJi<=3".
			if (asUserMiJi != "" && asUserMiJi != "-1")
			{
				strPermission = _objYeWuLeiXing.YeWuZhuBiao +  ".MiJi<=" + System.Convert.ToInt64(asUserMiJi).ToString();
			}
			
			//增加条件，无数据权限
			if (_BusyTemplateRightIndex != "")
			{
				// Scope rules are the same as in the other overload: view-all gives " (1=1) ", a
				// department right gives an In list, and an individual-file right gives the author
				// match.
				string strRightIndex = ";" + _BusyTemplateRightIndex + ";";
				string strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看所有文种).ToString() + ";";
				if (strRightIndex.IndexOf(strRightOne) < 0)
				{
					strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看本部门文种).ToString() + ";";
					if (strRightIndex.IndexOf(strRightOne) > -1)
					{
						string sDeptBiaoShis = DeptAndChildDeptBiaoShis;
						if (sDeptBiaoShis != "")
						{
							sDeptBiaoShis = sDeptBiaoShis.Replace(";",",");
							strProcess = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanWenDanWeiBiaoShi In (" + sDeptBiaoShis + ")) ";
						}
					}
					else
					{
						strRightOne = ";" + ((int)CRightEnum.文件管理_是否文件管理_查看个案文件).ToString() + ";";
						if (strRightIndex.IndexOf(strRightOne) > -1)
						{
							strProcess = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".ZhuanGaoRenBiaoShi=" + _CurUserBiaoShi.ToString() + ") ";
						}
					}
				}
				else
				{
					strProcess = " (1=1) ";
				}
			}else{
				strProcess = " (1=2) ";
			}
			
			// The participation term is built exactly as in the other overload.
			if (oWenLei.QiYongLiuCheng > 0)
			{
				strSure = " (" + _objYeWuLeiXing.YeWuZhuBiao + ".HangBiaoShi in (Select P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi From P_LiuZhuanZhuShuJu Inner Join P_PiHe On P_LiuZhuanZhuShuJu.LiuChengShiLi=P_PiHe.LiuChengShiLi " +
				" Where P_LiuZhuanZhuShuJu.ZhongLei=" + _WenZhongBiaoShi.ToString() + " And (P_PiHe.PiHeDuiXiang=" + _CurUserBiaoShi.ToString() + " Or P_PiHe.DaiLiRenBiaoShi=" + _CurUserBiaoShi.ToString() + ")))";
			}
			
			string strResult = "";
			if (strPermission != "")
			{
				strResult = strPermission;
			}
			
			// Terms combine as in the other overload: scope Or participation in one bracket,
			// joined to the level term with And.
			if ( strProcess != "" )
			{
				if ( strResult == "" )
					strResult += " (" + strProcess;
				else
					strResult += " And (" + strProcess;
				if ( strSure != "" )
				{
					strResult += " Or " + strSure;
				}
				strResult += ")" ;
			}
			else
			{
				if ( strSure != "" )
				{
					if ( strResult == "" )
						strResult = strSure;
					else
						strResult += " And " + strSure;
				}
				else
				{
					// With only a level term and neither scope nor participation, the method
					// returns early and the filter stays " 1=2 ".
					if ( strResult != "" )
						return sResult;
				}
			}
			
			if (strResult != "")
			{
				asFilterSQL = strResult;
			}
			return sResult;
		}
		
		/// <summary>
		/// 计算具有权限数量
		/// </summary>
		/// <param name="aiRightType">权限类型</param>
		/// <param name="asFlowSteps">权限环节</param>
		/// <param name="asRightRoles">权限角色</param>
		/// <returns>具有权限的数量</returns>
		private int ProcessReadPermission(int aiRightType, string asFlowSteps, string asRightRoles) {
			// Returns a count; callers treat any value above 0 as granted. Rule types 0 to 4 are
			// handled, and any other type returns 0.
			int iNum = 0;
			// A flow set earlier is kept; the DataWork's flow is used only when none is held yet.
			if (this._FlowData == null)
			{
				if (this._CurDataWork != null && this._CurDataWork.FlowData != null)
					this._FlowData = this._CurDataWork.FlowData;
			}
			// Step lists accept full-width semicolons and either comma as separators and are
			// trimmed: "12，15," becomes "12;15". Role lists are normalized to commas in the same
			// way.
			string strFlowSteps = asFlowSteps.Replace("；", ";").Replace("，", ";").Replace(",", ";").Trim(';');
			string strRightRoles = asRightRoles.Replace("；", ",").Replace("，", ",").Replace("，", ",").Trim(',');
			string sTemp = "";
			switch (aiRightType) {
				case 0://所有人
					iNum = 1;
					break;
				case 2://环节（发文环节、收文环节）
					if (this._FlowData == null || strFlowSteps == "")
					{
						iNum = 0;
						break;
					}
					// Wrapping the list makes matches whole entries only: ";12;15;" contains
					// ";15;" but not ";5;".
					strFlowSteps = ";" + strFlowSteps + ";";
					if(this._FlowData.HuanJieBiaoShi != 0)
					{
						sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
						if(strFlowSteps.IndexOf(sTemp) >= 0)
						{
							iNum = 1;
							break;
						}
					}
					// If the current step does not match, any step the user has already taken part
					// in (AllStepsOfCurUserJoined, separated by semicolons) can grant read.
					if (this._FlowData.AllStepsOfCurUserJoined != "")
					{
						string[] aUserJoinedSteps = this._FlowData.AllStepsOfCurUserJoined.Split(';');
						for (int iNo=0;iNo < aUserJoinedSteps.Length; iNo ++)
						{
							sTemp = ";" + aUserJoinedSteps[iNo] + ";";
							if (strFlowSteps.IndexOf(sTemp) >= 0)
							{
								iNum = 1;
								break;
							}
						}
					}
					break;
				case 1://角色
					if (strRightRoles == "")
					{
						iNum = 0;
						break;
					}
					if (this._ModuleRight == null)
						this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
					// The role count comes from CModuleRight for the normalized role list, with an
					// empty second argument.
					iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
					break;
				case 4://全部（环节有，角色不限制）
					// All three inputs are required: roles, steps and a flow; missing any gives 0.
					if (strRightRoles == "" || strFlowSteps == "" || this._FlowData == null)
					{
						iNum = 0;
						break;
					}
					
					
					strFlowSteps = ";" + strFlowSteps + ";";
					if(this._FlowData.HuanJieBiaoShi != 0)
					{
						sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
						if(strFlowSteps.IndexOf(sTemp) >= 0)
						{
							// A step match alone is not enough here; the result is the role count,
							// so a user with no listed role gets 0.
							if (this._ModuleRight == null)
								this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
							iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
						}
						else
						{
							// When the current step is not listed, the joined steps are tried;
							// with none recorded the result stays 0.
							if (this._FlowData.AllStepsOfCurUserJoined == "")
							{
								break;
							}
							else
							{
								string[] aUserJoinedSteps = this._FlowData.AllStepsOfCurUserJoined.Split(';');
								for (int iNo=0;iNo < aUserJoinedSteps.Length; iNo ++)
								{
									sTemp = ";" + aUserJoinedSteps[iNo] + ";";
									if (strFlowSteps.IndexOf(sTemp) >= 0)
									{
										iNum = 1;
										break;
									}
								}
								if (iNum == 1)
								{
									if (this._ModuleRight == null)
										this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
									iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
								}
							}
						}
					}
					else
					{
						if (this._FlowData.AllStepsOfCurUserJoined == "")
						{
							break;
						}
						else
						{
							string[] aUserJoinedSteps = this._FlowData.AllStepsOfCurUserJoined.Split(';');
							for (int iNo=0;iNo < aUserJoinedSteps.Length; iNo ++)
							{
								sTemp = ";" + aUserJoinedSteps[iNo] + ";";
								if (strFlowSteps.IndexOf(sTemp) >= 0)
								{
									iNum = 1;
									break;
								}
							}
							if (iNum == 1)
							{
								if (this._ModuleRight == null)
									this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
								iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
							}
						}
					}
					break;
				case 3://或者（环节和角色满足一个）
					// With no flow or no step list, only roles decide.
					if (this._FlowData == null || strFlowSteps == "")
					{
						if (this._ModuleRight == null)
							this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
						iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
						break;
					}
					strFlowSteps = ";" + strFlowSteps + ";";
					if (this._FlowData.HuanJieBiaoShi != 0)
					{
						sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
						if(strFlowSteps.IndexOf(sTemp) >= 0)
						{
							iNum = 1;
							break;
						}
					}
					if (this._FlowData.AllStepsOfCurUserJoined != "")
					{
						string[] aUserJoinedSteps = this._FlowData.AllStepsOfCurUserJoined.Split(';');
						for (int iNo=0;iNo < aUserJoinedSteps.Length; iNo ++)
						{
							sTemp = ";" + aUserJoinedSteps[iNo] + ";";
							if (strFlowSteps.IndexOf(sTemp) >= 0)
							{
								iNum = 1;
								break;
							}
						}
					}
					// A step match gives 1; otherwise the role count decides, even when the role
					// list is empty.
					if (iNum != 1)//没流程中环节
					{
						if (this._ModuleRight == null)
							this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
						iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
					}
					break;
			}
			return iNum;
		}
		
		/// <summary>
		/// 计算具有权限数量
		/// </summary>
		/// <param name="aiRightType">权限类型</param>
		/// <param name="asFlowSteps">权限环节</param>
		/// <param name="asRightRoles">权限角色</param>
		/// <returns>具有权限的数量</returns>
		private int ProcessWritePermission(int aiRightType, string asFlowSteps, string asRightRoles) {
			// Like ProcessReadPermission, but step rules look only at the current step, never at
			// steps the user took part in, and types 2 and 4 refuse once the flow has ended.
			int iNum = 0;
			if (this._FlowData == null)
			{
				if (this._CurDataWork != null && this._CurDataWork.FlowData != null)
					this._FlowData = this._CurDataWork.FlowData;
			}
			string strFlowSteps = asFlowSteps.Replace("；", ";").Replace("，", ";").Replace(",", ";").Trim(';');
			string strRightRoles = asRightRoles.Replace("；", ",").Replace("，", ",").Replace("，", ",").Trim(',');
			string sTemp = "";
			switch (aiRightType) {
				case 0://所有人
					iNum = 1;
					break;
				case 2://环节（发文环节、收文环节）
					// Step 0 counts as no current step, so the rule fails at once.
					if (this._FlowData == null || strFlowSteps == "" || this._FlowData.HuanJieBiaoShi == 0)
					{
						iNum = 0;
						break;
					}
					// An ended flow blocks step-based writing even when the step is listed.
					if (this._FlowData.FlowHasEnd)
					{
						iNum = 0;
						break;
					}
					strFlowSteps = ";" + strFlowSteps + ";";
					sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
					if(strFlowSteps.IndexOf(sTemp) >= 0)
					{
						iNum = 1;
						break;
					}
					break;
				case 1://角色
					if (strRightRoles == "")
					{
						iNum = 0;
						break;
					}
					if (this._ModuleRight == null)
						this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
					iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
					break;
				case 4://全部（环节有，角色不限制）
					// Roles, steps, a flow and a current step other than 0 are all required;
					// missing any gives 0.
					if (strRightRoles == "" || strFlowSteps == "" || this._FlowData == null || this._FlowData.HuanJieBiaoShi == 0)
					{
						iNum = 0;
						break;
					}
					if (this._FlowData.FlowHasEnd)
					{
						iNum = 0;
						break;
					}
					strFlowSteps = ";" + strFlowSteps + ";";
					sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
					// Only the current step counts, and when it matches the result is the role
					// count.
					if(strFlowSteps.IndexOf(sTemp) >= 0)
					{
						if (this._ModuleRight == null)
							this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
						iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
					}
					break;
				case 3://或者（环节和角色满足一个）
					// A current step of 0 or -1 is never matched against the list; the role count
					// decides then, and an ended flow is not checked in this type.
					if (this._FlowData != null && strFlowSteps != "" && this._FlowData.HuanJieBiaoShi != 0)
					{
						if (this._FlowData.HuanJieBiaoShi != -1)
						{
							strFlowSteps = ";" + strFlowSteps + ";";
							sTemp = ";" + this._FlowData.HuanJieBiaoShi.ToString() + ";";
							if(strFlowSteps.IndexOf(sTemp) >= 0)
							{
								iNum = 1;
								break;
							}
						}
					}
					if(this._ModuleRight == null)
						this._ModuleRight = new CModuleRight(this._FuWuQiBiaoShi, this._CurUserBiaoShi);
					iNum = this._ModuleRight.GetRightCount(strRightRoles, "");
					break;
			}
			return iNum;
		}
		
		/// <summary>
		/// 具有权限否？
		/// 根据权限类型、权限环节、权限角色来判断是否有权限，返回是否有权限。
		/// </summary>
		/// <param name="aiRightType">权限类型</param>
		/// <param name="asFlowSteps">权限环节</param>
		/// <param name="asRightRoles">权限角色</param>
		/// <returns>是否有权限</returns>
		public bool HasPermission(int aiRightType, string asFlowSteps, string asRightRoles) {
			// Uses the read rules, so a step the user has already taken part in also counts.
			int iResult = this.ProcessReadPermission(aiRightType, asFlowSteps, asRightRoles);
			if (iResult > 0)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// 具有文件删除权限否？
		/// </summary>
		/// <param name="asMainTableName"></param>
		/// <param name="alMainDataHangBiaoShi"></param>
		/// <returns></returns>
		public bool HasDeletePermission(string asMainTableName, long alMainDataHangBiaoShi) {
			string sResult = "";
			// -1 means no record, so there is nothing to delete.
			if (alMainDataHangBiaoShi == -1) return false;
			if (this.IsBusyTemplateAdmin)
			{
				return true;
			}
			// The rights list was filled by the admin check just above; an empty list denies.
			if (this._BusyTemplateRightIndex == "")
			{
				return false;
			}
			// The cached record is reused only when it is the same row. Otherwise the table name
			// is taken from the argument, the cached name, or the business type's YeWuZhuBiao, in
			// that order.
			if (this._MainSysData == null || this._MainSysData.HangBiaoShi != alMainDataHangBiaoShi)
			{
				if (asMainTableName != "")
					this._MainTableName = asMainTableName;
				if (_MainTableName == "")
				{
					if (this._objYeWuLeiXing == null)
					{
						if (this._CurDataWork != null && this._CurDataWork.BusyData != null && this._CurDataWork.BusyData.YeWuLeiXing != null)
							this._objYeWuLeiXing = this._CurDataWork.BusyData.YeWuLeiXing;
						else
							this._objYeWuLeiXing = new PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing(_FuWuQiBiaoShi);
					}
					
					if (_objYeWuLeiXing.HangBiaoShi == -1)
					{
						sResult = this._objYeWuLeiXing.OpenData(this._WenZhongBiaoShi);
						if (sResult != "" || this._objYeWuLeiXing.HangBiaoShi == -1)
						{
							WriteErrInfo(sResult);
							return false;
						}
					}
					this._MainTableName = this._objYeWuLeiXing.YeWuZhuBiao;
				}
				this._MainSysData = new PRITATO.KaiFaPingTai.PingTaiData.InstData.CMainSysData(_FuWuQiBiaoShi, this._MainTableName);
				// A load error is written to ErrInfo and denies; a missing row leaves HangBiaoShi
				// at -1, which denies just below.
				sResult = this._MainSysData.OpenData(alMainDataHangBiaoShi);
				if (sResult != "")
				{
					WriteErrInfo(sResult);
					return false;
				}
			}
			if (this._MainSysData.HangBiaoShi == -1) return false;
			// Checks run in order: the delete-file right grants; for a record without flow the
			// draft right grants to its author; then the own-file right decides by department;
			// without it, a record with flow lets the draft right grant to its author.
			string strRightPermission = ";" + this._BusyTemplateRightIndex + ";";
			sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_删除文件).ToString() + ";";
			if (strRightPermission.IndexOf(sResult) > -1)
				return true;
			if (this._MainSysData.QiYongLiuCheng < 1)//未启用流程的文件
			{
				sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_删除草稿).ToString() + ";";
				if (strRightPermission.IndexOf(sResult) > -1)//有未发布文件删除权限
				{
					// The author match needs a real user: a user id of -1 never matches
					// ZhuanGaoRenBiaoShi.
					if (this._CurUserBiaoShi != -1 && this._CurUserBiaoShi == this._MainSysData.ZhuanGaoRenBiaoShi)
						return true;
				}
			}
			sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_删除自己文件).ToString() + ";";
			if (strRightPermission.IndexOf(sResult) > -1)
			{
				// With the own-file right, the answer is final here; the flowed-draft branch below
				// is not reached.
				if (this._MainSysData.ZhuanWenDanWeiBiaoShi == -1)//文件无处理部门
				{
					return false;
				}
				// A record whose handling unit is the user's own DanWeiBiaoShi is allowed.
				if (this._CurDataWork != null && this._CurDataWork.CurUser != null && this._CurDataWork.CurUser.DanWeiBiaoShi == this._MainSysData.ZhuanWenDanWeiBiaoShi)
				{
					return true;//自己部门
				}
				
				string sDeptBiaoShis = DeptAndChildDeptBiaoShis;
				if (sDeptBiaoShis == "")
				{
					return false;//该部门下级无部门
				}
				// The record's unit must appear whole in the child list: for "4;9" the text
				// ";4;9;" contains ";9;".
				sDeptBiaoShis = ";" + sDeptBiaoShis + ";";
				if (sDeptBiaoShis.IndexOf(";" + this._MainSysData.ZhuanWenDanWeiBiaoShi.ToString() + ";") > -1)
				{
					return true;//下属部门
				}
				
				return false;
			}
			else
			{
				if (this._MainSysData.QiYongLiuCheng > 0)//启用流程的文件
				{
					sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_删除草稿).ToString() + ";";
					if (strRightPermission.IndexOf(sResult) > -1)//有未发布文件删除权限
					{
						if (this._CurUserBiaoShi != -1 && this._CurUserBiaoShi == this._MainSysData.ZhuanGaoRenBiaoShi)
						{
							return true;
						}
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// 具有写入权限否？
		/// </summary>
		/// <param name="asMainTableName"></param>
		/// <param name="alMainDataHangBiaoShi"></param>
		/// <returns></returns>
		public bool HasEditPermission(string asMainTableName, long alMainDataHangBiaoShi) {
			string sResult = "";
			// Record loading and the admin and empty-list checks are the same as in
			// HasDeletePermission.
			if (alMainDataHangBiaoShi == -1) return false;
			if (this.IsBusyTemplateAdmin)
			{
				return true;
			}
			if (this._BusyTemplateRightIndex == "")
			{
				return false;
			}
			if (this._MainSysData == null || this._MainSysData.HangBiaoShi != alMainDataHangBiaoShi)
			{
				if (asMainTableName != "")
					this._MainTableName = asMainTableName;
				if (_MainTableName == "")
				{
					if (this._objYeWuLeiXing == null)
					{
						if (this._CurDataWork != null && this._CurDataWork.BusyData != null && this._CurDataWork.BusyData.YeWuLeiXing != null)
							this._objYeWuLeiXing = this._CurDataWork.BusyData.YeWuLeiXing;
						else
							this._objYeWuLeiXing = new PRITATO.KaiFaPingTai.PingTaiData.YeWu.CYeWuLeiXing(_FuWuQiBiaoShi);
					}
					
					if (_objYeWuLeiXing.HangBiaoShi == -1)
					{
						sResult = this._objYeWuLeiXing.OpenData(this._WenZhongBiaoShi);
						if (sResult != "" || this._objYeWuLeiXing.HangBiaoShi == -1)
						{
							WriteErrInfo(sResult);
							return false;
						}
					}
					this._MainTableName = this._objYeWuLeiXing.YeWuZhuBiao;
				}
				this._MainSysData = new PRITATO.KaiFaPingTai.PingTaiData.InstData.CMainSysData(_FuWuQiBiaoShi, this._MainTableName);
				sResult = this._MainSysData.OpenData(alMainDataHangBiaoShi);
				if (sResult != "")
				{
					WriteErrInfo(sResult);
					return false;
				}
			}
			if (this._MainSysData.HangBiaoShi == -1) return false;
			// The modify-file right grants any record; the own-file right grants only records
			// whose handling unit is the user's own or a child department.
			string strRightPermission = ";" + this._BusyTemplateRightIndex + ";";
			sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_修改文件).ToString() + ";";
			if (strRightPermission.IndexOf(sResult) > -1)
				return true;
			sResult = ";" + ((int)CRightEnum.文件管理_是否文件管理_修改自己文件).ToString() + ";";
			if (strRightPermission.IndexOf(sResult) > -1)
			{
				if (this._MainSysData.ZhuanWenDanWeiBiaoShi == -1)//文件无处理部门
				{
					return false;
				}
				if (this._CurDataWork != null && this._CurDataWork.CurUser != null && this._CurDataWork.CurUser.DanWeiBiaoShi == this._MainSysData.ZhuanWenDanWeiBiaoShi)
				{
					return true;//自己部门
				}
				
				string sDeptBiaoShis = DeptAndChildDeptBiaoShis;
				if (sDeptBiaoShis == "")
				{
					return false;//该部门下级无部门
				}
				sDeptBiaoShis = ";" + sDeptBiaoShis + ";";
				if (sDeptBiaoShis.IndexOf(";" + this._MainSysData.ZhuanWenDanWeiBiaoShi.ToString() + ";") > -1)
				{
					return true;//下属部门
				}
			}
			return false;
		}
		
		/// <summary>
		/// 具有检出权限否？
		/// </summary>
		/// <param name="alHangBiaoShi">文件标识</param>
		/// <param name="asLockInfo">锁定信息</param>
		/// <returns>是否具有检出权限</returns>
		public bool HasCheckOutPermission(long alHangBiaoShi, out string asLockInfo) {
			// Returns true when CLock reports the record locked by another user for this user and
			// document type; asLockInfo then names the holder, FangWenZhe. A false result leaves
			// it empty.
			asLockInfo = "";
			PRITATO.KaiFaPingTai.FormPlat.DataWork.CLock oLock = new PRITATO.KaiFaPingTai.FormPlat.DataWork.CLock(_FuWuQiBiaoShi);
			bool isLock = oLock.isLockedByOther(_CurUserBiaoShi, _WenZhongBiaoShi, alHangBiaoShi);
			if (isLock)
			{
				asLockInfo = "正在被" + oLock.FangWenZhe + "处理，请稍候再试！";
			}
			return isLock;
		}
		
		/// <summary>
		/// 具有发送权限否？
		/// </summary>
		/// <param name="alHangBiaoShi">文件标识</param>
		/// <param name="aiPiHeJieDianBiaoShi"></param>
		/// <param name="isReadOverPermission">是否阅读完毕发送权限</param>
		/// <returns>是否具有发送权限</returns>
		public bool HasSendOrReadOverPermission(long alHangBiaoShi, int aiPiHeJieDianBiaoShi, out bool isReadOverPermission) {//主控文件标识,批核节点标识
			isReadOverPermission = false;
			bool hasSendOrReadOverPermission = false;
			// Node -1 means no node, so the method returns false without a query.
			if (aiPiHeJieDianBiaoShi == -1)
				return hasSendOrReadOverPermission;
			CDBBase oDb = null;
			try
			{
				// Looks for an active to-do for this record and document type at the given node:
				// flow status 0, ShiFouShengXiao=1, to-do status 0 or 3, addressed to the user,
				// oldest SheZhiRiQi first. The query is kept in InnerSQL.
				this._InnerSQL = "Select P_PiHe_DaiBan.HangBiaoShi,P_PiHe_HuanJieShiLi.QiYongYueDu From P_PiHe_DaiBan Inner Join P_LiuZhuanZhuShuJu On P_PiHe_DaiBan.LiuChengShiLi = P_LiuZhuanZhuShuJu.LiuChengShiLi ";
				this._InnerSQL += " Inner Join P_PiHe_HuanJieShiLi On P_PiHe_DaiBan.LiuChengShiLi = P_PiHe_HuanJieShiLi.ShiLiBiaoShi And  P_PiHe_DaiBan.HuanJieBiaoShi=P_PiHe_HuanJieShiLi.HuanJieBiaoShi ";
				this._InnerSQL = this._InnerSQL + " Where P_LiuZhuanZhuShuJu.ZhuGuanLianBiaoShi=" + alHangBiaoShi.ToString() +" And P_LiuZhuanZhuShuJu.ZhongLei=" + this._WenZhongBiaoShi.ToString();
				this._InnerSQL = this._InnerSQL + " And P_LiuZhuanZhuShuJu.LiuZhuanZhuangTai=0 And P_PiHe_DaiBan.JieDianBiaoShi=" + aiPiHeJieDianBiaoShi.ToString();
				this._InnerSQL = this._InnerSQL + " And ShiFouShengXiao=1 And P_PiHe_DaiBan.LiuZhuanZhuangTai in(0,3) And ( PiHeDuiXiang=" + this._CurUserBiaoShi.ToString();
				this._InnerSQL = this._InnerSQL + ")";
				this._InnerSQL = this._InnerSQL + " Order by SheZhiRiQi";

				oDb = new CDBBase(_FuWuQiBiaoShi);
				oDb.DataAccessManage.Open();
				System.Data.IDataReader objDr = oDb.DataAccessManage.ExecuteReader(this._InnerSQL);
				// Only the first row matters: it grants sending, and a QiYongYueDu of "1" also
				// marks it as read-over.
				while (objDr.Read())
				{
					if (objDr["QiYongYueDu"] != System.DBNull.Value && objDr["QiYongYueDu"].ToString() == "1")
					{
						isReadOverPermission = true;
					}
					hasSendOrReadOverPermission = true;
					break;
				}
				objDr = null;
				oDb.DataAccessManage.Close();
				oDb.Clear();
				oDb = null;
			}
			catch (Exception exp) {
				// Any failure is written to ErrInfo, the helper is cleared and the answer is
				// false.
				WriteErrInfo(exp.Message);
				if (oDb != null) oDb.Clear();
				hasSendOrReadOverPermission = false;
			}
			return hasSendOrReadOverPermission;
		}
		
		/// <summary>
		/// 具有新增权限否？
		/// </summary>
		/// <returns>是否具有新增权限</returns>
		public bool HasAddPermission() {
			// Counts permission rows for object type 10 and this document type that carry either
			// the add-all-files right or the whole-template right, for any organization id
			// returned by GetCurrUserJiGouBiaoShi.
			string strSQL = @"select count(hangbiaoshi) from  g_quanxianshezhi 
                          where duixiangleixing = 10 and duixiangbiaoshi = "+
				_WenZhongBiaoShi +" and quanxiansuoyin in("+ ((int)CRightEnum.文件管理_是否文件管理_添加所有文件).ToString()+" ," +
				((int)CRightEnum.业务模板_是否整个业务模板管理).ToString()+
					") and caozuoduixiangbiaoshi in (" +GetCurrUserJiGouBiaoShi()+")";
			
			CDBBase oDb = new CDBBase(_FuWuQiBiaoShi);
			try{
				oDb.DataAccessManage.Open(); 
				System.Data.DataSet ds = oDb.DataAccessManage.ExecuteDataset(strSQL);
				// Any count above 0 grants; an empty result set or any exception gives false. The
				// finally block closes the connection either way.
				if(ds!=null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && Convert.ToInt64(ds.Tables[0].Rows[0][0]) > 0){
					return true;
				}else{
					return false;
				}
			}catch{
				return false;
			}finally{
				oDb.DataAccessManage.Close();
				oDb.Clear();
				oDb = null;
			}
		}
		
		/// <summary>
		/// 获取登陆用户相关机构标识
		/// </summary>
		/// <returns>登陆用户相关机构标识清单</returns>
		private string GetCurrUserJiGouBiaoShi() {
			// The list starts with "0" so the SQL IN list is never empty; found ids follow, as in
			// "0,25,3,7".
			System.Text.StringBuilder stBu  = new System.Text.StringBuilder();
			stBu.Append("0");
			// Collects the user's own id and every level unit and group id named on the user's
			// Dw_JiGouFenLei row, without duplicates and without -1.
			string strSQL = @"Select distinct BiaoShi From Dw_JiGouFenLei Where BiaoShi<>-1 And ( Biaoshi= "+_CurUserBiaoShi+
				" Or ( BiaoShi in (Select YiJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select ErJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select SanJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select SiJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select WuJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select LiuJiDanWeiBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) Or ( BiaoShi in (Select ZuBiaoShi From DW_JiGouFenLei Where biaoshi= "+_CurUserBiaoShi+
				")) )";
			SysData oSysData = new SysData();
			System.Data.DataSet ds;
			ds = oSysData.OpenData(strSQL);
			if(ds != null && ds.Tables.Count > 0){
				for(int i=0; i < ds.Tables[0].Rows.Count; i++){
					stBu.Append(","+ds.Tables[0].Rows[i]["BiaoShi"].ToString());
				}
			}
			return stBu.ToString();
		}
		
		/// <summary>
		/// 写错误信息
		/// </summary>
		/// <param name="strErrInfo">错误信息</param>
		public void WriteErrInfo(string strErrInfo) {
			// Sets the error code to this class's full type name and the message to the given
			// text, then writes the log; any exception here is swallowed so that logging never
			// fails a caller.
			try {
				if (this._ErrInfo == null)
					this._ErrInfo = new CErrInfo();
				this._ErrInfo.ErrCode = this.GetType().FullName;
				this._ErrInfo.ErrMessage = strErrInfo;
				this._isWriteDebug = true;
				if (this._isWriteDebug)
				{
					this._ErrInfo.WriteLog();
				}
			} catch {
			}
		}
	}
}
