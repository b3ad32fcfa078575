/*
 * Holds one service entry as read from the load-balancing config: its id, whether it is enabled,
 * its weight, its bind type and its address. WeightedServiceConfig creates one instance per config
 * node and assigns each property after trimming and parsing. The properties store and return
 * values as given, with no checks of their own.
 */
using System.Runtime.CompilerServices;

namespace ServiceConfiguration
{
    /// <summary>
    /// ServiceEntry container
    /// </summary>
    internal sealed class ServiceEntry
    {
        private string _id;
        /// <summary>
        /// WeightedServiceConfig discards entries whose flag is false before it computes anything
        /// from weights.
        /// </summary>
        private bool _enable;
        /// <summary>
        /// WeightedServiceConfig takes the maximum and the greatest common divisor of this value
        /// across all enabled entries.
        /// </summary>
        private int _weight;
        private string _bindtype;
        private string _address;

        /// <summary>
        /// Id container
        /// </summary>
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _id = value; }
        }

        /// <summary>
        /// Enalbe container
        /// </summary>
        public bool Enable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _enable; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _enable = value; }
        }

        /// <summary>
        /// Weight container
        /// </summary>
        public int Weight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _weight; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _weight = value; }
        }

        /// <summary>
        /// Bind type container
        /// </summary>
        public string BindType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _bindtype; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _bindtype = value; }
        }

        /// <summary>
        /// Address container
        /// </summary>
        public string Address
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _address; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _address = value; }
        }
    }
}
