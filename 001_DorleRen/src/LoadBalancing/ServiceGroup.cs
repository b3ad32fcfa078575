/*
 * Reads the services of one group from an XML configuration file, keeps only the enabled ones, and
 * precomputes their largest weight and the greatest common divisor of their weights. All of this
 * happens in the constructor in a fixed order. The group id must be stored before loading, since
 * it selects the group node, and the weight list must exist before the maximum and the divisor are
 * taken from it. The results are exposed through read-only properties and are not recomputed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace LoadBalancing
{
    internal sealed partial class ServiceGroup
    {
        private string id;
        private List<ServiceEntry> enableServiceList;
        /// <summary>
        /// This list is filled in service order, but GetWeightGcd sorts the same list in place, so
        /// after construction it is held in ascending order.
        /// </summary>
        private List<int> serviceWeights;
        private int maxServiceWeight;
        private int serviceWeightGcd;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceGroup(string groupId)
        {
            StartupInitializer.RuntimeHelper.Initialize();
            InitializeInstance(this);

            id = groupId;

            enableServiceList = LoadEnableServiceList();

            serviceWeights = GetServiceWeights(enableServiceList);
            maxServiceWeight = GetMaxWeight(serviceWeights);
            serviceWeightGcd = GetWeightGcd(serviceWeights);
        }

        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return id;
            }
        }


        public List<ServiceEntry> EnableServiceList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return enableServiceList;
            }
        }

        public int MaxServiceWeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return maxServiceWeight;
            }
        }

        public int ServiceWeightGCD
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return serviceWeightGcd;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceEntry> LoadEnableServiceList()
        {
            List<ServiceEntry> services = new List<ServiceEntry>();

            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, external resources that the document refers to, such as
                // external DTDs, are not fetched.
                document.XmlResolver = null;

                document.LoadXml(TextHelper.ReadText((string)TextHelper.ResolvePath(StringResourceLookup.StringResources.GetString(106))));
                // The group id is formatted into the path that selects the group node, and the
                // service nodes are taken from beneath that node.
                System.Xml.XmlNodeList serviceNodes = document.SelectSingleNode(string.Format(StringResourceLookup.StringResources.GetString(16752), id)).SelectNodes(StringResourceLookup.StringResources.GetString(18688));
               
                for (int index = 0; index < serviceNodes.Count; index++)
                {
                    // A missing attribute or group node raises an exception here, which the catch
                    // below reports and rethrows.
                    string serviceId = serviceNodes.Item(index).Attributes[StringResourceLookup.StringResources.GetString(9960)].Value.Trim();
                    string enable = serviceNodes.Item(index).Attributes[StringResourceLookup.StringResources.GetString(9968)].Value.Trim();
                    string weight = serviceNodes.Item(index).Attributes[StringResourceLookup.StringResources.GetString(9984)].Value.Trim();
                    string bindType = serviceNodes.Item(index).Attributes[StringResourceLookup.StringResources.GetString(18788)].Value.Trim();
                    string address = serviceNodes.Item(index).Attributes[StringResourceLookup.StringResources.GetString(18808)].Value.Trim();
                    
                    ServiceEntry service = new ServiceEntry();
                    service.Id = serviceId;
                    // bool.Parse and int.Parse throw FormatException on bad text. Only entries
                    // with Enable true are added to the list.
                    service.Enable = bool.Parse(enable);
                    service.Weight = int.Parse(weight);
                    service.BindType = bindType;
                    service.Address = address;
                    if (service.Enable)
                    {
                        services.Add(service);
                    }
                }
            }
            catch (System.Exception ex)
            {
#pragma warning disable CS0618
                DorleRen.Framework.ErrorManage.Error errorHandler = new DorleRen.Framework.ErrorManage.Error();
#pragma warning restore CS0618
                errorHandler.PrintError(Convert.ToInt32(ErrorCodes.ErrorCode.ServiceConfigError).ToString(), ex);
                throw new Exception(ex.Message, ex);
            }
            // A group with no enabled services is rejected here, so the weight methods always
            // receive at least one entry.
            if (services.Count == 0)
            {
                throw new Exception(string.Format(StringResourceLookup.StringResources.GetString(18826), id));
            }

            return services;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<int> GetServiceWeights(List<ServiceEntry> services)
        {
            List<int> weights = new List<int>();

            foreach (ServiceEntry service in services)
            {
                weights.Add(service.Weight);
            }

            return weights;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetMaxWeight(List<int> weights)
        {
            // Because the search starts from zero, a list of only zero or negative weights gives
            // 0.
            int maxWeight = 0;

            foreach (int weight in weights)
            {
                if (maxWeight < weight)
                {
                    maxWeight = weight;
                }
            }

            return maxWeight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetWeightGcd(List<int> weights)
        {
            weights.Sort(new AscendingComparer());

            // After the sort the first element is the smallest weight, and no common divisor can
            // be larger than it.
            int minWeight = weights[0];
            int gcd = 1;

            // Trial division keeps the largest divisor that divides every weight. For weights 4, 6
            // and 8 the minimum is 4: 1 and 2 divide all of them, 3 fails on 4 and 4 fails on 6,
            // so the result is 2. A minimum of zero or below skips the loop and returns 1.
            for (int divisor = 1; divisor <= minWeight; divisor++)
            {
                bool dividesAll = true;

                foreach (int weight in weights)
                {
                    if (weight % divisor != 0)
                    {
                        dividesAll = false;
                        break;
                    }
                }

                if (dividesAll)
                {
                    gcd = divisor;
                }
            }

            return gcd;
        }

        private class AscendingComparer : System.Collections.Generic.IComparer<int>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public AscendingComparer()
            {
                StartupInitializer.RuntimeHelper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int Compare(int x, int y)
            {
                // A negative result puts x first, so List.Sort orders the weights from smallest to
                // largest.
                return x - y;
            }
        }
    }
}
