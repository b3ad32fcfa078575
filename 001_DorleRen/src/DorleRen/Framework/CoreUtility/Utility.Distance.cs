/*
 * Computes the great-circle distance in meters between two points given in degrees, using the
 * haversine formula with an earth radius of 6371.229 km; both latitudes come before both
 * longitudes, and the arithmetic runs on a thread-pool task that the method awaits.
 */
using DorleRen.Framework.ErrorManage;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Web;

namespace DorleRen.Framework.CoreUtility
{
    /// <summary>
    /// 辅助类
    /// </summary>
    public sealed partial class Utility:IUtility
    {
        /// <summary>
        /// 根据经纬度计算两点距离，单位米
        /// </summary>
        /// <param name="lat1">纬度1</param>
        /// <param name="lat2">纬度2</param>
        /// <param name="lng1">经度1</param>
        /// <param name="lng2">经度2</param>
        public async System.Threading.Tasks.Task<double> CalDistanceForLocationAsync(double lat1, double lat2, double lng1, double lng2)
        {
            double t1;
            Task<double> task = Task.Run(() => {
                double distance;
                double radiusLat1 = Math.PI * lat1 / 180;
                double radiusLat2= Math.PI * lat2 / 180;
                double radiusLatMath = radiusLat1 - radiusLat2;

                double radiusLng1 = Math.PI *lng1 / 180;
                double radiusLng2 = Math.PI * lng2 / 180;
                double radiusLngMath = radiusLng1 - radiusLng2;

                // Gives the central angle in radians: lat1=lat2=0, lng1=0, lng2=1 gives about
                // 0.017453 rad, which the next step turns into roughly 111,199 m.
                distance = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(radiusLatMath / 2), 2) + Math.Cos(radiusLat1) * Math.Cos(radiusLat2) * Math.Pow(Math.Sin(radiusLngMath / 2), 2)));
                distance = distance * 6371.229 * 1000;
                return distance;
            });
            t1 = await task;
            return t1;
        }
    }
}
