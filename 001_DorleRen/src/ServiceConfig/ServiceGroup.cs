/*
 * Loads the enabled application endpoints of one named group from an XML configuration file and
 * precomputes the figures a weighted round-robin needs. The constructor must run in order:
 * endpoints first, then their weights, then the maximum weight and the greatest common divisor of
 * those weights. A missing group, a missing or malformed attribute, or no enabled endpoint raises
 * an exception, so a constructed group always holds at least one endpoint.
 */
using DorleRen.Framework.ErrorManage;
using PathUtilities;
using ServiceModel2;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ServiceConfig
{
    internal sealed class ServiceGroup
    {
        private string id;
        private List<ServiceEndpoint> enableServiceList;
        private List<int> enableServiceWeight;
        /// <summary>
        /// 机器集群加权
        /// </summary>
        public ServiceGroup(string id)
        {
            this.id = id;
            this.enableServiceList = getService();
            this.enableServiceWeight = getServiceWeight(this.enableServiceList);
            this.MaxServiceWeight = maxWeight(this.enableServiceWeight);
            // Sorts enableServiceWeight in place, so afterwards it no longer lines up
            // index-for-index with EnableServiceList.
            this.ServiceWeightGCD = weightGreatCommonDivisor(this.enableServiceWeight);
        }


        public string Id { get { return this.id; } }
        public List<ServiceEndpoint> EnableServiceList { get { return this.enableServiceList; } }
        public int MaxServiceWeight { get; private set; }
        public int ServiceWeightGCD { get; private set; }

        /// <summary>
        /// 通过服务名称获取
        /// </summary>
        private List<ServiceEndpoint> getService()
        {
            List<ServiceEndpoint> serviceList = new List<ServiceEndpoint>();
            try
            {

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities named in the
                // document.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(ConfigLoader.ReadCachedFile(ConfigLoader.ResolveFilePath(Resources.ResourceStrings.qx67IuhTRW(106))));

                // With no group of this id, SelectSingleNode returns null and the chained
                // SelectNodes throws, which the catch below logs and rethrows.
                XmlNodeList xmlNodes = xmlDoc.SelectSingleNode(string.Format("/configuration/serviceMemberApp/applicationGroups/group[@id='{0}']", this.id)).SelectNodes("application");

                for (int i = 0; i < xmlNodes.Count; i++)
                {
                    // A missing attribute makes Value throw, and bool.Parse or int.Parse throw on
                    // unreadable text, so one bad entry aborts the whole group.
                    string id = xmlNodes.Item(i).Attributes["id"].Value.Trim();
                    string enable = xmlNodes.Item(i).Attributes["enable"].Value.Trim();
                    string weight = xmlNodes.Item(i).Attributes["weight"].Value.Trim();
                    string bindType = xmlNodes.Item(i).Attributes["bindType"].Value.Trim();
                    string address = xmlNodes.Item(i).Attributes["address"].Value.Trim();
                    ServiceEndpoint si = new ServiceEndpoint();
                    si.Id = id;
                    // Only enabled entries are added, so disabled ones stay out of the rotation
                    // and their weights do not count.
                    si.Enable = bool.Parse(enable);
                    si.Weight = int.Parse(weight);
                    si.BindType = bindType;
                    si.Address = address;
                    if (si.Enable)
                    {
                        serviceList.Add(si);
                    }
                }
               
            }
            catch (Exception ex)
            {
                Error e = new Error();
                e.PrintError(Convert.ToInt32(ErrorCodes.enRunTime.ServiceManage_MachineGroupManage_getService_v2_Error_01).ToString(), ex);
                // Rethrows with the same message and the original as inner exception, after
                // logging it under the getService error code.
                throw new Exception(ex.Message,ex);
            }

            // Reached only when the group exists but has no enabled application children.
            if (serviceList.Count == 0) {
                throw new Exception(string.Format("集群应用“{0}”不存在，请配置后再进行操作！", this.id));
            }
            return serviceList;
        }
        /// <summary>
        /// 获取权重的列表
        /// </summary>
        private List<int> getServiceWeight(List<ServiceEndpoint> list)
        {
            List<int> weight = new List<int>();
            foreach (ServiceEndpoint si in list)
            {
                weight.Add(si.Weight);
            }
            return weight;
        }

        /// <summary>
        /// 获取最大权重值
        /// </summary>
        private int maxWeight(List<int> list)
        {
            // Starting from 0 keeps the result non-negative: [3,5,2] gives 5, and only zero or
            // negative weights give 0.
            int w = 0;
            foreach (int i in list)
            {
                if (w < i)
                {
                    w = i;
                }
            }
            return w;
        }
        /// <summary>
        /// 最大公约数
        /// </summary>
        private int weightGreatCommonDivisor(List<int> list)
        {
            list.Sort(new AscendingIntComparer());
            int minValue = list[0];
            int v = 1;
            // Trial division up to the smallest weight keeps the last divisor that fits every
            // weight: for [4,6,8], 1 and 2 qualify, 3 fails on 4 and 4 fails on 6, giving 2. A
            // smallest weight of 0 or less skips the loop and returns 1.
            for (int i = 1; i <= minValue; i++)
            {
                bool c = true;
                foreach (int item in list)
                {
                    if ((item % i) != 0)
                    {
                        c = false;
                        break;
                    }
                }
                if (c)
                {
                    v = i;
                }
            }
            return v;
        }
        /// <summary>
        /// 比较类
        /// </summary>
        private class AscendingIntComparer : System.Collections.Generic.IComparer<int>
        {
            public int Compare(int x, int y) //实现IComparer<int>接口中的Compare方法
            {
                // Negative when x is smaller, giving ascending order.
                return (x - y);
            }
        }

    }
}
