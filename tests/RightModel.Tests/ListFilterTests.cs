/*
 * Checks GetListFilterSQL, which returns a SQL condition on rm_test_main that decides which rows
 * the list shows. The condition joins a secrecy level limit, the user's scope from his rights (his
 * own rows, his unit and its child units) and the records of flows in which he approves. Visible
 * runs a filter against the seeded rows and returns the matching ids. Org and DocType must come
 * first, since an unknown document type is reported.
 */
using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>GetListFilterSQL: which rows of the main table the user may see.</summary>
	public class ListFilterTests : DbTest
	{
		/// <summary>Record 3 is in a flow where the user approves.</summary>
		private void FlowRecords()
		{
			// Records 3 and 4 sit in an unrelated unit, so only the approval row on flow 700 can
			// make record 3 visible.
			Record(1, 1, Other, Unit);
			Record(2, 1, Other, ChildUnit);
			Record(3, 1, Other, 900777);
			Record(4, 1, Other, 900777);
			Insert("P_LiuZhuanZhuShuJu", "LiuChengShiLi,ZhuGuanLianBiaoShi,ZhongLei", 700L, 3L, WenZhong);
			Insert("P_PiHe", "LiuChengShiLi,PiHeDuiXiang", 700L, User);
		}

		[Fact]
		public void AppRight_DepartmentScopeOrApproval()
		{
			Org();
			DocType(1, false);
			Grant(Unit, CRightIndex.YueDuBenBuMen);
			FlowRecords();
			string filter;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL(out filter));
			Assert.StartsWith(" ( (rm_test_main.ZhuanWenDanWeiBiaoShi In (", filter);
			// Records 1 and 2 come from the unit scope, the child unit included; 3 comes from
			// approval; 4 stays hidden.
			Assert.Equal("1,2,3", Visible(filter));
		}

		[Fact]
		public void AppRight_GivenLevelAndPersonalScope()
		{
			Org();
			DocType(0, true);
			Grant(User, CRightIndex.YueDuBenRen);
			string filter;
			// The level passed in becomes the MiJi<=2 prefix; the personal right adds a clause on
			// the author id 900002.
			Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL("2", out filter));
			Assert.Equal("rm_test_main.MiJi<=2 And ( (rm_test_main.ZhuanGaoRenBiaoShi=900002) )", filter);
		}

		[Fact]
		public void AppRights_LevelAndPersonalScope()
		{
			Org();
			DocType(0, true);
			Grant(User, CRightIndex.ePersonBrowse);
			Insert(MainTable, "HangBiaoShi,ZhuanGaoRenBiaoShi,MiJi", 1L, User, 1);
			Insert(MainTable, "HangBiaoShi,ZhuanGaoRenBiaoShi,MiJi", 2L, User, 3);
			Insert(MainTable, "HangBiaoShi,ZhuanGaoRenBiaoShi,MiJi", 3L, Other, 1);
			string filter;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, 2).GetListFilterSQL(out filter));
			Assert.Equal("rm_test_main.MiJi<=2 And ( (rm_test_main.ZhuanGaoRenBiaoShi in (900002)))", filter);
			// Row 2 fails the level (3 > 2), and row 3 has another author, so only 1 remains.
			Assert.Equal("1", Visible(filter));
		}

		[Fact]
		public void AppRights_ScopeAndApprovalHandedBackApart()
		{
			Org();
			DocType(1, false);
			Grant(User, CRightIndex.ePersonBrowse);
			FlowRecords();
			string filter, or1, or2;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).GetListFilterSQL(out filter, out or1, out or2));
			// With the three-output overload, the main filter is closed and the personal scope and
			// approval clauses come back apart, so the caller must OR them in itself.
			Assert.Equal(" 1=2 ", filter);
			Assert.Equal(" (rm_test_main.ZhuanGaoRenBiaoShi in (900002))", or1);
			Assert.Equal("3", Visible(or2));
		}

		[Fact]
		public void Admin_SeesEveryRowWithinHisLevel()
		{
			Org();
			DocType(0, true);
			Grant(Group, CRightIndex.YingYongGuanLiYuan);
			string filter;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL(out filter));
			// An admin gets an open filter; with level 2, only the level term remains.
			Assert.Equal(" 1=1 ", filter);
			Assert.Equal("", new CAppRights(Server, User, WenZhong, 2).GetListFilterSQL(out filter));
			Assert.Equal("rm_test_main.MiJi<=2", filter);
		}

		[Fact]
		public void ViewAllRight_OpensTheList()
		{
			Org();
			DocType(0, false);
			Grant(Unit, CRightIndex.eAll);
			Record(1, 0, Other, 900777);
			string filter;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).GetListFilterSQL(out filter));
			Assert.Equal(" 1=1 ", filter);
			Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL(out filter));
			Assert.Equal("1", Visible(filter));
		}

		[Fact]
		public void AppRight_LevelTermAloneKeepsTheListClosed()
		{
			Org();
			DocType(0, true);
			// A delete right gives no list scope, so the filter stays closed whether the level is
			// passed in or taken from LogType through G_MiJiKongZhi.
			Grant(User, CRightIndex.ShanChuBenRen);
			Insert("G_MiJiKongZhi", "MiJiBiaoShi,DengLuFangShiBiaoShi", 3, 900090L);
			string filter;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL("3", out filter));
			Assert.Equal(" 1=2 ", filter);
			CStaticValue.LogType = "900090";
			try
			{
				Assert.Equal("", new CAppRight(Server, User, WenZhong).GetListFilterSQL(out filter));
				Assert.Equal(" 1=2 ", filter);
			}
			finally
			{
				// LogType is static, so it is reset even when an assert fails, to keep it out of
				// later tests.
				CStaticValue.LogType = "";
			}
		}

		[Fact]
		public void AppRights_ADelegationWidensWhatTheUserSees()
		{
			Org();
			DocType(0, false);
			Grant(Unit, CRightIndex.YueDuBenBuMen);
			Grant(Delegator, CRightIndex.YueDuBenRen);
			Delegate(-1, 1);
			Record(1, 0, Other, Unit);
			Record(2, 0, Delegator, 900777);
			Record(3, 0, Other, 900777);
			string filter;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).GetListFilterSQL(out filter));
			// Row 1 comes from the user's unit scope and row 2 from the delegator's personal
			// right; row 3 matches neither.
			Assert.Equal("1,2", Visible(filter));
		}

		[Fact]
		public void AppRight_AfterARecordCheckByTableName()
		{
			Org();
			DocType(0, false);
			Grant(User, CRightIndex.YueDuBenRen);
			Record(1, 0, User, Unit);
			Record(2, 0, Other, Unit);
			CAppRight right = new CAppRight(Server, User, WenZhong);
			// The check by table name leaves a main record behind, but no business type.
			right.HasDeletePermission(MainTable, 1);
			string filter;
			Assert.Equal("", right.GetListFilterSQL(out filter));
			Assert.Equal("1", Visible(filter));
		}

		[Fact]
		public void UnknownDocumentType_IsReported()
		{
			Org();
			Grant(User, CRightIndex.YueDuBenRen);
			string filter;
			Assert.Equal("没有标识为900100的文种", new CAppRight(Server, User, WenZhong).GetListFilterSQL(out filter));
			// Even when the type is unknown, the filter is set closed.
			Assert.Equal(" 1=2 ", filter);
			Assert.Equal("没有标识为900100的文种", new CAppRights(Server, User, WenZhong, -1).GetListFilterSQL(out filter));
		}
	}
}
