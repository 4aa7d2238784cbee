using PRITATO.KaiFaPingTai.FormPlat.DataWork;
using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Fields, form tabs, document body, attachments and buttons.</summary>
	public class FormRightsTests : DbTest
	{
		private const string MissingRole = "900300";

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
		public void Attachs_AppRight_ReadRuleForARoleTheUserLacksDeniesReading()
		{
			Org();
			Rule(2, 200, 1, "", "", MissingRole);
			CAttachs attachs = new CAttachs();
			attachs.ReadPermission = true;
			Assert.Equal("", new CAppRight(Server, User, WenZhong).LoadAttachsPermission(attachs, -1));
			Assert.False(attachs.ReadPermission);
		}
	}
}
