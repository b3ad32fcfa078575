/*
 * Computes the great-circle distance in kilometers between two latitude/longitude points, and
 * projects a point onto a normalized Mercator plane. Each public method runs its work inside
 * Task.Run. ConvertToRadians is the shared degree-to-radian step. The three coordinate methods
 * each make the same pair of ApplicationContext calls, then block on SplittingImageAsync, so for
 * equal input all three return the same {x, y} pair.
 */
using System;
using System.Threading.Tasks;
using Resources;

namespace DorleRen.Framework.CoreUtility
{
  /// <summary>
  /// 通用工具，主要封装了服务器所在主机的环境相关的操作
  /// </summary>
  public sealed partial class Utility : IUtility
  {
    /// <summary>
    /// 角度转换为弧度。
    /// </summary>
    private double ConvertToRadians(double d)
    {
      // Degrees times pi over 180, so 180 gives pi and 90 gives pi/2.
      return d * Math.PI / 180d;
    }
    /// <summary>
    /// 计算两点之间的距离。
    /// </summary>
    /// <param name="lat1">第一个点纬度。</param>
    /// <param name="lng1">第一个点经度。</param>
    /// <param name="lat2">第二个点纬度。</param>
    /// <param name="lng2">第二个点经度。</param>
    /// <returns>返回两点之间的距离，单位 公里。</returns>
    public async Task<double> GetPointDistanceAsync(double lat1, double lng1, double lat2, double lng2)
    {
      return await Task.Run<double>(() =>
      {
        System.Base.ApplicationContext.PlatformCulture(ResourceStrings.GetString(16254), ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, ResourceStrings.GetString(21254));
        System.Base.ApplicationContext.HashObjectMap(3);
        // Equatorial radius in kilometers, which is why the distance comes out in kilometers.
        double earthRadius = 6378.137;
        double radLat1 = this.ConvertToRadians(lat1);
        double radLat2 = this.ConvertToRadians(lat2);
        double a = radLat1 - radLat2;
        double b = this.ConvertToRadians(lng1) - this.ConvertToRadians(lng2);

        // Haversine form: for (0,0) to (0,1), b is about 0.017453 and a is 0, so 2 *
        // asin(sin(0.0087265)) * 6378.137 is about 111.3195 km.
        double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2))) * earthRadius;
        // Rounds to four decimals, about a tenth of a meter, so 111.319491 becomes 111.3195.
        result = Math.Round(result * 10000) / 10000;

        return result;
      });
    }
    /// <summary>
    /// 根据经纬度分割图片
    /// </summary>
    /// <param name="lat">纬度</param>
    /// <param name="lon">经度</param>
    public async Task<double[]> SplittingImageAsync(double lat, double lon)
    {
      return await Task.Run<double[]>(() =>
      {
        // Maps longitude -180..180 linearly onto 0..1, so 0 degrees gives 0.5.
        double x = (lon + 180d) / 360d;
        // Mercator y: latitude 0 gives log(0 + 1) = 0 and y = 0.5, northern latitudes give smaller
        // y, and only latitudes within about ±85.05 degrees land inside 0..1.
        double y = (1 - Math.Log(Math.Tan(ConvertToRadians(lat)) + 1 / Math.Cos(ConvertToRadians(lat))) / Math.PI) / 2;
        return new double[] { x, y };
      });
    }
    /// <summary>
    /// 根据经纬度计算坐标
    /// </summary>
    /// <param name="lat">纬度</param>
    /// <param name="lon">经度</param>
    public async Task<double[]> GetPointInRangeAsync(double lat, double lon)
    {
      return await Task.Run<double[]>(() =>
      {
        System.Base.ApplicationContext.PlatformCulture(ResourceStrings.GetString(16254), ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, ResourceStrings.GetString(21158));
        System.Base.ApplicationContext.HashObjectMap(3);
        // Waits synchronously on the projection task from this pool thread and returns its {x, y}
        // array unchanged.
        return SplittingImageAsync(lat, lon).Result;
      });
    }
    /// <summary>
    /// 根据经纬度计算坐标
    /// </summary>
    /// <param name="lat">纬度</param>
    /// <param name="lon">经度</param>
    public async Task<double[]> GetSecondaryCoordinatesAsync(double lat, double lon)
    {
      return await Task.Run<double[]>(() =>
      {
        System.Base.ApplicationContext.PlatformCulture(ResourceStrings.GetString(16254), ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, ResourceStrings.GetString(21190));
        System.Base.ApplicationContext.HashObjectMap(3);
        // Same projection as GetPointInRangeAsync; only the resource id in the preceding call
        // differs.
        return SplittingImageAsync(lat, lon).Result;
      });
    }
    /// <summary>
    /// 根据经纬度计算坐标
    /// </summary>
    /// <param name="lat">纬度</param>
    /// <param name="lon">经度</param>
    public async Task<double[]> GetTertiaryCoordinatesAsync(double lat, double lon)
    {
      return await Task.Run<double[]>(() =>
      {
        System.Base.ApplicationContext.PlatformCulture(ResourceStrings.GetString(16254), ResourceStrings.GetString(16236), System.Base.ApplicationContext.TypeId.Method, ResourceStrings.GetString(21222));
        System.Base.ApplicationContext.HashObjectMap(3);
        // Same projection again; only the resource id passed before it differs.
        return SplittingImageAsync(lat, lon).Result;
      });
    }
  }
}
