// A caller of the RightModel library: prints one user's rights on one document type, and on one
// record of it when a record id is given.
// dotnet run --project example -- <user id> <document type id> [record id]
using System;
using PRITATO.KaiFaPingTai.RightModel;

namespace RightModel.Example
{
	class Program
	{
		static int Main(string[] args)
		{
			long lUser = -1, lWenZhong = -1, lRecord = -1;
			if (args.Length < 2 || args.Length > 3 || !long.TryParse(args[0], out lUser) || !long.TryParse(args[1], out lWenZhong)
				|| (args.Length == 3 && !long.TryParse(args[2], out lRecord)))
			{
				Console.Error.WriteLine("usage: dotnet run --project example -- <user id> <document type id> [record id]");
				return 1;
			}

			string sServer = "mainframe";
			CAppRights oRights = new CAppRights(sServer, lUser, lWenZhong, -1);
			CAppRight oRight = new CAppRight(sServer, lUser, lWenZhong);
			CFlowRight oFlow = new CFlowRight(sServer, lUser);
			string sFilter, sNodes, sErr;

			Console.WriteLine("template admin:  " + YesNo(oRights.isIncludeBusyTemplateAdmin()));
			Console.WriteLine("template rights: " + oRights.GetAllBusyTemplateRightIndexs());
			sErr = oRights.GetListFilterSQL(out sFilter);
			Console.WriteLine("list filter:     " + sFilter.Trim() + Err(sErr));
			Console.WriteLine("may add:         " + YesNo(oRight.HasAddPermission()));
			if (args.Length == 3)
			{
				sErr = oFlow.GetDaiBanJieDianBiaoShi(lWenZhong, lRecord, "", out sNodes);
				Console.WriteLine("pending nodes:   " + (sNodes == "" ? "none" : sNodes) + Err(sErr));
				Console.WriteLine("may edit:        " + YesNo(oRights.HasFormEditPermission("", lRecord)));
				Console.WriteLine("may delete:      " + YesNo(oRights.HasFormDeletePermission("", lRecord)));
			}
			return 0;
		}

		static string YesNo(bool abValue)
		{
			return abValue ? "yes" : "no";
		}

		static string Err(string asErr)
		{
			return asErr == "" ? "" : "  (" + asErr + ")";
		}
	}
}
