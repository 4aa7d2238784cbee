using System;
using System.Collections.Generic;
using Npgsql;
using Xunit;

// The tests share one database and the platform's static login type: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RightModel.Tests
{
	/// <summary>
	/// Inserts rows for one test and removes them (and the tables it created) afterwards.
	/// </summary>
	public abstract class DbTest : IDisposable
	{
		protected const string Server = "test";
		// The organisation: a unit with a child unit, a group, the user (in the unit and the group),
		// a user who delegates to him and another user.
		protected const long Unit = 900001, ChildUnit = 900005, Group = 900006;
		protected const long User = 900002, Delegator = 900004, Other = 900003;
		protected const long WenZhong = 900100;
		protected const string MainTable = "rm_test_main";
		private static long _Seq = 800000;
		private readonly List<string> _Undo = new List<string>();

		private static NpgsqlConnection Connect()
		{
			string s = Environment.GetEnvironmentVariable("KAIFAPINGTAI_DB");
			if (string.IsNullOrEmpty(s))
				s = "Host=localhost;Username=kaifapingtai;Password=kaifapingtai;Database=kaifapingtai";
			NpgsqlConnection con = new NpgsqlConnection(s);
			con.Open();
			return con;
		}

		private static object Run(string sql, object[] values)
		{
			using (NpgsqlConnection con = Connect())
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, con))
			{
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("p" + i, values[i]);
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>Insert one row: Insert("T", "A,B", 1, "x").</summary>
		protected void Insert(string table, string columns, params object[] values)
		{
			string[] names = new string[values.Length];
			for (int i = 0; i < values.Length; i++) names[i] = "@p" + i;
			object ctid = Run("Insert Into " + table + " (" + columns + ") Values (" + string.Join(",", names) + ") Returning ctid::text", values);
			_Undo.Add("Delete From " + table + " Where ctid='" + ctid + "'::tid");
		}

		/// <summary>A document type's main table, as the application would have it.</summary>
		protected void CreateMainTable(string table, bool withMiJi)
		{
			Run("Create Table " + table + " (HangBiaoShi bigint, QiYongLiuCheng int, ZhuanGaoRenBiaoShi bigint, ZhuanWenDanWeiBiaoShi bigint"
				+ (withMiJi ? ", MiJi int" : "") + ")", new object[0]);
			_Undo.Add("Drop Table " + table);
		}

		protected static long NextId()
		{
			return ++_Seq;
		}

		protected void Org()
		{
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing,YiJiDanWeiBiaoShi", Unit, 0, Unit);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing,YiJiDanWeiBiaoShi,ErJiDanWeiBiaoShi", ChildUnit, 0, Unit, ChildUnit);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing", Group, 1);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing,YiJiDanWeiBiaoShi,ZuBiaoShi", User, 2, Unit, Group);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing", Delegator, 2);
			Insert("Dw_JiGouFenLei", "BiaoShi,JiLuLeiXing", Other, 2);
		}

		/// <summary>A template right (QuanXianSuoYin) on the document type for a user, unit or group.</summary>
		protected void Grant(long who, int suoYin)
		{
			Insert("G_QuanXianSheZhi", "HangBiaoShi,QuanXianSuoYin,DuiXiangLeiXing,DuiXiangBiaoShi,CaoZuoDuiXiangBiaoShi", NextId(), suoYin, 10, WenZhong, who);
		}

		/// <summary>A role (G_QuanXian) held by a user, unit or group from today+fromDays to today+toDays.</summary>
		protected void Role(long role, long who, int fromDays, int toDays)
		{
			Insert("G_QuanXian", "HangBiaoShi,QuanXianBiaoShi,ShiFouShengXiao,DuiXiangBiaoShi,KaiShiRiQi,JieShuRiQi",
				NextId(), role, 1, who, DateTime.Today.AddDays(fromDays), DateTime.Today.AddDays(toDays));
		}

		/// <summary>The delegator hands the document type to the user from now+fromHours to now+toHours.</summary>
		protected void Delegate(int fromHours, int toHours)
		{
			Insert("G_DaiLi", "SheZhiRenBiaoShi,DaiLiRenBiaoShi,WenJianZhongLei,DaiLiKaiShiShiJian,DaiLiJieShuShiJian",
				Delegator, User, WenZhong, DateTime.Now.AddHours(fromHours), DateTime.Now.AddHours(toHours));
		}

		/// <summary>The document type, its business type and its main table.</summary>
		protected void DocType(int qiYongLiuCheng, bool withMiJi)
		{
			Insert("G_WenJianZhongLei", "BiaoShi,QiYongLiuCheng", WenZhong, qiYongLiuCheng);
			Insert("G_YeWuLeiXing", "HangBiaoShi,WenZhongBiaoShi,YeWuZhuBiao", NextId(), WenZhong, MainTable);
			CreateMainTable(MainTable, withMiJi);
		}

		protected void Record(long hangBiaoShi, int qiYongLiuCheng, long author, long dept)
		{
			Insert(MainTable, "HangBiaoShi,QiYongLiuCheng,ZhuanGaoRenBiaoShi,ZhuanWenDanWeiBiaoShi", hangBiaoShi, qiYongLiuCheng, author, dept);
		}

		/// <summary>A form, body or attachment rule of the document type (G_BiaoDanQuanXian).</summary>
		protected void Rule(int quanXianDuiXiang, int duiXiangBiaoShi, int type, string biaoDan, string steps, string roles)
		{
			Insert("G_BiaoDanQuanXian", "WenZhongBiaoShi,QuanXianDuiXiang,DuiXiangBiaoShi,QuanXianLeiXing,BiaoDanDaiMa,HuanJieQuanXian,XiTongQuanXian",
				WenZhong, quanXianDuiXiang, duiXiangBiaoShi, type, biaoDan, steps, roles);
		}

		/// <summary>The first column of a query's rows, joined by ','.</summary>
		protected static string Ids(string sql)
		{
			List<string> ids = new List<string>();
			using (NpgsqlConnection con = Connect())
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, con))
			using (NpgsqlDataReader r = cmd.ExecuteReader())
			{
				while (r.Read()) ids.Add(r.GetValue(0).ToString());
			}
			return string.Join(",", ids);
		}

		/// <summary>The ids of the main table's rows that a list filter lets through, in order.</summary>
		protected static string Visible(string filter)
		{
			return Ids("Select HangBiaoShi From " + MainTable + " Where " + filter + " Order By HangBiaoShi");
		}

		/// <summary>A list of ids in any order, sorted and joined by ','.</summary>
		protected static string Sorted(string list, char separator)
		{
			string[] ids = list.Split(separator);
			Array.Sort(ids, string.CompareOrdinal);
			return string.Join(",", ids);
		}

		public void Dispose()
		{
			for (int i = _Undo.Count - 1; i >= 0; i--) Run(_Undo[i], new object[0]);
		}
	}
}
