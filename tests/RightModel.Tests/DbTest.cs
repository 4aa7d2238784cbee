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

		protected static long Count(string sql)
		{
			return Convert.ToInt64(Run(sql, new object[0]));
		}

		public void Dispose()
		{
			for (int i = _Undo.Count - 1; i >= 0; i--) Run(_Undo[i], new object[0]);
		}
	}
}
