// Stand-in for the platform's classes CErrInfo, CStaticValue, CDBBase and SysData
// (namespace PRITATO.KaiFaPingTai.Base). The platform's data access ran on SQL Server; this one
// runs the SQL it is given on PostgreSQL. Every server id reaches the one database named by the
// environment variable KAIFAPINGTAI_DB.
using System;
using System.Data;
using System.IO;
using Npgsql;

namespace PRITATO.KaiFaPingTai.Base
{
	/// <summary>
	/// 错误信息，WriteLog写入系统临时目录下的kaifapingtai.log
	/// </summary>
	public class CErrInfo
	{
		private string _ErrCode = "";
		private string _ErrMessage = "";

		public string ErrCode
		{
			get { return _ErrCode; }
			set { _ErrCode = value; }
		}

		public string ErrMessage
		{
			get { return _ErrMessage; }
			set { _ErrMessage = value; }
		}

		public void WriteLog()
		{
			string sPath = Path.Combine(Path.GetTempPath(), "kaifapingtai.log");
			File.AppendAllText(sPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + _ErrCode + "\t" + _ErrMessage + Environment.NewLine);
		}
	}

	/// <summary>
	/// 当前会话的静态值
	/// </summary>
	public class CStaticValue
	{
		private static string _LogType = "";

		/// <summary>
		/// 当前会话的登陆方式标识，用;分隔，由登陆时设置
		/// </summary>
		public static string LogType
		{
			get { return _LogType; }
			set { _LogType = value; }
		}
	}

	/// <summary>
	/// 一个连接上的数据访问
	/// </summary>
	public class CDataAccessManage
	{
		private NpgsqlConnection _Connection = null;

		public CDataAccessManage()
		{
			_Connection = new NpgsqlConnection(CDBBase.ConnectionString);
		}

		public void Open()
		{
			if (_Connection.State != ConnectionState.Open) _Connection.Open();
		}

		public void Close()
		{
			_Connection.Close();
		}

		public IDataReader ExecuteReader(string asSQL)
		{
			NpgsqlCommand cmd = new NpgsqlCommand(asSQL, _Connection);
			return cmd.ExecuteReader();
		}

		public DataSet ExecuteDataset(string asSQL)
		{
			return ExecuteDataset(asSQL, new NpgsqlParameter[0]);
		}

		internal DataSet ExecuteDataset(string asSQL, params NpgsqlParameter[] aoParams)
		{
			NpgsqlCommand cmd = new NpgsqlCommand(asSQL, _Connection);
			cmd.Parameters.AddRange(aoParams);
			DataSet ds = new DataSet();
			new NpgsqlDataAdapter(cmd).Fill(ds);
			return ds;
		}

		internal void Dispose()
		{
			_Connection.Dispose();
		}
	}

	/// <summary>
	/// 按服务器标识访问数据库
	/// </summary>
	public class CDBBase
	{
		private string _FuWuQiBiaoShi = "";
		private CDataAccessManage _DataAccessManage = null;

		public CDBBase(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
		}

		internal static string ConnectionString
		{
			get
			{
				string s = Environment.GetEnvironmentVariable("KAIFAPINGTAI_DB");
				if (s == null || s == "")
					s = "Host=localhost;Username=kaifapingtai;Password=kaifapingtai;Database=kaifapingtai";
				return s;
			}
		}

		public CDataAccessManage DataAccessManage
		{
			get
			{
				if (_DataAccessManage == null) _DataAccessManage = new CDataAccessManage();
				return _DataAccessManage;
			}
		}

		/// <summary>
		/// 执行查询，出错时返回null
		/// </summary>
		public DataSet OpenData(string asSQL)
		{
			try
			{
				return DataAccessManage.ExecuteDataset(asSQL);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 取第一行第一列的值（无行或为空时为""），返回错误信息
		/// </summary>
		public string GetOnlyFieldValue(string asSQL, ref string asValue)
		{
			asValue = "";
			try
			{
				DataSet ds = DataAccessManage.ExecuteDataset(asSQL);
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
					asValue = ds.Tables[0].Rows[0][0].ToString();
				return "";
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		public void Clear()
		{
			if (_DataAccessManage != null) _DataAccessManage.Dispose();
			_DataAccessManage = null;
		}

		/// <summary>
		/// 带参数查询一张表的行，用完即关闭连接
		/// </summary>
		internal static DataTable Query(string asSQL, params NpgsqlParameter[] aoParams)
		{
			CDBBase db = new CDBBase("");
			try
			{
				return db.DataAccessManage.ExecuteDataset(asSQL, aoParams).Tables[0];
			}
			finally
			{
				db.Clear();
			}
		}

		/// <summary>
		/// 调用者给出的过滤和排序条件组成的查询
		/// </summary>
		internal static string SelectSQL(string asTable, string asFilter, string asOrder)
		{
			string s = "Select * From " + asTable;
			if (asFilter != "") s += " Where " + asFilter;
			if (asOrder != "") s += " Order By " + asOrder;
			return s;
		}
	}

	/// <summary>
	/// 系统数据访问
	/// </summary>
	public class SysData
	{
		public DataSet OpenData(string asSQL)
		{
			CDBBase db = new CDBBase("");
			DataSet ds = db.OpenData(asSQL);
			db.Clear();
			return ds;
		}

		public string GetOnlyFieldValue(string asSQL, out string asValue)
		{
			asValue = "";
			CDBBase db = new CDBBase("");
			string sResult = db.GetOnlyFieldValue(asSQL, ref asValue);
			db.Clear();
			return sResult;
		}
	}
}
