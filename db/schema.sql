-- The platform's tables that the RightModel library and its stand-ins read, on PostgreSQL
-- (which stands in for the platform's SQL Server). Only the columns the code names.
-- Safe to load more than once.

-- 机构分类：JiLuLeiXing 0 单位，2 人员
Create Table If Not Exists Dw_JiGouFenLei (
	BiaoShi bigint Primary Key,
	JiLuLeiXing int Not Null Default 0,
	YiJiDanWeiBiaoShi bigint Not Null Default -1,
	ErJiDanWeiBiaoShi bigint Not Null Default -1,
	SanJiDanWeiBiaoShi bigint Not Null Default -1,
	SiJiDanWeiBiaoShi bigint Not Null Default -1,
	WuJiDanWeiBiaoShi bigint Not Null Default -1,
	LiuJiDanWeiBiaoShi bigint Not Null Default -1,
	ZuBiaoShi bigint Not Null Default -1
);

-- 权限分类、权限授予、权限设置
Create Table If Not Exists G_QuanXianFenLei (
	BiaoShi bigint Primary Key,
	MingCheng varchar(200) Not Null
);
Create Table If Not Exists G_QuanXian (
	HangBiaoShi bigint Primary Key,
	QuanXianBiaoShi bigint Not Null,
	ShiFouShengXiao int Not Null Default 1,
	DuiXiangBiaoShi bigint Not Null,
	KaiShiRiQi date Not Null,
	JieShuRiQi date Not Null
);
Create Table If Not Exists G_QuanXianSheZhi (
	HangBiaoShi bigint Primary Key,
	QuanXianSuoYin int Not Null,
	DuiXiangLeiXing int Not Null,
	DuiXiangBiaoShi bigint Not Null,
	CaoZuoDuiXiangBiaoShi bigint Not Null
);

-- 文种
Create Table If Not Exists G_WenJianZhongLei (
	BiaoShi bigint Primary Key,
	XianShi int Not Null Default 1,
	YiJiFenLeiBiaoShi bigint Not Null Default -1,
	ErJiFenLeiBiaoShi bigint Not Null Default -1,
	SanJiFenLeiBiaoShi bigint Not Null Default -1,
	SiJiFenLeiBiaoShi bigint Not Null Default -1,
	WuJiFenLeiBiaoShi bigint Not Null Default -1,
	LiuJiFenLeiBiaoShi bigint Not Null Default -1,
	QiYongLiuCheng int Not Null Default 0
);

-- 系统控制、业务控制、密级控制
Create Table If Not Exists G_XiTongKongZhi (
	ZhuangTaiDaiMa varchar(100) Not Null,
	ZhuangTai int Not Null Default 0,
	GuanLianBiaoShi bigint Not Null Default -1,
	JiLuLeiXing int Not Null Default 0
);
Create Table If Not Exists G_YeWuKongZhi (
	ZhuangTaiDaiMa varchar(100) Not Null,
	ZhuangTai int Not Null Default 0,
	GuanLianBiaoShi bigint Not Null Default -1,
	JiLuLeiXing int Not Null Default 0
);
Create Table If Not Exists G_MiJiKongZhi (
	MiJiBiaoShi int Not Null,
	DengLuFangShiBiaoShi bigint Not Null
);

-- 流转主数据、批核待办、环节实例、批核
Create Table If Not Exists P_LiuZhuanZhuShuJu (
	LiuChengShiLi bigint Not Null,
	ZhuGuanLianBiaoShi bigint Not Null,
	ZhongLei bigint Not Null,
	LiuZhuanZhuangTai int Not Null Default 0,
	JiLuZhuangTai int Not Null Default 0,
	MiJi int Not Null Default 0,
	WenZhongShiLi bigint Not Null Default -1
);
Create Table If Not Exists P_PiHe_DaiBan (
	HangBiaoShi bigint Primary Key,
	LiuChengShiLi bigint Not Null,
	JieDianBiaoShi bigint Not Null,
	HuanJieBiaoShi bigint Not Null,
	ShiFouShengXiao int Not Null Default 1,
	LiuZhuanZhuangTai int Not Null Default 0,
	PiHeDuiXiang bigint Not Null,
	DaiLiRenBiaoShi bigint Not Null Default -1,
	XinYiJianShiFouTiXing int Not Null Default 0,
	SheZhiRiQi timestamp Not Null Default localtimestamp
);
Create Table If Not Exists P_PiHe_HuanJieShiLi (
	ShiLiBiaoShi bigint Not Null,
	HuanJieBiaoShi bigint Not Null,
	QiYongYueDu int
);
Create Table If Not Exists P_PiHe (
	LiuChengShiLi bigint Not Null,
	PiHeDuiXiang bigint Not Null,
	DaiLiRenBiaoShi bigint Not Null Default -1
);

-- 代理设置
Create Table If Not Exists G_DaiLi (
	SheZhiRenBiaoShi bigint Not Null,
	DaiLiRenBiaoShi bigint Not Null,
	WenJianZhongLei bigint Not Null,
	DaiLiKaiShiShiJian timestamp Not Null,
	DaiLiJieShuShiJian timestamp Not Null
);

-- 业务类型：YeWuZhuBiao 为文种的主数据表（属于应用，不在本结构中）
Create Table If Not Exists G_YeWuLeiXing (
	HangBiaoShi bigint Primary Key,
	WenZhongBiaoShi bigint Not Null,
	YeWuZhuBiao varchar(100) Not Null
);

-- 表单页
Create Table If Not Exists G_BiaoDan (
	WenZhongBiaoShi bigint Not Null,
	BiaoDanDaiMa varchar(100) Not Null
);

-- 表单、正文、附件权限：QuanXianDuiXiang 0 表单，1 正文，2 附件；文种模板的和文种实例的
Create Table If Not Exists G_BiaoDanQuanXian (
	WenZhongBiaoShi bigint Not Null,
	QuanXianDuiXiang int Not Null,
	DuiXiangBiaoShi int Not Null Default 0,
	QuanXianLeiXing int Not Null Default 0,
	BiaoDanDaiMa varchar(100) Not Null Default '',
	HuanJieQuanXian varchar(1000) Not Null Default '',
	XiTongQuanXian varchar(1000) Not Null Default ''
);
Create Table If Not Exists P_BiaoDanQuanXian (
	WenZhongShiLi bigint Not Null,
	QuanXianDuiXiang int Not Null,
	DuiXiangBiaoShi int Not Null Default 0,
	QuanXianLeiXing int Not Null Default 0,
	BiaoDanDaiMa varchar(100) Not Null Default '',
	HuanJieQuanXian varchar(1000) Not Null Default '',
	XiTongQuanXian varchar(1000) Not Null Default ''
);

-- 记录锁定
Create Table If Not Exists P_SuoDing (
	WenZhongBiaoShi bigint Not Null,
	HangBiaoShi bigint Not Null,
	FangWenZheBiaoShi bigint Not Null,
	FangWenZhe varchar(100) Not Null Default ''
);

-- SQL Server's getdate(), which CFlowRight's filter calls
Create Or Replace Function getdate() Returns timestamp As 'Select localtimestamp' Language sql Stable;
