/*
 * Checks CSysRight's named rights and secrecy control. Rights are found by name or id and count
 * through the user's unit; the login level comes from G_MiJiKongZhi rows keyed by login type.
 */
using System;
using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	public class SysRightTests : DbTest
	{
		[Fact]
		public void HasRight_CountsARightHeldThroughTheUsersUnit()
		{
			Org();
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900010L, "测试权限");
			Role(900010, Unit, -1, 1);
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900011L, "开发平台管理员");
			Role(900011, User, -1, 1);

			CSysRight right = new CSysRight();
			Assert.Equal(1, right.HasRight(User, "测试权限"));
			Assert.Equal(0, right.HasRight(Other, "测试权限"));
			// The development platform admin is only a holder of that right.
			Assert.True(right.IsKaiFaPingTaiAdmin(User));
			Assert.False(right.IsKaiFaPingTaiAdmin(Other));
		}

		[Fact]
		public void Secrecy_LoginLevelAndQueryRights()
		{
			Org();
			Insert("G_MiJiKongZhi", "MiJiBiaoShi,DengLuFangShiBiaoShi", 2, 900090L);
			Insert("G_MiJiKongZhi", "MiJiBiaoShi,DengLuFangShiBiaoShi", 3, 900091L);
			Insert("G_MiJiKongZhi", "MiJiBiaoShi,DengLuFangShiBiaoShi", 0, 900092L);
			Insert("G_XiTongKongZhi", "ZhuangTaiDaiMa,ZhuangTai", "MiJiChaXunKongZhi", 1);
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900210L, "机密文种查询权");
			Role(900210, User, -1, 1);

			CSysRight right = new CSysRight();
			// Login types 900090 and 900091 map to levels 2 and 3, and the result is the lower, 2.
			Assert.Equal(2, right.GetDengLuMiJi("900090;900091"));
			// Text that matches no login type gives 20, the value an unmatched lookup returns.
			Assert.Equal(20, right.GetDengLuMiJi("1 or 1=1"));
			Assert.Equal(1, right.XiTongKongZhiZhuanTai("MiJiChaXunKongZhi"));
			Assert.Equal(0, right.XiTongKongZhiZhuanTai("NoSuchSwitch"));
			CStaticValue.LogType = "900092";
			try
			{
				right = new CSysRight();
				// With LogType at 900092, the user, who holds the query right under the switch,
				// gets 1, while Other gets 20.
				Assert.Equal(1, right.GetMiJiKongZhiQuanXian(User));
				Assert.Equal(20, right.GetMiJiKongZhiQuanXian(Other));
			}
			finally
			{
				CStaticValue.LogType = "";
			}
		}
	}
}
