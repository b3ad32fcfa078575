/*
 * Hands out a group's enabled services in weighted round-robin order. Rotation position and weight
 * threshold live in static dictionaries keyed by group id, so all balancers for one group continue
 * a single shared sequence. The constructor seeds those entries, and NextService locks and calls
 * SelectNext, which advances the index and lowers the threshold each time the index wraps.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LoadBalancing
{
    internal sealed partial class WeightedRoundRobinBalancer
    {
        private ServiceGroup group;

        /// <summary>
        /// One lock object per group id, added once and never removed here.
        /// </summary>
        private static Dictionary<string, object> Locks = new Dictionary<string, object>();

        /// <summary>
        /// Last returned position per group; -1 makes the first step land on index 0.
        /// </summary>
        private static Dictionary<string, int> CurrentIndexes = new Dictionary<string, int>();

        /// <summary>
        /// Current weight threshold per group; starting at 0 forces the first wrap to reset it to
        /// the maximum weight.
        /// </summary>
        private static Dictionary<string, int> CurrentWeights = new Dictionary<string, int>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightedRoundRobinBalancer(ServiceGroup e)
        {
            RegisterInstance(this);
            group = e;

            // Holding this lock makes each check-then-add atomic, so two balancers created
            // together for a new group cannot both add a key and throw.
            lock (Locks)
            {
                object syncRoot;
                if (!Locks.TryGetValue(e.Id, out syncRoot))
                {
                    Locks.Add(e.Id, new object());
                }

                int index;
                if (!CurrentIndexes.TryGetValue(e.Id, out index))
                {
                    CurrentIndexes.Add(e.Id, -1);
                }

                int weight;
                if (!CurrentWeights.TryGetValue(e.Id, out weight))
                {
                    CurrentWeights.Add(e.Id, 0);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightedService NextService()
        {
            WeightedService service;
            // The rotation state is static and keyed by group id, so one lock per group keeps
            // balancers sharing a group in one sequence.
            // The shared dictionaries are also guarded by the lock on Locks while groups are added.
            lock (Locks)
            lock (Locks[group.Id])
            {
                service = SelectNext();
                // SelectNext returns null only when the maximum weight is 0, and the first enabled
                // service is used instead.
                if (service == null)
                {
                    service = group.EnableServiceList[0];
                }
            }
            return service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WeightedService SelectNext()
        {
            string id = group.Id;
            while (true)
            {
                // With weights A=5 and B=1, GCD 1, the threshold runs 5,4,3,2,1 across wraps,
                // giving A,A,A,A,A,B before repeating.
                CurrentIndexes[id] = (CurrentIndexes[id] + 1) % group.EnableServiceList.Count;
                if (CurrentIndexes[id] == 0)
                {
                    CurrentWeights[id] = CurrentWeights[id] - group.ServiceWeightGCD;
                    if (CurrentWeights[id] <= 0)
                    {
                        CurrentWeights[id] = group.MaxServiceWeight;
                        if (CurrentWeights[id] == 0)
                        {
                            return null;
                        }
                    }
                }

                WeightedService candidate = group.EnableServiceList[CurrentIndexes[id]];
                // Services lighter than the threshold are skipped until it drops to their weight.
                if (candidate.Weight >= CurrentWeights[id])
                {
                    return candidate;
                }
            }
        }
    }
}
