/*
 * Seeds one workflow instance whose pending rows belong to the user, his delegator and a third
 * person, then checks that CFlowRight returns only the rows the user may act on, directly or
 * through a delegation in force. Flow must run first in each test: it builds the organisation,
 * opens a delegation around now and writes the rows through Pending.
 */
using System;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Pending workflow nodes and the transact list.</summary>
	public class FlowRightTests : DbTest
	{
		/// <summary>Flow 700 of record 10: nodes 31 (the user's), 32 (the delegator's), 33 (another's) wait; 34 is done.</summary>
		private void Flow()
		{
			Org();
			Delegate(-1, 1);
			// Links flow 700 to record 10 of this document type; both lookups below pass 10 or 700
			// and find the rows through this link.
			Insert("P_LiuZhuanZhuShuJu", "LiuChengShiLi,ZhuGuanLianBiaoShi,ZhongLei", 700L, 10L, WenZhong);
			Pending(31, 41, User, 0, -3);
			Pending(32, 42, Delegator, 0, -2);
			Pending(33, 43, Other, 0, -1);
			Pending(34, 44, User, 4, 0);
		}

		private void Pending(long node, long step, long who, int state, int hours)
		{
			// The pending row id is node + 100, so node 31 gets row 131, which is what the piHe
			// list is checked against; state 4 on node 34 keeps it out of every result.
			Insert("P_PiHe_DaiBan", "HangBiaoShi,LiuChengShiLi,JieDianBiaoShi,HuanJieBiaoShi,PiHeDuiXiang,LiuZhuanZhuangTai,SheZhiRiQi",
				node + 100, 700L, node, step, who, state, DateTime.Now.AddHours(hours));
			Insert("P_PiHe_HuanJieShiLi", "ShiLiBiaoShi,HuanJieBiaoShi,QiYongYueDu", 700L, step, 0);
		}

		[Fact]
		public void PendingNodes_OfTheUserAndHisDelegators()
		{
			Flow();
			string nodes, steps, piHe;
			Assert.Equal("", new CFlowRight(Server, User).GetDaiBanJieDianBiaoShi(WenZhong, 10, "", out nodes));
			Assert.Equal("31,32", nodes);
			// The extra condition narrows the result by step: of the user's and delegator's nodes,
			// only 32 sits on step 42.
			Assert.Equal("", new CFlowRight(Server, User).GetDaiBanJieDianBiaoShi(WenZhong, 10, "P_PiHe_DaiBan.HuanJieBiaoShi=42", out nodes));
			Assert.Equal("32", nodes);
			Assert.Equal("", new CFlowRight(Server, User).GetDaiBanJieDianBiaoShi(WenZhong, 700, out piHe, out nodes, out steps));
			Assert.Equal("131,132", piHe);
			Assert.Equal("31,32", nodes);
			Assert.Equal("41,42", steps);
		}

		[Fact]
		public void TransactList_TakesTheDelegationInForce()
		{
			Flow();
			string sql;
			Assert.Equal("", new CFlowRight(Server, User).GetTransactListQuery(TransactType.WaitTransact, "P_PiHe_DaiBan", out sql));
			// The fragment keeps the user's own rows and ORs in the delegator's pending rows,
			// restricted to this document type.
			Assert.Contains(" Or ( P_LiuZhuanZhuShuJu.ZhongLei=900100 And P_PiHe_DaiBan.PiHeduixiang in (900004) )", sql);
			Assert.Equal("31,32", Ids("Select P_PiHe_DaiBan.JieDianBiaoShi From P_PiHe_DaiBan Inner Join P_LiuZhuanZhuShuJu"
				+ " On P_PiHe_DaiBan.LiuChengShiLi=P_LiuZhuanZhuShuJu.LiuChengShiLi Where 1=1 " + sql + " Order By 1"));
		}
	}
}
