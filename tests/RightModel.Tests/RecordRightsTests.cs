/*
 * Checks add, edit, delete, check-out and send rights on single records, comparing CAppRight with
 * CAppRights where both exist. The seeded rows differ by author and unit, so each assert shows
 * which right reaches which record; an id of -1 is always refused.
 */
using System;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Add, edit, delete, check out and send a record.</summary>
	public class RecordRightsTests : DbTest
	{
		/// <summary>Without workflow: 1 in the child unit, 2 the user's own elsewhere, 3 another's elsewhere.</summary>
		private void Records()
		{
			Org();
			DocType(0, false);
			Record(1, 0, Other, ChildUnit);
			Record(2, 0, User, 900777);
			Record(3, 0, Other, 900777);
		}

		[Fact]
		public void Delete_DepartmentAndOwnerRights()
		{
			Records();
			// By the asserts, CAppRight deletes record 1 through the unit right, and CAppRights
			// deletes record 2 through the personal role right; neither class uses the other's.
			Grant(Unit, CRightIndex.ShanChuBenBuMen);
			Grant(User, CRightIndex.ePersonWrite_RoleRight);
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.True(right.HasDeletePermission("", 1));
			Assert.False(right.HasDeletePermission("", 2));
			Assert.False(right.HasDeletePermission("", 3));
			Assert.False(right.HasDeletePermission("", -1));
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.False(rights.HasFormDeletePermission("", 1));
			Assert.True(rights.HasFormDeletePermission("", 2));
			Assert.False(rights.HasFormDeletePermission("", 3));
			Assert.False(rights.HasFormDeletePermission("", -1));
		}

		[Fact]
		public void Delete_WithWorkflowTheDraftRightNeedsTheAuthor()
		{
			Org();
			DocType(1, false);
			// With workflow on, the draft delete right reaches record 1, which the user wrote, but
			// not record 2 in his unit.
			Record(1, 1, User, 900777);
			Record(2, 1, Other, Unit);
			Grant(User, CRightIndex.ShanChuBenRen);
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.True(right.HasDeletePermission("", 1));
			Assert.False(right.HasDeletePermission("", 2));
		}

		[Fact]
		public void Edit_DepartmentRights()
		{
			Records();
			Grant(Unit, CRightIndex.XiuGaiBenBuMen);
			Grant(User, CRightIndex.eDeptRead_RoleRight);
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.True(right.HasEditPermission("", 1));
			Assert.False(right.HasEditPermission("", 3));
			Assert.False(right.HasEditPermission("", -1));
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			// Both classes let the unit right edit record 1 in the child unit, but not record 3
			// elsewhere.
			Assert.True(rights.HasFormEditPermission("", 1));
			Assert.False(rights.HasFormEditPermission("", 3));
			Assert.False(rights.HasFormEditPermission("", -1));
		}

		[Fact]
		public void Edit_AppRights_PersonalRightEditsOnlyTheUsersOwnRecords()
		{
			Records();
			Grant(User, CRightIndex.ePersonRead_RoleRight);
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.True(rights.HasFormEditPermission("", 2));
			Assert.False(rights.HasFormEditPermission("", 3));
		}

		[Fact]
		public void Edit_AdminEditsAnyRecord()
		{
			Records();
			Grant(Group, CRightIndex.YingYongGuanLiYuan);
			Assert.True(new CAppRight(Server, User, WenZhong).HasEditPermission("", 3));
			Assert.True(new CAppRights(Server, User, WenZhong, -1).HasFormEditPermission("", 3));
		}

		[Fact]
		public void CheckOut_ReportsALockHeldByAnotherUser()
		{
			Insert("P_SuoDing", "WenZhongBiaoShi,HangBiaoShi,FangWenZheBiaoShi,FangWenZhe", WenZhong, 5L, Other, "张三");
			Insert("P_SuoDing", "WenZhongBiaoShi,HangBiaoShi,FangWenZheBiaoShi,FangWenZhe", WenZhong, 6L, User, "李四");
			string info;
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			// True here marks a lock held by someone else, and the message names that holder from
			// FangWenZhe.
			Assert.True(rights.HasCheckOutPermission(5, out info));
			Assert.Equal("正在被张三处理，请稍候再试！", info);
			// The user's own lock gives false and an empty message.
			Assert.False(rights.HasCheckOutPermission(6, out info));
			Assert.Equal("", info);
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.True(right.HasCheckOutPermission(5, out info));
			Assert.Equal("正在被张三处理，请稍候再试！", info);
			Assert.False(right.HasCheckOutPermission(6, out info));
		}

		[Fact]
		public void Send_PendingItemsOfTheUserAndHisDelegators()
		{
			Org();
			Delegate(-1, 1);
			Insert("P_LiuZhuanZhuShuJu", "LiuChengShiLi,ZhuGuanLianBiaoShi,ZhongLei", 700L, 10L, WenZhong);
			Insert("P_PiHe_DaiBan", "HangBiaoShi,LiuChengShiLi,JieDianBiaoShi,HuanJieBiaoShi,PiHeDuiXiang", NextId(), 700L, 31L, 41L, Delegator);
			// QiYongYueDu 1 on step 41 is what makes readOver true for node 31.
			Insert("P_PiHe_HuanJieShiLi", "ShiLiBiaoShi,HuanJieBiaoShi,QiYongYueDu", 700L, 41L, 1);
			Insert("P_PiHe_DaiBan", "HangBiaoShi,LiuChengShiLi,JieDianBiaoShi,HuanJieBiaoShi,PiHeDuiXiang", NextId(), 700L, 32L, 42L, User);
			Insert("P_PiHe_HuanJieShiLi", "ShiLiBiaoShi,HuanJieBiaoShi", 700L, 42L);
			bool readOver;
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			// CAppRights finds node 31 through the delegation in force.
			Assert.True(rights.HasSendOrReadOverPermission(10, 31, out readOver));
			Assert.True(readOver);
			Assert.False(rights.HasSendOrReadOverPermission(10, -1, out readOver));
			CAppRight right = new CAppRight(Server, User, WenZhong);
			// CAppRight looks at the user's own pending rows only, so node 31 fails and node 32
			// passes without readOver.
			Assert.False(right.HasSendOrReadOverPermission(10, 31, out readOver));
			Assert.True(right.HasSendOrReadOverPermission(10, 32, out readOver));
			Assert.False(readOver);
			Assert.False(right.HasSendOrReadOverPermission(10, -1, out readOver));
		}

		[Fact]
		public void Add_NeedsTheAddRightOnTheDocumentType()
		{
			Org();
			Grant(Unit, CRightIndex.XinJianQuanXian);
			Assert.True(new CAppRight(Server, User, WenZhong).HasAddPermission());
			// The right is granted to the unit, and Other gets nothing through it.
			Assert.False(new CAppRight(Server, Other, WenZhong).HasAddPermission());
		}
	}
}
