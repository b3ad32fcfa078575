/*
 * Reads the enabled databases of one load-balance cluster from an XML config and precomputes the
 * largest weight and the greatest common divisor of their weights. The constructor runs these
 * steps in a fixed order, each feeding the next: load the list, copy its weights, take the
 * maximum, then the GCD. Loading throws when the cluster is missing, an entry is malformed or no
 * entry is enabled. DatabaseSelector reads the list, the maximum and the GCD to rotate through
 * entries in proportion to their weights.
 */
using Databases;
using DorleRen.Framework.ErrorManage;
using PathUtilities;
using System;
using System.Collections.Generic;
using System.Xml;

namespace DatabaseBalancing
{
    internal sealed class DatabaseCluster
    {
        /// <summary>
        /// Orders weights ascending by returning their difference, e.g. Compare(3, 5) gives -2 so 3
        /// sorts first.
        /// </summary>
        private class WeightComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return x - y;
            }
        }

        public DatabaseCluster(string clusterId)
        {
            this._clusterId = clusterId;
            this._databaseList = this.getDatabases();
            this._databaseWeightSet = this.getDatabaseWeightSet(this._databaseList);
            this._maxDatabaseWeight = this.getMaxDatabaseWeight(this._databaseWeightSet);
            this._databaseWeightGCD = this.getDatabaseWeightGCD(this._databaseWeightSet);
        }

        /// <summary>
        /// Load Balance Cluster Unique Id
        /// </summary>
        public string Id
        {
            get
            {
                return this._clusterId;
            }
        }

        /// <summary>
        /// Available Database List For This Cluster
        /// </summary>
        public List<DatabaseEntry> EnableDatabaseList
        {
            get
            {
                return this._databaseList;
            }
        }

        /// <summary>
        /// Max Database Weight Value Int This Cluster
        /// </summary>
        public int MaxDatabaseWeight
        {
            get
            {
                return this._maxDatabaseWeight;
            }
        }

        /// <summary>
        /// Database Weight Greatest Common Divisor Value
        /// </summary>
        public int DatabaseWeightGCD
        {
            get
            {
                return this._databaseWeightGCD;
            }
        }

        /// <summary>
        /// 取得可用資料庫群集
        /// </summary>
        /// <returns></returns>
        private List<DatabaseEntry> getDatabases()
        {
            List<DatabaseEntry> result = new List<DatabaseEntry>();
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external resources that the XML may
                // reference.
                doc.XmlResolver = null;
                // The config path comes from a resource string, is resolved to a file path and is
                // read through the ConfigLoader cache.
                doc.LoadXml(ConfigLoader.ReadCachedFile(ConfigLoader.ResolveFilePath(Resources.ResourceStrings.GetString(106))));
                // Picks the Cluster element whose Id matches, then its Database children; with no
                // matching Cluster, SelectSingleNode returns null and the chained call throws into
                // the catch below.
                XmlNodeList nodeList = doc.SelectSingleNode(string.Format("/root/Cluster[@Id='{0}']", this._clusterId)).SelectNodes("Database");
                for (int i = 0; i < nodeList.Count; i++)
                {
                    // Each Database element needs all five attributes; a missing one makes reading
                    // Value throw.
                    string id = nodeList.Item(i).Attributes["Id"].Value.Trim();
                    string enable = nodeList.Item(i).Attributes["Enable"].Value.Trim();
                    string weight = nodeList.Item(i).Attributes["Weight"].Value.Trim();
                    string databaseType = nodeList.Item(i).Attributes["DatabaseType"].Value.Trim();
                    string connectionString = nodeList.Item(i).Attributes["ConnectionString"].Value.Trim();
                    DatabaseEntry balanceDatabase = new DatabaseEntry();
                    balanceDatabase.Id = id;
                    // Only entries marked as enabled are kept, so disabled databases take no part
                    // in selection.
                    balanceDatabase.Enable = bool.Parse(enable);
                    // Weight must be an integer string; int.Parse throws on anything else,
                    // including an empty value.
                    balanceDatabase.Weight = int.Parse(weight);
                    // The type name is matched against the DatabaseType enum names ignoring case;
                    // an unknown name throws.
                    balanceDatabase.DatabaseType = (DorleRen.Framework.QueryEngine.DatabaseType)Enum.Parse(typeof(DorleRen.Framework.QueryEngine.DatabaseType), databaseType, true);
                    balanceDatabase.ConnectionString = connectionString;
                    if (balanceDatabase.Enable)
                    {
                        result.Add(balanceDatabase);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse and lookup failures are logged under the DatabaseConfigError code, then
                // rethrown wrapped with the same message.
                DorleRen.Framework.ErrorManage.Error error = new DorleRen.Framework.ErrorManage.Error();
                error.PrintError(Convert.ToInt32(ErrorCodes.ErrorCode.DatabaseConfigError).ToString(), ex);
                throw new Exception(ex.Message, ex);
            }

            // If Not Any DataBase Then . Throw Exception 
            if (result.Count == 0)
            {
                // A non-empty list is what getDatabaseWeightGCD's read of the first weight and the
                // selector's fallback to index 0 rely on.
                throw new Exception(string.Format("Unable Reader ClusterId : [{0}] Check Mapping XML File ", this._clusterId));
            }
            return result;
        }

        /// <summary>
        /// 取得屬於這個叢集的資料庫群集可用權重集合
        /// </summary>
        /// <param name="balanceDatabaseList">資料庫群集分配清單</param>
        /// <returns></returns>
        private List<int> getDatabaseWeightSet(List<DatabaseEntry> balanceDatabaseList)
        {
            List<int> result = new List<int>();
            foreach (DatabaseEntry data in balanceDatabaseList)
            {
                result.Add(data.Weight);
            }
            return result;
        }

        /// <summary>
        /// 取得可用群集裡的權重最大值
        /// </summary>
        /// <param name="databaseWeightSet">資料庫群集權重集合</param>
        /// <returns></returns>
        private int getMaxDatabaseWeight(List<int> databaseWeightSet)
        {
            // Starting from 0 makes the result 0 if no weight is positive, and the selector then
            // falls back to its first entry. Example: weights {3, 5, 2} give 5.
            int result = 0;
            foreach (int data in databaseWeightSet)
            {
                result = result < data ? data : result;
            }
            return result;
        }

        /// <summary>
        /// 取得可用群集裡的權重最大公因數
        /// </summary>
        /// <param name="databaseWeightSet">資料庫群集權重集合</param>
        /// <returns></returns>
        private int getDatabaseWeightGCD(List<int> databaseWeightSet)
        {
            // Sorting is in place, so the stored weight list stays ascending after construction
            // and no longer matches database order.
            databaseWeightSet.Sort(new WeightComparer());
            int minWeight = databaseWeightSet[0];
            int result = 1;
            // Trial division: each i up to the smallest weight, which bounds any common divisor,
            // is kept if it divides every weight, so the last one kept is the GCD. Example: {4, 6,
            // 8} keeps 1 and 2, rejects 3 and 4, giving 2. A smallest weight of 0 or below skips
            // the loop, leaving 1.
            for (int i = 1; i <= minWeight; i++)
            {
                bool flag = true;
                foreach (int data in databaseWeightSet)
                {
                    if (data % i != 0)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag == true)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Load Balance Cluster Unique Id
        /// </summary>
        private string _clusterId;

        /// <summary>
        /// 屬於該群集的可用資料庫集合
        /// </summary>
        private List<DatabaseEntry> _databaseList;

        /// <summary>
        /// 屬於該群集的可用資料庫集合裡的所有資料庫權重集合
        /// </summary>
        private List<int> _databaseWeightSet;

        /// <summary>
        /// 屬於該群集的可用資料庫集合裡的所有資料庫權重最大值
        /// </summary>
        private int _maxDatabaseWeight;

        /// <summary>
        /// 屬於該群集的可用資料庫集合裡的所有資料庫權重群集最大公因數
        /// </summary>
        private int _databaseWeightGCD;
    }
}
