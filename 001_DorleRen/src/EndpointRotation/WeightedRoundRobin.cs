/*
 * Picks the next endpoint of a service group by interleaved weighted round-robin. The position and
 * current weight threshold are kept per group id in static dictionaries, so every instance built
 * for the same id shares one rotation. NextEndpoint serializes callers on a shared lock and runs
 * SelectNext, falling back to the first enabled endpoint when SelectNext yields null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EndpointRotation
{
    internal sealed partial class WeightedRoundRobin
    {
        private ServiceGroup group;

        private static Dictionary<string, object> locks;
        /// <summary>
        /// Index of the endpoint last examined per group id; starts at -1 so the first step lands
        /// on index 0.
        /// </summary>
        private static Dictionary<string, int> currentIndexes;
        /// <summary>
        /// Current weight threshold per group id; starts at 0 so the first wrap resets it to the
        /// maximum weight.
        /// </summary>
        private static Dictionary<string, int> currentWeights;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightedRoundRobin(ServiceGroup e)
        {
            InitializeInstance(this);

            group = e;
            object existingLock;
            lock (locks)
            {
                if (!locks.TryGetValue(e.Id, out existingLock))
                {
                    locks.Add(e.Id, new object());
                }

                int existingIndex;
                if (!currentIndexes.TryGetValue(e.Id, out existingIndex))
                {
                    currentIndexes.Add(e.Id, -1);
                }

                int existingWeight;
                if (!currentWeights.TryGetValue(e.Id, out existingWeight))
                {
                    currentWeights.Add(e.Id, 0);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Endpoint NextEndpoint()
        {
            object sync = locks;
            Endpoint result;

            // One lock covers all groups, so selections for different ids also run one at a time.
            lock (sync)
            {
                Endpoint selected = SelectNext();
                if (selected == null)
                {
                    result = group.EnableServiceList[0];
                }
                else
                {
                    result = selected;
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Endpoint SelectNext()
        {
            string id = group.Id;
            List<Endpoint> services = group.EnableServiceList;

            while (true)
            {
                // Example with weights 5,1,1, GCD 1: the threshold falls from 5 to 1, so over
                // seven calls endpoint 0 is returned five times and the others once each.
                currentIndexes[id] = (currentIndexes[id] + 1) % services.Count;

                if (currentIndexes[id] == 0)
                {
                    // The threshold drops by the GCD only when the scan wraps to index 0, once per
                    // pass over the list.
                    currentWeights[id] = currentWeights[id] - group.ServiceWeightGCD;

                    if (currentWeights[id] <= 0)
                    {
                        currentWeights[id] = group.MaxServiceWeight;

                        // When the maximum weight is zero, no endpoint can qualify, so null tells
                        // NextEndpoint to use its fallback.
                        if (currentWeights[id] == 0)
                        {
                            return null;
                        }
                    }
                }

                if (services[currentIndexes[id]].Weight >= currentWeights[id])
                {
                    return services[currentIndexes[id]];
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeightedRoundRobin()
        {
            locks = new Dictionary<string, object>();
            currentIndexes = new Dictionary<string, int>();
            currentWeights = new Dictionary<string, int>();
        }
    }
}
