/*
 * Builds, for one configuration id, the list of enabled database entries and the weight figures
 * used to choose among them. The constructor runs the steps in order. LoadDatabaseList parses the
 * XML and keeps only the enabled entries. GetDatabaseWeights copies their weights, and
 * GetMaxWeight and GetWeightGcd reduce that copy. Every value is computed once and exposed through
 * read-only properties, and nothing in this class changes them afterwards.
 */
using System;
using System.Xml;
using lCGWHPPFE8dXI7DPW3r;
using System.Collections.Generic;
using DorleRen.Framework.QueryEngine;
using IthEQOE2RAxRwyQCpS;
using WGGIlb6EwMYma16gT1;
using DorleRen.Framework.ErrorManage;
using CcYookeqecTM1TEarg;

namespace DatabaseBalancing
{
    sealed class DatabaseLoadBalancer
    {
        private string id;
        private List<DatabaseConfig> enableDatabaseList;
        /// <summary>
        /// Holds the weights in the same order as enableDatabaseList only until GetWeightGcd sorts
        /// this list in place during construction. After that it is in ascending order.
        /// </summary>
        private List<int> databaseWeights;

        private int maxDatabaseWeight;
        private int databaseWeightGcd;

        public DatabaseLoadBalancer(string id)
        {
            this.id = id;
            enableDatabaseList = LoadDatabaseList();
            databaseWeights = GetDatabaseWeights(enableDatabaseList);
            maxDatabaseWeight = GetMaxWeight(databaseWeights);
            databaseWeightGcd = GetWeightGcd(databaseWeights);
        }

        public string Id
        {
            get { return id; }
        }

        public List<DatabaseConfig> EnableDatabaseList
        {
            get { return enableDatabaseList; }
        }

        public int MaxDatabaseWeight
        {
            get { return maxDatabaseWeight; }
        }

        public int DatabaseWeightGCD
        {
            get { return databaseWeightGcd; }
        }

        private List<DatabaseConfig> LoadDatabaseList()
        {
            List<DatabaseConfig> databaseList = new List<DatabaseConfig>();

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                // The XML text comes from a resource string passed through
                // TextEncodingHelper.qQAtwqnjs and then Xqv1e4whr. XmlResolver is null, so no
                // external resources are fetched while loading.
                xmlDocument.LoadXml(TextEncodingHelper.Xqv1e4whr(TextEncodingHelper.qQAtwqnjs(ResourceStrings.rpOt6qHKYo(106))));
                // The id is formatted into the path that selects its node, and then that node's
                // database children are selected. If no node matches, SelectSingleNode returns
                // null and the SelectNodes call throws, which the catch below logs.
                XmlNodeList databaseNodes = xmlDocument.SelectSingleNode(string.Format(ResourceStrings.rpOt6qHKYo(9152), id)).SelectNodes(ResourceStrings.rpOt6qHKYo(9278));

                for (int index = 0; index < databaseNodes.Count; index++)
                {
                    // A missing attribute makes the indexer return null, so .Value throws. All
                    // five attributes are therefore required, even on disabled entries.
                    string databaseId = databaseNodes.Item(index).Attributes[ResourceStrings.rpOt6qHKYo(9380)].Value.Trim();
                    string enable = databaseNodes.Item(index).Attributes[ResourceStrings.rpOt6qHKYo(9388)].Value.Trim();
                    string weight = databaseNodes.Item(index).Attributes[ResourceStrings.rpOt6qHKYo(9404)].Value.Trim();
                    string databaseType = databaseNodes.Item(index).Attributes[ResourceStrings.rpOt6qHKYo(42)].Value.Trim();
                    string connectionString = databaseNodes.Item(index).Attributes[ResourceStrings.rpOt6qHKYo(70)].Value.Trim();

                    DatabaseConfig databaseConfig = new DatabaseConfig();
                    databaseConfig.Id = databaseId;
                    // Bad values make bool.Parse, int.Parse or Enum.Parse throw. Only entries
                    // whose Enable value is true are kept. The type name is matched ignoring case.
                    databaseConfig.Enable = bool.Parse(enable);
                    databaseConfig.Weight = int.Parse(weight);
                    databaseConfig.DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType, true);
                    databaseConfig.ConnectionString = connectionString;

                    if (databaseConfig.Enable)
                    {
                        databaseList.Add(databaseConfig);
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure anywhere in parsing is logged with the DatabaseConfigError code. It is
                // then rethrown as a new exception with the same message and the original as its
                // inner exception.
                new Error().PrintError(Convert.ToInt32(ErrorCodes.ErrorCode.DatabaseConfigError).ToString(), exception);

                throw new Exception(exception.Message, exception);
            }


            // This check sits outside the try, so the no-enabled-entries exception is not logged
            // by the catch above.
            if (databaseList.Count == 0)
            {
                throw new Exception(string.Format(ResourceStrings.rpOt6qHKYo(9420), id));
            }

            return databaseList;
        }

        private List<int> GetDatabaseWeights(List<DatabaseConfig> databaseList)
        {
            List<int> weights = new List<int>();

            foreach (DatabaseConfig databaseConfig in databaseList)
            {
                weights.Add(databaseConfig.Weight);
            }

            return weights;
        }

        class AscendingIntComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return x - y;
            }
        }

        private int GetMaxWeight(List<int> weights)
        {
            // Because the search starts at 0, a list with no positive weight yields 0.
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

        private int GetWeightGcd(List<int> weights)
        {
            // This sorts the caller's list, which is the databaseWeights field, so the smallest
            // weight comes first.
            weights.Sort(new AscendingIntComparer());

            // LoadDatabaseList has already thrown if no entry is enabled, so the list has at least
            // one element here.
            int minWeight = weights[0];
            int gcd = 1;

            // Tries each candidate from 1 up to the smallest weight and keeps the last one that
            // divides every weight. For weights 4, 6 and 8, the values 1 and 2 divide all of them,
            // but 3 and 4 do not, so the result is 2. If the smallest weight is 0 or less, the
            // loop never runs and the result stays 1.
            for (int i = 1; i <= minWeight; i++)
            {
                Boolean dividesAll = true;

                foreach (int weight in weights)
                {
                    if (weight % i != 0)
                    {
                        dividesAll = false;
                        break;
                    }
                }

                if (dividesAll)
                {
                    gcd = i;
                }
            }

            return gcd;
        }
    }
}
