/*
 * Picks endpoints from a service group in weighted round-robin order, so an endpoint with a higher
 * weight is returned more often. The rotation position and current weight threshold are kept in
 * static dictionaries keyed by group id, so all selectors for one group share a single rotation.
 * The constructor seeds a group's entries, and SelectService then advances the rotation through
 * GetNextService.
 */
using System.Collections.Generic;
using ServiceConfig;
using ServiceModel2;

namespace ServiceRouting
{
    internal sealed class WeightedRoundRobinSelector
    {
        /// <summary>
        /// The index starts at -1, so the first advance lands on 0. The weight starts at 0, so that
        /// first wrap resets it to the maximum. Entries that already exist are kept, so a new
        /// selector continues a group's rotation.
        /// </summary>
        public WeightedRoundRobinSelector(ServiceGroup group)
        {
            this.serviceGroup = group;
            // The static maps are filled here under the shared map lock, which also guards every
            // map access made through SelectService.
            lock (WeightedRoundRobinSelector.mapLock)
            {
                if (!WeightedRoundRobinSelector.lockObjects.ContainsKey(group.Id))
                {
                    WeightedRoundRobinSelector.lockObjects.Add(group.Id, new object());
                }
                if (!WeightedRoundRobinSelector.currentIndexes.ContainsKey(group.Id))
                {
                    WeightedRoundRobinSelector.currentIndexes.Add(group.Id, -1);
                }
                if (WeightedRoundRobinSelector.currentWeights.ContainsKey(group.Id))
                {
                    return;
                }
                WeightedRoundRobinSelector.currentWeights.Add(group.Id, 0);
            }
        }

        public ServiceEndpoint SelectService()
        {
            ServiceEndpoint result;
            // The rotation maps are shared by every group and a new group's selector adds to them,
            // so each selection runs under the same lock as the constructor.
            lock (WeightedRoundRobinSelector.mapLock)
            {
                // The fallback to the first endpoint covers the null returned when the maximum
                // weight is 0. An empty list throws DivideByZeroException in the modulo first.
                result = this.GetNextService() ?? this.serviceGroup.EnableServiceList[0];
            }
            return result;
        }

        private ServiceEndpoint GetNextService()
        {
            string id = this.serviceGroup.Id;
            List<ServiceEndpoint> serviceList = this.serviceGroup.EnableServiceList;
            while (true)
            {
                // With weights A=4, B=2, C=1 (GCD 1, max 4), the threshold steps 4,3,2,1 and the
                // picks run A,A,A,B,A,B,C, so A is picked 4 times, B 2 and C 1 in seven picks.
                WeightedRoundRobinSelector.currentIndexes[id] = (WeightedRoundRobinSelector.currentIndexes[id] + 1) % serviceList.Count;
                if (WeightedRoundRobinSelector.currentIndexes[id] == 0)
                {
                    WeightedRoundRobinSelector.currentWeights[id] -= this.serviceGroup.ServiceWeightGCD;
                    if (WeightedRoundRobinSelector.currentWeights[id] <= 0)
                    {
                        WeightedRoundRobinSelector.currentWeights[id] = this.serviceGroup.MaxServiceWeight;
                        // A maximum of 0 leaves no threshold an endpoint could meet, so the method
                        // returns null instead of looping.
                        if (WeightedRoundRobinSelector.currentWeights[id] == 0)
                        {
                            return null;
                        }
                    }
                }
                ServiceEndpoint service = serviceList[WeightedRoundRobinSelector.currentIndexes[id]];
                // An endpoint qualifies once its weight reaches the current threshold.
                if (service.Weight >= WeightedRoundRobinSelector.currentWeights[id])
                {
                    return service;
                }
            }
        }

        private ServiceGroup serviceGroup;

        private static readonly object mapLock = new object();

        private static Dictionary<string, object> lockObjects = new Dictionary<string, object>();

        /// <summary>
        /// Position of the last returned endpoint, per group id.
        /// </summary>
        private static Dictionary<string, int> currentIndexes = new Dictionary<string, int>();

        /// <summary>
        /// Current weight threshold, lowered by the GCD at each wrap to index 0.
        /// </summary>
        private static Dictionary<string, int> currentWeights = new Dictionary<string, int>();
    }
}
