using DatabaseBalancing;
using Databases;
using System.Collections.Generic;

namespace DatabaseSelection
{
    internal sealed class DatabaseSelector
    {
        #region Private Member
        private DatabaseCluster _databaseList;
        private static Dictionary<string, object> _lockObjectList = new Dictionary<string, object>();
        private static Dictionary<string, int> _databaseIdAndCurrentIndexList = new Dictionary<string, int>();
        private static Dictionary<string, int> _databaseIdAndCurrentWeightList = new Dictionary<string, int>();
        #endregion

        #region Public Method
        /// <summary>
        /// Entries are only added when missing, so a second selector for a known cluster continues
        /// the existing rotation; the index starts at -1 so the first call takes the weight step.
        /// </summary>
        public DatabaseSelector(DatabaseCluster cluster)
        {
            this._databaseList = cluster;
            lock (_lockObjectList)
            {
                if (!_lockObjectList.ContainsKey(cluster.Id))
                {
                    _lockObjectList.Add(cluster.Id, new object());
                    _databaseIdAndCurrentIndexList.Add(cluster.Id, -1);
                    _databaseIdAndCurrentWeightList.Add(cluster.Id, 0);
                }
            }
        }

        public DatabaseEntry GetNextDatabase()
        {
            DatabaseEntry result;
            // The rotation maps are shared by every cluster and a new cluster's selector adds to
            // them, so each selection runs under the same lock as the constructor.
            lock (_lockObjectList)
            {
                // A null from doBalance, which happens when the maximum weight is 0, falls back to
                // the first database.
                result = this.doBalance() ?? this._databaseList.EnableDatabaseList[0];
            }
            return result;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// 分配運算式
        /// </summary>
        private DatabaseEntry doBalance()
        {
            string id = this._databaseList.Id;
            while (true)
            {
                // Index and current weight are kept per cluster id in static dictionaries, so
                // every selector for a cluster shares one rotation. Both keys must already exist.
                _databaseIdAndCurrentIndexList[id] = (_databaseIdAndCurrentIndexList[id] + 1) % this._databaseList.EnableDatabaseList.Count;
                if (_databaseIdAndCurrentIndexList[id] == 0)
                {
                    // After each full pass the threshold drops by the divisor and wraps back to
                    // the maximum. Weights 3 and 1 with divisor 1 give the order A, A, A, B.
                    _databaseIdAndCurrentWeightList[id] = _databaseIdAndCurrentWeightList[id] - this._databaseList.DatabaseWeightGCD;
                    if (_databaseIdAndCurrentWeightList[id] <= 0)
                    {
                        _databaseIdAndCurrentWeightList[id] = this._databaseList.MaxDatabaseWeight;
                        if (_databaseIdAndCurrentWeightList[id] == 0)
                        {
                            return null;
                        }
                    }
                }
                // Only databases whose weight reaches the current threshold are picked, so heavier
                // ones are chosen on more passes.
                if (this._databaseList.EnableDatabaseList[_databaseIdAndCurrentIndexList[id]].Weight >= _databaseIdAndCurrentWeightList[id])
                {
                    return this._databaseList.EnableDatabaseList[_databaseIdAndCurrentIndexList[id]];
                }
            }
        }

        static DatabaseSelector()
        {
        }
        #endregion
    }
}
