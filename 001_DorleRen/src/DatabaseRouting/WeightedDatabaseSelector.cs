using System;
using System.Collections.Generic;
using System.Threading;

using nTNer3GaSk6PQnQlWM;
using DatabaseBalancing;

namespace DatabaseRouting {
    internal sealed class WeightedDatabaseSelector {
        //가중치를 계산하기 위한 객체
        private DatabaseWeightPool databaseWeightPool;

        //여러 스레드에서 접근하기 때문에 독립적인 객체가 필요(타입상관 없이 가능하도록 object선언)
        private static Dictionary<string, Object> lockObjectDictionary = new Dictionary<string, Object>();

        //가장 우선 순위로 접근해야할 EnableDatabase를 가리키는 index
        private static Dictionary<string, int> weightListDictionary = new Dictionary<string, int>();

        //연결 문자열 Id별 현재 가중치(최대공약수만큼 줄어들고 최대 가중치로 초기화됨)
        private static Dictionary<string, int> subListDictionary = new Dictionary<string, int>();

        #region Constructor
        static WeightedDatabaseSelector() {
            weightListDictionary = new Dictionary<string, int>();
            subListDictionary = new Dictionary<string, int>();
        }
        #endregion
        
        //가중치에 따라 연결 문자열을 가져옴
        #region NextDatabase
        /// <summary>
        /// 가중치에 따라 연결 문자열을 가져옴
        /// </summary>
        /// <returns>가져온 연결 문자열 정보</returns>
        public DatabaseEntry NextDatabase() {
            Object lockSyncObject;
            //lock문을 수행했는가 확인(true면 수행)
            bool gotLock = false;
            //가중치에 따라 가져온 Database 정보
            DatabaseEntry selectedDatabaseInfo = null;

            // The lock is per pool id, so callers of different ids never wait on each other. The
            // static dictionaries are shared by every selector of the same id.
            lockSyncObject = lockObjectDictionary[databaseWeightPool.PoolId];

            try {
                // The ref flag lets the finally release the monitor only when Enter actually
                // acquired it.
                Monitor.Enter(lockSyncObject, ref gotLock);

                selectedDatabaseInfo = getDatabaseInfoByWeight();

                //가중치로 고르지 못했다면 첫 번째 Database를 사용
                if (selectedDatabaseInfo == null) selectedDatabaseInfo = databaseWeightPool.EnableDatabaseList[0];
            }
            finally {
                //lock문이 수행됐다면
                if (gotLock) {
                    //unlock
                    Monitor.Exit(lockSyncObject);
                }
            }

            return selectedDatabaseInfo;
        }
        #endregion

        //가중치에 따라 다음 Database를 고름(고를 수 없으면 null)
        #region getDatabaseInfoByWeight
        private DatabaseEntry getDatabaseInfoByWeight() {
            // Weighted round robin. The index walks the list, and an entry is returned only when
            // its weight is at least the current weight. For weights A=4 and B=2 (GCD 2, max 4),
            // current weight 4 admits only A, and 2 admits A and B, giving A, A, B per cycle.
            do {
                //가장 우선적으로 접근해야할 EnableDatabase를 가리킴
                weightListDictionary[databaseWeightPool.PoolId] = (weightListDictionary[databaseWeightPool.PoolId] + 1) % databaseWeightPool.EnableDatabaseList.Count;

                //리스트를 한 바퀴 돌았을 때만 현재 가중치를 줄임
                if (weightListDictionary[databaseWeightPool.PoolId] == 0) {
                    // Lowering by the GCD rather than 1 skips current-weight levels at which no
                    // entry's eligibility would change.
                    subListDictionary[databaseWeightPool.PoolId] -= databaseWeightPool.DatabaseWeightGCD;
                    if (subListDictionary[databaseWeightPool.PoolId] <= 0) {
                        //현재 가중치를 최대 가중치로 초기화시켜줌
                        subListDictionary[databaseWeightPool.PoolId] = databaseWeightPool.MaxDatabaseWeight;

                        // A zero maximum means no entry can ever satisfy the loop condition.
                        // Returning null here avoids spinning forever, and the caller falls back
                        // to the first entry.
                        if (subListDictionary[databaseWeightPool.PoolId] == 0) return null;
                    }
                }

            } while (databaseWeightPool.EnableDatabaseList[weightListDictionary[databaseWeightPool.PoolId]].Weight < subListDictionary[databaseWeightPool.PoolId]);

            return databaseWeightPool.EnableDatabaseList[weightListDictionary[databaseWeightPool.PoolId]];
        }
        #endregion
    }
}
