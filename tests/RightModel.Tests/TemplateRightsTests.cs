/*
 * Checks the template rights a user gets, his admin flag and his department scope. CAppRights and
 * CProcessor_Cols add the rights of delegators in force, and CAppRight uses only the user's own.
 */
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>A user's template rights, admin flag and department scope.</summary>
	public class TemplateRightsTests : DbTest
	{
		[Fact]
		public void TemplateRights_IncludeThoseOfTheUsersDelegators()
		{
			Org();
			Grant(Unit, CRightIndex.YueDuQuanBu);
			Grant(Delegator, CRightIndex.YingYongGuanLiYuan);
			Delegate(-1, 1);
			CProcessor_Cols cols = new CProcessor_Cols(Server);
			Assert.Equal("", cols.Init(WenZhong, User));
			// Processors are the user and then the delegator, whose delegation is in force.
			Assert.Equal("900002,900004", cols.ProcessorBiaoShis);

			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.True(rights.isIncludeBusyTemplateAdmin());
			// The user's own index comes first, then the admin index inherited from the delegator,
			// ';' joined.
			Assert.Equal("1013;102", rights.GetAllBusyTemplateRightIndexs());

			// CAppRight works for the user alone.
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.False(right.IsBusyTemplateAdmin);
			Assert.Equal("1013", right.BusyTemplateRightIndex);
			Assert.True(new CAppRight(Server, Delegator, WenZhong).IsBusyTemplateAdmin);
		}

		[Fact]
		public void AdminRight_MatchesOnlyTheWholeId()
		{
			Org();
			Grant(User, CRightIndex.ShanChuBenRen);
			// A different index held by the user does not count as the admin right.
			Assert.False(new CAppRight(Server, User, WenZhong).IsBusyTemplateAdmin);
			Assert.False(new CAppRights(Server, User, WenZhong, -1).isIncludeBusyTemplateAdmin());
		}

		[Fact]
		public void Delegation_OutOfItsTimeRangeAddsNoProcessor()
		{
			Org();
			Grant(Delegator, CRightIndex.YingYongGuanLiYuan);
			Delegate(-3, -1);
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.False(rights.isIncludeBusyTemplateAdmin());
			// The delegation has ended, so only the user's own id remains.
			Assert.Equal("900002", rights.ColProcessor.ProcessorBiaoShis);
		}

		[Fact]
		public void DeptScope_IsTheUsersUnitAndItsChildUnits()
		{
			Org();
			Grant(User, CRightIndex.YueDuBenRen);
			// The user's unit and its child unit, ';' joined.
			Assert.Equal("900001,900005", Sorted(new CAppRight(Server, User, WenZhong).DeptAndChildDeptBiaoShis, ';'));
			CProcessor processor = new CProcessor(Server, User, WenZhong);
			Assert.Equal("900001,900005", Sorted(processor.DeptAndChildDeptBiaoShis, ';'));
			// The rights list is still loaded after the department list.
			Assert.Equal("1011", processor.BusyTemplateRightIndex);
		}
	}
}
