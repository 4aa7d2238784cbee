/*
 * Gives the template-admin and file-management rights enum names whose values come from
 * CRightIndex constants, so a value cast to int matches exactly the number that CRightIndex
 * defines.
 */
namespace PRITATO.KaiFaPingTai.RightModel
{
	/// <summary>
	/// 业务模板及文件管理权限索引，值取自CRightIndex
	/// </summary>
	public enum CRightEnum
	{
		业务模板_是否整个业务模板管理 = CRightIndex.YingYongGuanLiYuan,		//102
		文件管理_是否文件管理_添加所有文件 = CRightIndex.XinJianQuanXian,	//1001
		文件管理_是否文件管理_查看个案文件 = CRightIndex.YueDuBenRen,		//1011
		文件管理_是否文件管理_查看本部门文种 = CRightIndex.YueDuBenBuMen,	//1012
		文件管理_是否文件管理_查看所有文种 = CRightIndex.YueDuQuanBu,		//1013
		文件管理_是否文件管理_删除草稿 = CRightIndex.ShanChuBenRen,			//1021 本人起草
		文件管理_是否文件管理_删除自己文件 = CRightIndex.ShanChuBenBuMen,	//1022 本部门
		文件管理_是否文件管理_删除文件 = CRightIndex.ShanChuQuanBu,			//1023
		文件管理_是否文件管理_修改自己文件 = CRightIndex.XiuGaiBenBuMen,	//1032 本部门
		文件管理_是否文件管理_修改文件 = CRightIndex.XiuGaiQuanBu			//1033
	}
}
