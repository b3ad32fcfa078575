using System;
using System.Web;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;

using DorleRen.Structure.Model;

namespace DorleRen.Framework.CoreUtility
{
    public interface IUtility
    {
        /// <summary>
        /// 公共方法：读取统一的系统提示信息
        /// </summary>
        /// <param name="Code">异常代码</param>
        /// <returns></returns>
        string RequestSystemMessage(string Code);
        /// <summary>
        /// 公共方法：读取统一的系统提示信息
        /// </summary>
        /// <param name="Code">异常代码</param>
        /// <param name="i">参数索引</param>
        /// <returns></returns>
        string RequestSystemMessage(string Code, int i);
        /// <summary>
        /// 公共方法：执行JavaScript脚本
        /// </summary>
        /// <param name="Key">附加参数（主键）</param>
        /// <param name="Script">JavaScript脚本</param>
        void RunJavascript(string Key, string Script);
        /// <summary>
        /// 公共方法：设置服务器应用变量值
        /// </summary>
        /// <param name="Name">键名</param>
        /// <param name="Value">值</param>
        void SetApplicationVar(string Name, object Value);
        /// <summary>
        /// 公共方法：设置会话变量值
        /// </summary>
        /// <param name="Name">键名</param>
        /// <param name="Value">值</param>
        void SetSessionVar(string Name, object Value);
        /// <summary>
        /// 公共方法：设置COOKIE变量值
        /// </summary>
        /// <param name="HC">指定Cookie变量</param>
        void SetCookieVar(HttpCookie HC);
        /// <summary>
        /// 公共方法：获取服务器应用变量值
        /// </summary>
        /// <param name="Name">键名</param>
        /// <returns></returns>
        object GetApplicationVar(string Name);
        /// <summary>
        /// 公共方法：获取会话变量值
        /// </summary>
        /// <param name="Name">键名</param>
        /// <returns></returns>
        object GetSessionVar(string Name);
        /// <summary>
        /// 公共方法：获取COOKIE变量值
        /// </summary>
        /// <param name="Name">Name</param>
        /// <returns></returns>
        HttpCookie GetCookieVar(string Name);
        /// <summary>
        /// 公共方法：获取POST方式，或GET方式替代参数值
        /// </summary>
        /// <param name="Name">键名</param>
        /// <returns></returns>
        string Request(string Name);
        /// <summary>
        /// 公共方法：获取服务器变量
        /// </summary>
        /// <param name="ServerVarName">服务器变量名</param>
        /// <returns>返回服务器变量的值</returns>
        string RequestServerVariables(string ServerVarName);
        /// <summary>
        /// （获取服务端的物理地址）
        /// 公共方法：获取[WebPath]的物理地址
        /// </summary>
        /// <param name="Path">路径</param>
        /// <returns>返回资源的物理位置</returns>
        string RequestPhysicalPath(string Path);
        /// <summary>
        /// 公共方法：跳转网址
        /// </summary>
        /// <param name="Url">网址</param>
        void RedirectToURL(string Url);
        /// <summary>
        /// 公共方法：还原HTML代码
        /// </summary>
        /// <param name="Content">待还原的字符串</param>
        /// <returns>返回还原的字符串</returns>
        string DecodeHtml(string Content);
        /// <summary>
        /// 公共方法：还原URL代码
        /// </summary>
        /// <param name="Content">待还原的字符创</param>
        /// <returns>返回还原的字符串</returns>
        string DecodeUrl(string Content);
        /// <summary>
        /// 公共方法：编码HTML代码
        /// </summary>
        /// <param name="Content">待编码的字符串</param>
        /// <returns>返回编码后的字符串</returns>
        string EncodeHtml(string Content);
        /// <summary>
        /// 公共方法：编码URL代码
        /// </summary>
        /// <param name="Content">待编码的字符串</param>
        /// <returns>返回编码后的字符串</returns>
        string EncodeUrl(string Content);
        /// <summary>
        /// 公共方法：裁剪图片
        /// </summary>
        /// <param name="SourceFile">源文件（原待处理的大图）</param>
        /// <param name="CutStartPointX">裁剪起点（X轴）</param>
        /// <param name="CutStartPointY">裁剪起点（Y轴）</param>
        /// <param name="CutWidth">裁剪宽度</param>
        /// <param name="CutHeight">裁剪高度</param>
        /// <param name="TargetFile">目标文件（返回剪裁过的小图）</param>
        void PictureCut(string SourceFile, int CutStartPointX, int CutStartPointY, int CutWidth, int CutHeight, string TargetFile);
        /// <summary>
        /// 公共方法：裁剪图片（异步）
        /// </summary>
        /// <param name="SourceFile">源文件（原待处理的大图）</param>
        /// <param name="CutStartPointX">裁剪起点（X轴）</param>
        /// <param name="CutStartPointY">裁剪起点（Y轴）</param>
        /// <param name="CutWidth">裁剪宽度</param>
        /// <param name="CutHeight">裁剪高度</param>
        /// <param name="TargetFile">目标文件（返回剪裁过的小图）</param>
        Task PictureCutAsync(string SourceFile, int CutStartPointX, int CutStartPointY, int CutWidth, int CutHeight, string TargetFile);
        /// <summary>
        /// 公共方法：生成缩略图
        /// </summary>
        /// <param name="SourceFile">源文件（原待处理的大图）</param>
        /// <param name="FrameWidth">限定的最大宽度</param>
        /// <param name="FrameHeight">限定的最大高度</param>
        /// <param name="TargetFile">目标文件（返回剪裁过的小图）</param>
        void PictureThumbnail(string SourceFile, int FrameWidth, int FrameHeight, string TargetFile);
        /// <summary>
        /// 公共方法：生成缩略图（异步）
        /// </summary>
        /// <param name="SourceFile">源文件（原待处理的大图）</param>
        /// <param name="FrameWidth">限定的最大宽度</param>
        /// <param name="FrameHeight">限定的最大高度</param>
        /// <param name="TargetFile">目标文件（返回剪裁过的小图）</param>
        Task PictureThumbnailAsync(string SourceFile, int FrameWidth, int FrameHeight, string TargetFile);
        /// <summary>
        /// 公共方法：图片水印
        /// </summary>
        /// <param name="SourceFile">源文件</param>
        /// <param name="WatermarkFile">水印文件</param>
        /// <param name="TargetFile">目标文件</param>
        void PictureImageWatermark(string SourceFile, string WatermarkFile, string TargetFile);
        /// <summary>
        /// 公共方法：图片水印（异步）
        /// </summary>
        /// <param name="SourceFile">源文件</param>
        /// <param name="WatermarkFile">水印文件</param>
        /// <param name="TargetFile">目标文件</param>
        Task PictureImageWatermarkAsync(string SourceFile, string WatermarkFile, string TargetFile);
        /// <summary>
        /// 公共方法：图片水印
        /// </summary>
        /// <param name="SourceFile">源文件</param>
        /// <param name="WatermarkFile">水印文件</param>
        /// <param name="x">X轴位置</param>
        /// <param name="y">Y轴位置</param>
        /// <param name="TargetFile">目标文件</param>
        void PictureImageWatermark(string SourceFile, string WatermarkFile, int x, int y, string TargetFile);
        /// <summary>
        /// 公共方法：图片水印（异步）
        /// </summary>
        /// <param name="SourceFile">源文件</param>
        /// <param name="WatermarkFile">水印文件</param>
        /// <param name="x">X轴位置</param>
        /// <param name="y">Y轴位置</param>
        /// <param name="TargetFile">目标文件</param>
        Task PictureImageWatermarkAsync(string SourceFile, string WatermarkFile, int x, int y, string TargetFile);
        /// <summary>
        /// 公共方法：图片文字水印
        /// </summary>
        /// <param name="SourceFile">图片文件</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="TargetFile">目标文件</param>
        void PictureTextWatermark(string SourceFile, string WaterText, string TargetFile);
        /// <summary>
        /// 公共方法：图片文字水印（异步）
        /// </summary>
        /// <param name="SourceFile">图片文件</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="TargetFile">目标文件</param>
        Task PictureTextWatermarkAsync(string SourceFile, string WaterText, string TargetFile);
        /// <summary>
        /// 公共方法：图片文字水印
        /// </summary>
        /// <param name="SourceFile">图片文件</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="WaterTextFont">字体格式</param>
        /// <param name="WaterTextBrush">写笔格式</param>
        /// <param name="x">X轴位置</param>
        /// <param name="y">Y轴位置</param>
        /// <param name="TargetFile">目标文件</param>
        void PictureTextWatermark(string SourceFile, string WaterText, Font WaterTextFont, Brush WaterTextBrush, int x, int y, string TargetFile);
        /// <summary>
        /// 公共方法：图片文字水印（异步）
        /// </summary>
        /// <param name="SourceFile">图片文件</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="WaterTextFont">字体格式</param>
        /// <param name="WaterTextBrush">写笔格式</param>
        /// <param name="x">X轴位置</param>
        /// <param name="y">Y轴位置</param>
        /// <param name="TargetFile">目标文件</param>
        Task PictureTextWatermarkAsync(string SourceFile, string WaterText, Font WaterTextFont, Brush WaterTextBrush, int x, int y, string TargetFile);
        /// <summary>
        /// 公共方法：返回数据分页
        /// </summary>
        /// <param name="Table">源表格</param>
        /// <param name="PageSize">返回记录数（Size）</param>
        /// <param name="PageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        PagePiece PagePartition(DataTable Table, int PageSize, int PageIndex);
        /// <summary>
        /// 公共方法：返回数据分页（异步）
        /// </summary>
        /// <param name="Table">源表格</param>
        /// <param name="PageSize">返回记录数（Size）</param>
        /// <param name="PageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        Task<PagePiece> PagePartitionAsync(DataTable Table, int PageSize, int PageIndex);
        /// <summary>
        /// 公共方法：返回数据分页
        /// </summary>
        /// <param name="DataList">源表格</param>
        /// <param name="pageSize">返回记录数（Size）</param>
        /// <param name="pageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        PagePiece<List<T>> PagePartition<T>(IQueryable<T> DataList, int pageSize, int pageIndex) where T : class;
        /// <summary>
        /// 公共方法：返回数据分页（异步）
        /// </summary>
        /// <param name="DataList">源表格</param>
        /// <param name="pageSize">返回记录数（Size）</param>
        /// <param name="pageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        Task<PagePiece<List<T>>> PagePartitionAsync<T>(IQueryable<T> DataList, int pageSize, int pageIndex) where T : class;
        /// <summary>
        /// 公共方法：返回数据分页
        /// </summary>
        /// <param name="DataList">源表格</param>
        /// <param name="pageSize">返回记录数（Size）</param>
        /// <param name="pageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        PagePiece<List<T>> PagePartition<T>(List<T> DataList, int pageSize, int pageIndex) where T : class;
        /// <summary>
        /// 公共方法：返回数据分页（异步）
        /// </summary>
        /// <param name="DataList">源表格</param>
        /// <param name="pageSize">返回记录数（Size）</param>
        /// <param name="pageIndex">返回记录页（Index）</param>
        /// <returns>返回记录信息</returns>
        Task<PagePiece<List<T>>> PagePartitionAsync<T>(List<T> DataList, int pageSize, int pageIndex) where T : class;
        /// <summary>
        /// 公共方法：将对象转Json字符串
        /// </summary>
        /// <param name="Obj">需编码的对象</param>
        /// <returns>返回Json字符串</returns>
        string JsonSerialize(Object Obj);
        /// <summary>
        /// 公共方法：读取Json字符串反序列化对象
        /// </summary>
        /// <param name="jsonText">Json字符串</param>
        /// <returns>返回对象实例</returns>
        T JsonDeserialize<T>(string jsonText);
        /// <summary>
        /// 公共方法：获取WebService服务实例
        /// </summary>
        /// <returns>返回WebService服务实例</returns>
        T GetService<T>();
        /// <summary>
        /// 公共方法：获取WebService服务实例
        /// </summary>
        /// <returns>返回WebService服务实例</returns>
        T GetService<T>(string svcBindType, string svcURL);
        /// <summary>
        /// 公共方法：HttpGet请求Url并获取返回字符串
        /// </summary>
        /// <param name="Url">Url</param>
        /// <returns>返回字符串</returns>
        string HttpGet(string Url);
        /// <summary>
        /// 公共方法：HttpGet请求Url并获取返回字符串（异步）
        /// </summary>
        /// <param name="Url">Url</param>
        /// <returns>返回字符串</returns>
        Task<string> HttpGetAsync(string Url);
        /// <summary>
        /// 公共方法：HttpPost请求Url并获取返回字符串
        /// </summary>
        /// <param name="Url">Url</param>
        /// <param name="ParamData">提交参数（如FieldId=FieldValue&FieldName=FieldValue）</param>
        /// <param name="HeaderDic">Http提交请求头部（如：HeaderDic.Add(Key,Value);）</param>
        /// <param name="ContentType">Http提交请求体类型（如：text/xml,application/json等等）</param>
        /// <returns>返回字符串</returns>
        string HttpPost(string Url, string ParamData = "", Dictionary<string, string> HeaderDic = null, string ContentType = "application/x-www-form-urlencoded");
        /// <summary>
        /// 公共方法：HttpPost请求Url并获取返回字符串（异步）
        /// </summary>
        /// <param name="Url">Url</param>
        /// <param name="ParamData">提交参数（如FieldId=FieldValue&FieldName=FieldValue）</param>
        /// <param name="HeaderDic">Http提交请求头部（如：HeaderDic.Add(Key,Value);）</param>
        /// <param name="ContentType">Http提交请求体类型（如：text/xml,application/json等等）</param>
        /// <returns>返回字符串</returns>
        Task<string> HttpPostAsync(string Url, string ParamData = "", Dictionary<string, string> HeaderDic = null, string ContentType = "application/x-www-form-urlencoded");
        /// <summary>
        /// 公共方法：生成唯一编号
        /// </summary>
        /// <param name="Prefix">前缀</param>
        /// <returns>返回唯一编号</returns>
        string GenerateId(string Prefix);
        /// <summary>
        /// 公共方法：生成唯一编号（异步）
        /// </summary>
        /// <param name="Prefix">前缀</param>
        /// <returns>返回唯一编号</returns>
        Task<string> GenerateIdAsync(string Prefix);
        /// <summary>
        /// 公共方法：将百度坐标转换为高德坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Baidu2Gaode(double lat, double lon);
        /// <summary>
        /// 公共方法：将百度坐标转换为高德坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Baidu2GaodeAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：将百度坐标转换为GPS坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Baidu2Gps(double lat, double lon);
        /// <summary>
        /// 公共方法：将百度坐标转换为GPS坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Baidu2GpsAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：将高德坐标转换为百度坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Gaode2Baidu(double lat, double lon);
        /// <summary>
        /// 公共方法：将高德坐标转换为百度坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Gaode2BaiduAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：将高德坐标转换为GPS坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Gaode2Gps(double lat, double lon);
        /// <summary>
        /// 公共方法：将高德坐标转换为GPS坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Gaode2GpsAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：将GPS坐标转换为百度坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Gps2Baidu(double lat, double lon);
        /// <summary>
        /// 公共方法：将GPS坐标转换为百度坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Gps2BaiduAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：将GPS坐标转换为高德坐标
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        double[] Gps2Gaode(double lat, double lon);
        /// <summary>
        /// 公共方法：将GPS坐标转换为高德坐标（异步）
        /// </summary>
        /// <param name="lat">待转换的纬度（Latitude）</param>
        /// <param name="lon">待转换的经度（Longitude）</param>
        /// <returns>成功返回转换后的纬度数组（[0]-纬度 [1]-经度）</returns>
        Task<double[]> Gps2GaodeAsync(double lat, double lon);
        /// <summary>
        /// 公共方法：依据经纬度计算两点间距离
        /// </summary>
        /// <param name="lat1">纬度1（Latitude1）</param>
        /// <param name="lng1">经度1（Longitude1）</param>
        /// <param name="lat2">纬度2（Latitude2）</param>
        /// <param name="lng2">经度2（Longitude2）</param>
        /// <returns>成功返回两点间距离</returns>
        double GetDistance(double lat1, double lng1, double lat2, double lng2);
        /// <summary>
        /// 公共方法：依据经纬度计算两点间距离（异步）
        /// </summary>
        /// <param name="lat1">纬度1（Latitude1）</param>
        /// <param name="lng1">经度1（Longitude1）</param>
        /// <param name="lat2">纬度2（Latitude2）</param>
        /// <param name="lng2">经度2（Longitude2）</param>
        /// <returns>成功返回两点间距离</returns>
        Task<double> GetDistanceAsync(double lat1, double lng1, double lat2, double lng2);
    }
}
