/*
 * Reads one named group of service entries from an XML config file and precomputes values for
 * weighted selection among them. The constructor runs four steps in order: load the enabled
 * entries, copy their weights into a list, take the largest weight, then take the greatest common
 * divisor of all weights. Each step reads the result of the one before it. Loading errors are
 * logged and rethrown, and an empty enabled list also throws, so a constructed instance always
 * holds at least one service.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using DorleRen.Core04.Utilities;
using ServiceConfiguration;


namespace LoadBalancing
{
    /// <summary>
    /// 負載平衡控件
    /// </summary>
    internal sealed class WeightedServiceConfig
    {
        private string _id;
        private List<ServiceEntry> _enableServiceList;
        /// <summary>
        /// serviceGetGCD sorts this list in place during construction. Afterwards it is in
        /// ascending order and no longer lines up index by index with _enableServiceList.
        /// </summary>
        private List<int> _serviceWeightList;
        private int _maxServiceWeight;
        private int _serweightGCD;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightedServiceConfig(string id)
        {
            _id = id;
            _enableServiceList = GetEnableServiceListFromConfig();
            _serviceWeightList = serviceGetWeight(_enableServiceList);
            _maxServiceWeight = serviceGetLCM(_serviceWeightList);
            _serweightGCD = serviceGetGCD(_serviceWeightList);
        }

        /// <summary>
        /// 取id
        /// </summary>
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _id; }
        }

        /// <summary>
        /// 取可用的serivce
        /// </summary>
        public List<ServiceEntry> EnableServiceList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _enableServiceList; }
        }

        /// <summary>
        /// 取service最大weight
        /// </summary>
        public int MaxServiceWeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _maxServiceWeight; }
        }

        /// <summary>
        /// 取service weight最大公因數
        /// </summary>
        public int ServiceWeightGCD
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _serweightGCD; }
        }

        /// <summary>
        /// 從config設定檔取得可用的service list
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ServiceEntry> GetEnableServiceListFromConfig()
        {
            List<ServiceEntry> list = new List<ServiceEntry>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(FileHelper.ReadText(FileHelper.MapPath(StringTable.Get(106))));
                // Selects the single node found by formatting the id into the table path, then
                // that node's matching children. A missing node or attribute raises an exception
                // that the catch block logs and rethrows.
                XmlNodeList nodes = doc.SelectSingleNode(string.Format(StringTable.Get(16210), _id)).SelectNodes(StringTable.Get(18146));

                for (int i = 0; i < nodes.Count; i++)
                {
                    string id = nodes.Item(i).Attributes[StringTable.Get(9418)].Value.Trim();
                    string enable = nodes.Item(i).Attributes[StringTable.Get(9426)].Value.Trim();
                    string weight = nodes.Item(i).Attributes[StringTable.Get(9442)].Value.Trim();
                    string bindtype = nodes.Item(i).Attributes[StringTable.Get(18246)].Value.Trim();
                    string service = nodes.Item(i).Attributes[StringTable.Get(18266)].Value.Trim();

                    ServiceEntry es = new ServiceEntry();
                    es.Id = id;
                    // bool.Parse and int.Parse throw on text that is not a boolean or an integer,
                    // and that exception also ends up in the catch block.
                    es.Enable = bool.Parse(enable);
                    es.Weight = int.Parse(weight);
                    es.BindType = bindtype;
                    es.Address = service;

                    // Disabled entries are parsed but dropped, so every later computation sees
                    // only enabled services.
                    if (es.Enable)
                    {
                        list.Add(es);
                    }
                }
            }
            catch (Exception e)
            {
                new DorleRen.Framework.ErrorManage.Error().PrintError(Convert.ToInt32(ErrorNumber.LoadBalanceConfig).ToString(), e);
                throw new Exception(e.Message, e);
            }

            // This check sits outside the try, so an id with no enabled entries throws without
            // going through PrintError.
            if (list.Count == 0)
                throw new Exception(string.Format(StringTable.Get(18284), _id));

            return list;
        }

        /// <summary>
        /// 取Weight list
        /// </summary>
        /// <param name="serviceList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<int> serviceGetWeight(List<ServiceEntry> serviceList)
        {
            List<int> serweight = new List<int>();

            foreach (ServiceEntry servobj in serviceList)
            {
                serweight.Add(servobj.Weight);
            }

            return serweight;
        }

        /// <summary>
        /// 求 serivce weight 最大值
        /// </summary>
        /// <param name="serweight"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int serviceGetLCM(List<int> serweight)
        {
            // Despite the method name, this returns the largest weight; for weights 3, 5 and 2 the
            // result is 5.
            int max = 0;
            foreach (int weight in serweight)
            {
                if (max < weight)
                    max = weight;
            }

            return max;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private int serviceGetGCD(List<int> serweight)
        {
            // Sorting ascending puts the smallest weight at index 0, which is the upper bound for
            // any common divisor.
            serweight.Sort(new AscendingIntComparer());
            int max = serweight[0];
            int gcd = 1;

            // Tests every i from 1 up to the smallest weight and keeps the last one that divides
            // all weights. For 4, 6 and 8, i=1 and 2 pass while 3 and 4 fail, giving 2. If the
            // smallest weight is 0 or negative, the loop never runs and the result stays 1.
            for (int i = 1; i <= max; i++)
            {
                bool flag = true;

                foreach (int weight in serweight)
                {
                    if ((weight % i) != 0)
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                    gcd = i;
            }

            return gcd;
        }

        /// <summary>
        /// 數字由小到大排序
        /// </summary>
        private class AscendingIntComparer : IComparer<int>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int Compare(int x, int y)
            {
                // The sign of x - y puts smaller numbers first.
                return x - y;
            }
        }
    }
}
