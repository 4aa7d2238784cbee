/*
 * Reads the G_YeWuKongZhi control settings and exposes the collection, its InnerSQL, and two flags
 * derived from it. InitModuleValue must be called before colModuleValue or the flags hold
 * anything. The flags record whether the yewuzhengwenwulicunchu and yewufujianwulicunchu settings
 * are switched on.
 */
using System;
using PRITATO.KaiFaPingTai.Base;
using PRITATO.KaiFaPingTai.PingTaiData.SysRight;
using PRITATO.KaiFaPingTai.FormPlat.DataWork;

namespace PRITATO.KaiFaPingTai.RightModel
{
    //模块内部关键字过滤
    public class CModuleValue
    {
        private string _FuWuQiBiaoShi = "";

        public string InnerSQL
        {
            get { return _InnerSQL; }
            set { _InnerSQL = value; }
        }

        public CXiTongKongZhi_Cols colModuleValue
        {
            get{ return _cols; }
            set{ _cols = value; }
        }

        public bool isDocToDisk
        {
            get { return _isDocToDisk; }
            set { _isDocToDisk = value; }
        }

        public bool isAttachDocToDisk
        {
            get { return _isAttachDocToDisk; }
            set { _isAttachDocToDisk = value; }
        }

        private string _InnerSQL = "";

        private bool _isDocToDisk = false;
        private bool _isAttachDocToDisk = false;
        private CXiTongKongZhi_Cols _cols = null; 

        //创建权限内存表单
        public CModuleValue(string asFuWuQiBiaoShi)
        {
            _FuWuQiBiaoShi = asFuWuQiBiaoShi;
        }

        /// <summary>
        /// Returns the error text from Init or the exception message. Even after a failure, it
        /// still copies InnerSQL and scans whatever the collection holds.
        /// </summary>
        public string InitModuleValue()
        {
            string strErr = "";
            _cols = new CXiTongKongZhi_Cols(_FuWuQiBiaoShi,"G_YeWuKongZhi");
            

            try
            {
                strErr = _cols.Init("", "");
                _InnerSQL = _cols.InnerSQL;
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
            }
            // Repeated after the try block so that InnerSQL is copied even when Init throws.
            _InnerSQL = _cols.InnerSQL;

            //业务正文文件存储目录权限		refTableName = "yewuzhengwenwulicunchu";
			//业务附件文件存储目录权限		refTableName = "yewufujianwulicunchu";

            for (int i = 0; i < _cols.Count; i++)
            {
                CXiTongKongZhi model = _cols.Item(i);

                // Only rows with GuanLianBiaoShi -1 and JiLuLeiXing 0 count. ZhuangTaiDaiMa is
                // lower-cased before comparison, so the codes match regardless of case.
                if (model.GuanLianBiaoShi == -1 && model.JiLuLeiXing == 0)
                {
                    if (model.ZhuangTaiDaiMa.ToLower() == "yewuzhengwenwulicunchu")
					{
						// The flags are only ever set to true here, so calling InitModuleValue
						// again on the same instance never clears a flag set earlier.
						if (model.ZhuangTai == 1)
							_isDocToDisk = true;
					}
					else if (model.ZhuangTaiDaiMa.ToLower() == "yewufujianwulicunchu")
					{
						if (model.ZhuangTai == 1)
							_isAttachDocToDisk = true;
					}
                }
            }

            return strErr;
        }
    }
}
