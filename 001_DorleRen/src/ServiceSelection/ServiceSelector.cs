/*
 * Picks endpoints from a ServiceGroup by interleaved weighted round-robin, so each is returned in
 * proportion to its weight. The cursor and current threshold sit in static dictionaries keyed by
 * group id, shared by every instance for that group, with a per-group lock serializing access; all
 * three dictionaries must already hold the id, or their indexers throw.
 */
using DorleRen.Framework.Configuration;
using ServiceConfig;
using ServiceModel2;
using System.Collections.Generic;

namespace ServiceSelection
{
    /// <summary>
    /// 加权服务
    /// </summary>
    internal sealed class ServiceSelector
    {
        private static Dictionary<string, object> lock_Cs = new Dictionary<string, object>();
        private static Dictionary<string, int> currentService = new Dictionary<string, int>();
        private static Dictionary<string, int> currentServiceWeight = new Dictionary<string, int>();
        private ServiceGroup mgm;

        /// <summary>
        /// 获取指定ID的服务信息
        /// </summary>
        public ServiceEndpoint NextService()
        {
            object lockObj = lock_Cs[this.mgm.Id];
            System.Threading.Monitor.Enter(lockObj);
            try
            {
                ServiceEndpoint si = weightService();
                if (si == null)
                {
                    // A null result happens only when the maximum weight is 0, so the first
                    // endpoint serves as fallback.
                    return this.mgm.EnableServiceList[0];
                }
                else
                {
                    return si;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// 固定权重模式服务器规则
        /// </summary>
        private ServiceEndpoint weightService()
        {

            while (true)
            {
                // On wrapping to index 0 the threshold drops by the GCD, resetting to the maximum
                // at 0 or below. With weights A=4, B=2 the calls yield A, A, B repeatedly.
                currentService[this.mgm.Id] = (currentService[this.mgm.Id] + 1) % this.mgm.EnableServiceList.Count;
                if (currentService[this.mgm.Id] == 0)
                {
                    currentServiceWeight[this.mgm.Id] = currentServiceWeight[this.mgm.Id] - this.mgm.ServiceWeightGCD;
                    if (currentServiceWeight[this.mgm.Id] <= 0)
                    {
                        currentServiceWeight[this.mgm.Id] = this.mgm.MaxServiceWeight;
                        if (currentServiceWeight[this.mgm.Id] == 0)
                        {
                            return null;
                        }
                    }
                }
                ServiceEndpoint si = this.mgm.EnableServiceList[currentService[this.mgm.Id]];
                // After a reset the maximum-weight endpoint qualifies within one pass, so the loop
                // ends whenever the maximum is positive.
                if (si.Weight >= currentServiceWeight[this.mgm.Id])
                {
                    return si;
                }
            }
        }



    }
}
