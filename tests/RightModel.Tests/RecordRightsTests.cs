using PRITATO.KaiFaPingTai.RightModel;
using Xunit;

namespace RightModel.Tests
{
	/// <summary>Add, edit, delete, check out and send a record.</summary>
	public class RecordRightsTests : DbTest
	{
		[Fact]
		public void Edit_AppRights_PersonalRightEditsOnlyTheUsersOwnRecords()
		{
			Org();
			DocType(0, false);
			Grant(User, CRightIndex.ePersonRead_RoleRight);
			Record(1, 0, User, 900777);
			Record(2, 0, Other, 900777);
			CAppRights rights = new CAppRights(Server, User, WenZhong, -1);
			Assert.True(rights.HasFormEditPermission("", 1));
			Assert.False(rights.HasFormEditPermission("", 2));
		}
	}
}
