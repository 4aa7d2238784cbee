/*
 * Keeps a keyed Cols collection of CProcessor objects for one document kind: one for the current
 * user, plus one for each delegator of that user. Init fills it. It adds the user's processor,
 * fetches the comma-separated delegator ids from CDaiLi when none were preset, adds a processor
 * per id, and appends those ids to ProcessorBiaoShis. The list accessors swallow exceptions, so a
 * failed lookup returns null and a failed add or remove does nothing.
 */
using System;
using System.Collections.Generic;

namespace PRITATO.KaiFaPingTai.RightModel
{
	public class CProcessor_Cols
	{
		/// <summary>
		/// Created in the constructor; Init recreates it if it has become null.
		/// </summary>
		private PRITATO.Command.Collection.Cols _cols = null;
		private string _FuWuQiBiaoShi = "";

		#region 授权者和当前处理人
		private string _WeiTuoRenBiaoShis = "";
		private string _ProcessorBiaoShis = "";
		#endregion

		public CProcessor_Cols(string asFuWuQiBiaoShi)
		{
			_FuWuQiBiaoShi = asFuWuQiBiaoShi;
			
			_cols = new PRITATO.Command.Collection.Cols();
		}
		#region 对象属性
		public int Count
		{
			get
			{
				return _cols.Count;
			}
		}
		#endregion

		#region 列表方法
		public CProcessor Item(int index)
		{
			try
			{
				// An out-of-range index, a missing key or a failed cast all come back as null
				// instead of throwing.
				return (CProcessor)_cols.Item(index);
			}
			catch
			{
				return null;
			}
		}

		public CProcessor Item(string key)
		{
			try
			{
                return (CProcessor)_cols.Item(key);
			}
			catch
			{
				return null;
			}
		}

		public void Clear()
		{
			_cols.Clear();
		}

		public void Add(string key, CProcessor item)
		{
			try
			{
				// Any exception from Cols.Add is discarded, so the caller cannot tell whether the
				// item was stored.
				_cols.Add(key, item);
			}
			catch
			{
			}
		}

		public void Remove(string key)
		{
			try
			{
				_cols.Remove(key);
			}
			catch
			{
			}
		}

		public void Remove(int index)
		{
			try
			{
				_cols.Remove(index);
			}
			catch
			{
			}
		}
		#endregion
		#region 授权者和处理人
		/// <summary>
		/// 授权人标识字符串，每个User标识用逗号隔开
		/// </summary>
		public string WeiTuoRenBiaoShis
		{
			get 
			{
				return _WeiTuoRenBiaoShis;
			}
			set 
			{
				_WeiTuoRenBiaoShis = value;
			}
		}
		/// <summary>
		/// 处理人标识字符串，每个User标识用逗号隔开
		/// </summary>
		public string ProcessorBiaoShis
		{
			get 
			{
				return _ProcessorBiaoShis;
			}
			set 
			{
				_ProcessorBiaoShis = value;
			}
		}
		/// <summary>
		/// 初始化对象
		/// </summary>
		/// <param name="alWenZhongBiaoShi"></param>
		/// <param name="alUserBiaoShi"></param>
		/// <returns></returns>
		public string Init(long alWenZhongBiaoShi, long alUserBiaoShi)
		{
			string strErrInfo = "";
			CProcessor processor;
			PRITATO.KaiFaPingTai.PingTaiData.SysRight.CDaiLi daiLi;
			string[] aWeiTuoRenBiaoShi;
			int i;

			if (_cols == null) _cols = new PRITATO.Command.Collection.Cols();
			// -1 means no current user: no entry is added and ProcessorBiaoShis keeps its previous
			// value.
			if (alUserBiaoShi != -1)
			{
				processor = new CProcessor(_FuWuQiBiaoShi, alUserBiaoShi ,alWenZhongBiaoShi );

				// Init calls _cols.Add directly rather than the wrapper, so exceptions here reach
				// the caller; Init never clears the collection first.
				_cols.Add(alUserBiaoShi.ToString(), processor);

				_ProcessorBiaoShis = alUserBiaoShi.ToString();
			}

			// A preset WeiTuoRenBiaoShis skips the CDaiLi lookup entirely.
			if (_WeiTuoRenBiaoShis == "")
			{
				daiLi = new KaiFaPingTai.PingTaiData.SysRight.CDaiLi (_FuWuQiBiaoShi);
				_WeiTuoRenBiaoShis = daiLi.GetWeiTuoRenBiaoShis(alWenZhongBiaoShi,alUserBiaoShi);

			}

			if (_WeiTuoRenBiaoShis != "")
			{
				aWeiTuoRenBiaoShi = _WeiTuoRenBiaoShis.Split(',');
				for (i=0; i<aWeiTuoRenBiaoShi.Length; i++)
				{
					// Each id must parse as a long; Convert.ToInt64 throws on anything else, and
					// nothing here catches it.
					processor = new CProcessor(_FuWuQiBiaoShi, Convert.ToInt64(aWeiTuoRenBiaoShi[i]),alWenZhongBiaoShi);
					_cols.Add(aWeiTuoRenBiaoShi[i],processor);
				}

				// For example, user 12 with delegators "7,9" gives "12,7,9". With user -1 and an
				// empty previous value, the result starts with a comma: ",7,9".
				_ProcessorBiaoShis = _ProcessorBiaoShis + "," + _WeiTuoRenBiaoShis ;
			}

			// Always returns an empty string.
			return strErrInfo;
		}
		#endregion
	}

}
