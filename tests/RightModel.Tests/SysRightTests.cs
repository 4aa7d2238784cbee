using System;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	public class SysRightTests : DbTest
	{
		[Fact]
		public void HasRight_CountsARightHeldThroughTheUsersUnit()
		{
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing", 900001L, 0);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing,YiJiDanWeiBiaoShi", 900002L, 2, 900001L);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing", 900003L, 2);
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900010L, "测试权限");
			Insert("G_QuanXian", "HangBiaoShi,QuanXianBiaoShi,ShiFouShengXiao,DuiXiangBiaoShi,KaiShiRiQi,JieShuRiQi",
				900020L, 900010L, 1, 900001L, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));

			CSysRight right = new CSysRight();
			Assert.Equal(1, right.HasRight(900002L, "测试权限"));
			Assert.Equal(0, right.HasRight(900003L, "测试权限"));
		}
	}
}
