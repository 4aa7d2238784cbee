/*
 * Holds the numeric right codes as integer constants: 101 and 102 for system roles, the 1000
 * series for module rights, and in CDocAttachRihtIndex 101–106 for the document body and 200–203
 * for attachments. In the module rights the tens digit picks the action and the units digit the
 * scope (1 self, 2 department, 3 all), so delete is 1021, 1022 and 1023. The system and document
 * codes overlap, for instance YingYongGuanLiYuan and DocWriteIndex are both 102, so a code means
 * something only together with the list it came from.
 */
namespace PRITATO.KaiFaPingTai.RightModel
{
	public class CRightIndex
	{
		#region 系统权限参数
		public const int YingYongFenLeiGuanLiYuan = 101;	//系统权限中的应用分类管理员
		public const int YingYongGuanLiYuan = 102;			//系统权限中的应用管理员
		#endregion

		#region 模块权限参数
		
		public const int WeiSheZhi = 1000;					//1000系列 模块权限中的未设置权限列表 
		public const int XinJianQuanXian = 1001;			//允许新建文种

		public const int YueDuBenRen = 1011;	//阅读本人权限为1011
		public const int YueDuBenBuMen = 1012;	//阅读本部门各级部门权限为1012
		public const int YueDuQuanBu = 1013;		//阅读全部权限为1013
		public const int ShanChuBenRen = 1021;	//删除本人部门权限为1021
		public const int ShanChuBenBuMen = 1022;	//删除本部门各级部门权限为1022
		public const int ShanChuQuanBu = 1023;	//删除全部权限为1023
		public const int XiuGaiBenRen = 1031;	//修改本人权限为1031
		public const int XiuGaiBenBuMen = 1032;	//修改本部门各级部门权限为1032
		public const int XiuGaiQuanBu = 1033;	//修改全部权限为1033
		public const int YingSheBenRen = 1041;	//映射本人权限为1041
		public const int YingSheBenBuMen = 1042;	//映射本部门各级部门权限为1042
		public const int YingSheQuanBu = 1043;	//映射全部权限为1043
		public const int CuiBanBenRen = 1051;		//催办本人权限为1051
		public const int CuiBanBenBuMen = 1052;	//催办本部门各级部门权限为1052
		public const int CuiBanQuanBu = 1053;		//催办全部权限为1053
		public const int GuiDangBenRen = 1061;	//归档本人权限为1061
		public const int GuiDangBenBuMen = 1062;	//归档本部门各级部门权限为1062
		public const int GuiDangQuanBu = 1063;	//归档全部权限为1063
		public const int DaYinKongZhi = 1071;	//打印控制全部权限为1071

		/// <summary>
		/// These aliases carry the same values as the constants above, so ePersonRead_RoleRight and
		/// ePersonBrowse are both 1011 and cannot be told apart at run time.
		/// </summary>
		public const int eAll = YueDuQuanBu;						//阅读全部
		public const int eDeptBrowse = YueDuBenBuMen;				//阅读本部门
		public const int ePersonBrowse = YueDuBenRen;				//阅读本人
		public const int eDeleteAll_RoleRight = ShanChuQuanBu;		//删除全部
		public const int ePersonWrite_RoleRight = XiuGaiBenRen;		//修改本人
		public const int eDeptWrite_RoleRight = XiuGaiBenBuMen;		//修改本部门
		public const int ePersonRead_RoleRight = YueDuBenRen;		//阅读本人
		public const int eDeptRead_RoleRight = YueDuBenBuMen;		//阅读本部门
		#endregion
	}
    //各模块权限系列号的定义
	/// <summary>
	/// 公文附件权限参数
	/// </summary>
	public class CDocAttachRihtIndex
	{
		#region 公文权限参数
		public const int DocReadIndex = 101;		//公文读
		public const int DocWriteIndex = 102;		//公文写
		public const int DocMarkIndex = 103;		//公文批注
		public const int DocCopyOutIndex = 104;	//公文抄录
		public const int DocPrintIndex = 105;		//公文打印
		public const int DocTiaohongIndex = 106;	//公文套红
		#endregion
		#region 公文附件权限参数
		public const int AttahcReadIndex = 200;	//附件读
		public const int AttachAddIndex = 201;		//附件添加
		public const int AttachDelAllIndex = 202;	//附件删除全部
		public const int AttahcDelSelfIndex = 203;	//附件删除自己的
		#endregion
	}
}
