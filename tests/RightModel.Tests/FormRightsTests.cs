/*
 * Checks how CAppRights and CAppRight set read, write, print, add and delete flags on fields, form
 * tabs, the document body, attachments and buttons, and that both classes agree. A right is a type
 * with a step list and a role list: in the theory rows, type 0 grants everyone, 1 needs a held
 * role, 2 needs a step, 3 takes either, and 4 needs both. Steps come from the CDataWork that Work
 * builds, and must be set on the rights object or the property before loading.
 */
using PRITATO.KaiFaPingTai.FormPlat.DataWork;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Fields, form tabs, document body, attachments and buttons, and the read and write rules.</summary>
	public class FormRightsTests : DbTest
	{
		/// <summary>
		/// OrgWithRole grants HeldRole to the user's unit; MissingRole is never granted, so a rule
		/// naming it always fails on the role.
		/// </summary>
		private const string HeldRole = "900301", MissingRole = "900300";

		/// <summary>The user's unit holds HeldRole.</summary>
		private void OrgWithRole()
		{
			Org();
			// The last two arguments put the role in force from before now to after now.
			Role(900301, Unit, -1, 1);
		}

		/// <summary>A data work whose flow is at step 5, where the user earlier took part in step 3.</summary>
		private static CDataWork Work(bool flowHasEnd)
		{
			// Current step 5 and joined step 3 let one work object tell the current step from an
			// earlier one.
			CDataWork work = new CDataWork();
			work.FlowData = new CFlowData();
			work.FlowData.HuanJieBiaoShi = 5;
			work.FlowData.AllStepsOfCurUserJoined = "3";
			work.FlowData.FlowHasEnd = flowHasEnd;
			return work;
		}

		private static CFormAttDocRights TemplateRules(int quanXianDuiXiang)
		{
			CFormAttDocRights rules = new CFormAttDocRights(Server);
			// The template rules are selected by right object and document type; an empty filter
			// leaves them unfiltered.
			Assert.Equal("", rules.InitByTemplate("QuanXianDuiXiang=" + quanXianDuiXiang + " And WenZhongBiaoShi=" + WenZhong, ""));
			return rules;
		}

		/// <summary>
		/// Worked row: type 3 with steps "3" and MissingRole reads through the joined step but
		/// cannot write, since the role fails and a joined step gives reading only. Type 4 with "5"
		/// and MissingRole denies both, because the step matches but the role does not.
		/// </summary>
		[Theory]
		[InlineData(0, "", "", true, true)]
		[InlineData(1, "", HeldRole, true, true)]
		[InlineData(1, "", MissingRole, false, false)]
		[InlineData(2, "3", "", true, false)]		// a step joined earlier counts for reading only
		[InlineData(2, "5", "", true, true)]		// the current step
		[InlineData(2, "15;13", "", false, false)]	// only whole step ids match
		[InlineData(3, "9", HeldRole, true, true)]	// no step: the role decides
		[InlineData(3, "3", MissingRole, true, false)]
		[InlineData(4, "3", HeldRole, true, false)]
		[InlineData(4, "5", MissingRole, false, false)]
		public void RightTypes_ReadAndWriteRules(int type, string steps, string roles, bool read, bool write)
		{
			OrgWithRole();
			CDataWork work = Work(false);
			CProp prop = new CProp();
			prop.CurDataWork = work;
			prop.XieQuanXianLeiXing = type;
			prop.XieQuanXianHuanJie = steps;
			prop.XieXiTongQuanXian = roles;

			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			rights.CurDataWork = work;
			Assert.Equal(read, rights.HasFormButtonPermission(type, steps, roles));
			Assert.Equal("", rights.LoadPropWritePermission(prop));
			Assert.Equal(write, prop.WritePermission);

			CAppRight right = new CAppRight(Server, User, WenZhong);
			right.CurDataWork = work;
			Assert.Equal(read, right.HasPermission(type, steps, roles));
			// Flipping the flag first shows CAppRight sets it, not merely leaves the earlier
			// value.
			prop.WritePermission = !write;
			Assert.Equal("", right.LoadPropWritePermission(prop));
			Assert.Equal(write, prop.WritePermission);
		}

		[Fact]
		public void RightTypes_MinusOneGrantsEveryoneInAppRights()
		{
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			// Neither call needs organisation data: -1 for a form button and 0 for a list button
			// grant with empty steps and roles.
			Assert.True(rights.HasFormButtonPermission(-1, "", ""));
			Assert.True(rights.HasListButtonPermission(0, "", ""));
		}

		[Fact]
		public void Fields_AnEndedFlowGivesNoStepWriteRight()
		{
			Org();
			CProp prop = new CProp();
			prop.CurDataWork = Work(true);
			prop.DuQuanXianLeiXing = 2;
			prop.DuQuanXianHuanJie = "5";
			prop.XieQuanXianLeiXing = 2;
			prop.XieQuanXianHuanJie = "5";
			prop.WritePermission = true;
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.Equal("", rights.LoadPropReadPermission(prop));
			Assert.Equal("", rights.LoadPropWritePermission(prop));
			Assert.True(prop.ReadPermission);
			// Once the flow has ended, the current-step match still gives reading but no longer
			// gives writing, even though WritePermission was true going in.
			Assert.False(prop.WritePermission);

			prop.ReadPermission = false;
			prop.WritePermission = true;
			CAppRight right = new CAppRight(Server, User, WenZhong);
			Assert.Equal("", right.LoadPropReadPermission(prop));
			Assert.Equal("", right.LoadPropWritePermission(prop));
			Assert.True(prop.ReadPermission);
			Assert.False(prop.WritePermission);
		}

		[Fact]
		public void Fields_AdminReadsEveryField()
		{
			Org();
			// The application admin right overrides a read rule whose role the user lacks.
			Grant(Group, CRightIndex.YingYongGuanLiYuan);
			CProp prop = new CProp();
			prop.DuQuanXianLeiXing = 1;
			prop.DuXiTongQuanXian = MissingRole;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).LoadPropReadPermission(prop));
			Assert.True(prop.ReadPermission);
			prop.ReadPermission = false;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).LoadPropReadPermission(prop));
			Assert.True(prop.ReadPermission);
		}

		[Fact]
		public void Tabs_FollowTheirFormRules()
		{
			Org();
			Insert("G_BiaoDan", "WenZhongBiaoShi,BiaoDanDaiMa", WenZhong, "A");
			Insert("G_BiaoDan", "WenZhongBiaoShi,BiaoDanDaiMa", WenZhong, "B");
			Insert("G_BiaoDan", "WenZhongBiaoShi,BiaoDanDaiMa", WenZhong, "C");
			// Tab B needs MissingRole, and the rule for X names no form, so it adds no tab.
			Rule(0, 0, 0, "A", "", "");
			Rule(0, 0, 1, "B", "", MissingRole);
			Rule(0, 0, 0, "X", "", "");
			for (int i = 0; i < 2; i++)
			{
				CDataWork work = new CDataWork();
				work.Form = new CForm(Server, WenZhong);
				work.FormDocAttachsRights = TemplateRules(0);
				string result = i == 0 ? new CAppRights(Server, User, WenZhong, -1).LoadFormPermission(work)
					: new CAppRight(Server, User, WenZhong).LoadFormPermission(work);
				Assert.Equal("", result);
				CFormTabs tabs = work.Form.FormTabs;
				Assert.Equal(3, tabs.Count);
				Assert.True(tabs.Item("A").ReadPermission);
				Assert.False(tabs.Item("B").ReadPermission);
				// Tab C has no rule; once other tab rules exist, an unruled tab stays closed.
				Assert.False(tabs.Item("C").ReadPermission);
			}
		}

		[Fact]
		public void Tabs_NoRulesOpenEveryTab()
		{
			Insert("G_BiaoDan", "WenZhongBiaoShi,BiaoDanDaiMa", WenZhong, "A");
			CDataWork work = new CDataWork();
			work.Form = new CForm(Server, WenZhong);
			work.FormDocAttachsRights = TemplateRules(0);
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).LoadFormPermission(work));
			// With no rules at all, every tab is readable.
			Assert.True(work.Form.FormTabs.Item("A").ReadPermission);
		}

		[Fact]
		public void Doc_AppRights_TemplateAndInstanceRules()
		{
			Org();
			Rule(1, 101, 1, "", "", MissingRole);
			Rule(1, 102, 0, "", "", "");
			// An instance rule for instance 77, which only the second call below uses.
			Insert("P_BiaoDanQuanXian", "WenZhongShiLi,QuanXianDuiXiang,DuiXiangBiaoShi,QuanXianLeiXing,XiTongQuanXian", 77L, 1, 105, 1, MissingRole);
			CDoc doc = new CDoc();
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).LoadDocPermission(doc, -1));
			Assert.False(doc.ReadPermission);
			// Going by the asserts, 101 governs reading and 102 writing; print has no rule here
			// and comes out false.
			Assert.True(doc.WritePermission);
			Assert.False(doc.PrintPermission);

			doc = new CDoc();
			doc.ReadPermission = true;
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).LoadDocPermission(doc, 77));
			// For instance 77, read keeps its preset true while write and print come out false.
			Assert.True(doc.ReadPermission);
			Assert.False(doc.WritePermission);
			Assert.False(doc.PrintPermission);
			doc.PrintPermission = true;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).LoadDocPermission(doc, 77));
			// CAppRight also clears a print flag set true beforehand.
			Assert.False(doc.PrintPermission);
		}

		[Fact]
		public void Doc_AppRight_BodyRuleForARoleTheUserLacksDeniesReading()
		{
			Org();
			Rule(1, 101, 1, "", "", MissingRole);
			Rule(1, 102, 0, "", "", "");
			CDoc doc = new CDoc();
			Assert.Equal("", new CAppRight(Server, User, WenZhong).LoadDocPermission(doc, -1));
			Assert.False(doc.ReadPermission);
			Assert.True(doc.WritePermission);
		}

		[Fact]
		public void Doc_NoRulesGrantAll()
		{
			CDoc doc = new CDoc();
			Assert.Equal("", new CAppRights(Server, User, WenZhong, -1).LoadDocPermission(doc, -1));
			Assert.True(doc.ReadPermission && doc.WritePermission && doc.PrintPermission && doc.CopyOutPermission);
		}

		[Fact]
		public void Attachs_ReadAddAndDeleteRules()
		{
			OrgWithRole();
			// By the asserts, 200 decides reading, 201 adding and 202 deleting; only 201 names a
			// role the user lacks.
			Rule(2, 200, 1, "", "", HeldRole);
			Rule(2, 201, 1, "", "", MissingRole);
			Rule(2, 202, 0, "", "", "");
			for (int i = 0; i < 2; i++)
			{
				CAttachs attachs = new CAttachs();
				attachs.AddPermission = true;
				attachs.Add(new CAttach());
				attachs.Add(new CAttach());
				string result = i == 0 ? new CAppRights(Server, User, WenZhong, -1).LoadAttachsPermission(attachs, -1)
					: new CAppRight(Server, User, WenZhong).LoadAttachsPermission(attachs, -1);
				Assert.Equal("", result);
				Assert.True(attachs.ReadPermission);
				// Add was preset true and is cleared by the rule for MissingRole.
				Assert.False(attachs.AddPermission);
				// The delete flag is set on every attachment in the collection, not only on the
				// collection.
				Assert.True(attachs.Item(0).DeletePermission && attachs.Item(1).DeletePermission);
			}
		}

		[Fact]
		public void Attachs_AppRight_ReadRuleForARoleTheUserLacksDeniesReading()
		{
			Org();
			Rule(2, 200, 1, "", "", MissingRole);
			CAttachs attachs = new CAttachs();
			attachs.ReadPermission = true;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).LoadAttachsPermission(attachs, -1));
			Assert.False(attachs.ReadPermission);
		}

		[Fact]
		public void Buttons_ListButtonsTakeRolesButNotSteps()
		{
			OrgWithRole();
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			rights.CurDataWork = Work(false);
			Assert.True(rights.HasListButtonPermission(1, "", HeldRole));
			// A step-only right denies a list button yet grants the same form button on step 5.
			Assert.False(rights.HasListButtonPermission(2, "5", ""));
			Assert.True(rights.HasFormButtonPermission(2, "5", ""));
		}

		[Fact]
		public void ErrorPaths_AreReported()
		{
			// A null data work is reported before anything else is read.
			Assert.Equal("没有为DataWork赋值", new CAppRights(Server, User, WenZhong, -1).LoadFormPermission(null));
			Assert.Equal("没有为DataWork赋值", new CAppRight(Server, User, WenZhong).LoadFormPermission(null));
			// A document type of -1 is rejected as an error string rather than as an exception.
			Assert.Equal("请给文种或文种实例赋值", new CAppRights(Server, User, -1, -1).LoadDocPermission(new CDoc(), -1));
			Assert.Equal("请给文种或文种实例赋值", new CAppRight(Server, User, -1).LoadDocPermission(new CDoc(), -1));
			Assert.Equal("请给文种或文种实例赋值", new CAppRights(Server, User, -1, -1).LoadAttachsPermission(new CAttachs(), -1));
			Assert.Equal("请给文种或文种实例赋值", new CAppRight(Server, User, -1).LoadAttachsPermission(new CAttachs(), -1));
		}
	}
}
