/*
 * Checks named rights, visible categories, the user's units and groups, and storage switches as
 * read from the rights tables. A named right counts only while in force, and is found through the
 * user, his unit or his group; category rights come from G_QuanXianSheZhi rows. CModuleRight and
 * CSysRight read the same data and are checked against each other.
 */
using System.Data;
using System.Globalization;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Named module rights, visible categories, units and groups, storage switches.</summary>
	public class ModuleRightTests : DbTest
	{
		[Fact]
		public void NamedRights_HeldThroughUnitOrGroupAndInForce()
		{
			Org();
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900201L, "二次开发权限");
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900202L, "顶级应用分类管理权限");
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900203L, "顶级应用分类浏览权");
			Role(900201, Unit, -1, 1);
			// The window -10 to -1 has ended, so this right is ignored.
			Role(900202, User, -10, -1);	// out of its date range
			// A window of 0 to 0 still counts as in force today.
			Role(900203, Group, 0, 0);
			// Index 101 on category 700001 makes the user admin of that category only.
			Insert("G_QuanXianSheZhi", "HangBiaoShi,QuanXianSuoYin,DuiXiangLeiXing,DuiXiangBiaoShi,CaoZuoDuiXiangBiaoShi", NextId(), 101, 1, 700001L, User);

			CModuleRight module = new CModuleRight(Server, User);
			Assert.True(module.IsFuncAdmin());
			Assert.False(module.IsTopBusyCatoAdmin());
			Assert.True(module.IsTopBusyCatoReader());
			Assert.False(module.IsBusyDbAdmin());
			Assert.True(module.IsBusyCatoAdmin(700001));
			Assert.False(module.IsBusyCatoAdmin(700002));
			Assert.Equal(1, module.GetRightCount("二次开发权限"));
			Assert.False(new CModuleRight(Server, Other).IsFuncAdmin());

			CSysRight sys = new CSysRight();
			Assert.Equal(1, sys.HasRight(User, 900201L));
			Assert.Equal(0, sys.HasRight(User, 900202L));
			// The same id held through the unit counts for the user, not for Other.
			Assert.Equal(0, sys.HasRight(Other, 900201L));
		}

		[Fact]
		public void NamedRights_InForceTodayWhateverTheCulture()
		{
			Org();
			Insert("G_QuanXianFenLei", "BiaoShi,MingCheng", 900201L, "二次开发权限");
			Role(900201, User, 0, 0);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Its short date puts the day first and counts years in the Buddhist era.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			try
			{
				Assert.True(new CModuleRight(Server, User).IsFuncAdmin());
				Assert.Equal(1, new CSysRight().HasRight(User, 900201L));
			}
			finally
			{
				// CurrentCulture is per thread, so it is restored to keep the Thai culture out of
				// later tests.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void VisibleCategories_AddTheChildrenOfCategoriesTheUserAdministers()
		{
			Org();
			Insert("G_WenJianZhongLei", "BiaoShi,YiJiFenLeiBiaoShi,ErJiFenLeiBiaoShi", 900110L, 700001L, 700002L);
			Insert("G_WenJianZhongLei", "BiaoShi,YiJiFenLeiBiaoShi,ErJiFenLeiBiaoShi,SanJiFenLeiBiaoShi", 900111L, 700001L, 700002L, 700003L);
			// Index 0 on document type 900110 for the unit makes that type's first and second
			// category levels visible.
			Insert("G_QuanXianSheZhi", "HangBiaoShi,QuanXianSuoYin,DuiXiangLeiXing,DuiXiangBiaoShi,CaoZuoDuiXiangBiaoShi", NextId(), 0, 1, 900110L, Unit);
			string ids;
			Assert.Equal("", new CModuleRight(Server, User).GetVisibleCatoLog(out ids));
			Assert.Equal("700001,700002", Sorted(ids, ';'));

			Insert("G_QuanXianSheZhi", "HangBiaoShi,QuanXianSuoYin,DuiXiangLeiXing,DuiXiangBiaoShi,CaoZuoDuiXiangBiaoShi", NextId(), 101, 1, 700002L, User);
			Assert.Equal("", new CModuleRight(Server, User).GetVisibleCatoLog(out ids));
			// Adding admin index 101 on category 700002 brings in 700003, the third level of type
			// 900111 under it.
			Assert.Equal("700001,700002,700003", Sorted(ids, ';'));
		}

		[Fact]
		public void UnitsAndGroups_OfTheUser()
		{
			Org();
			CModuleRight module = new CModuleRight(Server, User);
			module.GetDeptGroupUserSQL();
			// DeptGroupUserSQL holds the ids ',' joined; the dataset calls must yield the same
			// three ids.
			Assert.Equal("900001,900002,900006", Sorted(module.DeptGroupUserSQL, ','));
			CSysRight sys = new CSysRight();
			Assert.Equal("900001,900002,900006", Sorted(Column(sys.GetDeptGroupUserBiaoShi(User)), ','));
			Assert.Equal("900001,900002,900006", Sorted(Column(sys.GetDeptGroupUser(User)), ','));
		}

		/// <summary>
		/// Joins the BiaoShi column of the first table with commas; a table with no rows gives an
		/// empty string.
		/// </summary>
		private static string Column(DataSet ds)
		{
			string ids = "";
			foreach (DataRow row in ds.Tables[0].Rows)
				ids += (ids == "" ? "" : ",") + row["BiaoShi"];
			return ids;
		}

		[Fact]
		public void StorageSwitches_FromTheBusinessControlTable()
		{
			Insert("G_YeWuKongZhi", "ZhuangTaiDaiMa,ZhuangTai,GuanLianBiaoShi,JiLuLeiXing", "YeWuZhengWenWuLiCunChu", 1, -1L, 0);
			Insert("G_YeWuKongZhi", "ZhuangTaiDaiMa,ZhuangTai,GuanLianBiaoShi,JiLuLeiXing", "yewufujianwulicunchu", 1, 5L, 0);
			CModuleValue value = new CModuleValue(Server);
			Assert.Equal("", value.InitModuleValue());
			// Both rows load, yet only the body switch comes out true.
			Assert.True(value.isDocToDisk);
			Assert.False(value.isAttachDocToDisk);
			Assert.Equal(2, value.colModuleValue.Count);
		}
	}
}
