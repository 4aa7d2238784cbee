using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>GetListFilterSQL: which rows of the main table the user may see.</summary>
	public class ListFilterTests : DbTest
	{
		[Fact]
		public void AppRight_LevelTermAloneKeepsTheListClosed()
		{
			Org();
			DocType(0, true);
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
			Assert.Equal("1,2", Visible(filter));
		}
	}
}
