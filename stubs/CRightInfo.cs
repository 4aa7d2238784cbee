// Stand-in for the platform's class CRightInfo (namespace PRITATO.Frame.Manager.QuanXianGuanLi):
// the organisation nodes of a user, read from Dw_JiGouFenLei on PostgreSQL.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using PRITATO.KaiFaPingTai.Base;

namespace PRITATO.Frame.Manager.QuanXianGuanLi
{
	public class CRightInfo
	{
		private string _FuWuQiBiaoShi = "";

		public CRightInfo(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		/// <summary>
		/// 用户本人、一级至六级单位及组的标识，去掉-1和重复，用逗号隔开
		/// </summary>
		public string GetUserAllJieDianBiaoShis(string asUserBiaoShi)
		{
			long lUser = Convert.ToInt64(asUserBiaoShi);
			List<string> aIds = new List<string>();
			aIds.Add(lUser.ToString());
			DataTable dt = CDBBase.Query("Select YiJiDanWeiBiaoShi,ErJiDanWeiBiaoShi,SanJiDanWeiBiaoShi,SiJiDanWeiBiaoShi,WuJiDanWeiBiaoShi,LiuJiDanWeiBiaoShi,ZuBiaoShi From Dw_JiGouFenLei Where BiaoShi=@id",
				new NpgsqlParameter("id", lUser));
			foreach (DataRow row in dt.Rows)
			{
				for (int i = 0; i < dt.Columns.Count; i++)
				{
					string sId = row[i].ToString();
					if (sId != "" && sId != "-1" && !aIds.Contains(sId)) aIds.Add(sId);
				}
			}
			return string.Join(",", aIds.ToArray());
		}
	}
}
