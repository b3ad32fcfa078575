/*
 * Builds, for one connection-string id, the pool of enabled database entries read from a cached
 * XML settings file, together with the largest weight and the greatest common divisor of their
 * weights. The constructor runs the steps in a fixed order: load and filter entries, copy out
 * their weights, take the maximum, then the GCD, each step using the previous result. A missing,
 * malformed or fully disabled configuration raises an exception instead of yielding an empty pool.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.QueryEngine;
using nTNer3GaSk6PQnQlWM;

using ConfigCache;
using StringResources;

namespace DatabaseBalancing {
    /// <summary>
    /// All state is set once in the constructor and only read afterwards through the getters.
    /// </summary>
    internal sealed class DatabaseWeightPool {
        #region 멤버 변수
        //연결 문자열 Id
        string queryStringId;
        //각 Database 정보를 담고 있음
        List<DatabaseEntry> enableDatabaseList;
        //Database별 가중치 리스트
        List<int> maxDatabaseWeightList;
        #endregion

        #region Constructor
        /// <summary>
        /// 연결 문자열 Id별 연결 문자열 정보와, 최대 가중치, 가중치 최대공약수를 관리하는 생성자
        /// </summary>
        /// <param name="queryStringId">연결 문자열 Id</param>
        public DatabaseWeightPool(string queryStringId) {
            this.queryStringId = queryStringId;
            this.enableDatabaseList = getEnableDatabaseList();
            this.maxDatabaseWeightList = convertMaxDatabaseWeightList(this.enableDatabaseList);
            MaxDatabaseWeight = getMaxValue(this.maxDatabaseWeightList);
            // getGCD sorts maxDatabaseWeightList in place, so after construction that field is in
            // ascending order while EnableDatabaseList keeps the order of the XML file.
            DatabaseWeightGCD = getGCD(this.maxDatabaseWeightList);
        }
        #endregion

        #region Getter
        /// <summary>
        /// 연결 문자열 Id 반환
        /// </summary>
        public string PoolId { get { return this.queryStringId; } }

        /// <summary>
        /// 연결 문자열 연결 가능한 데이터베이스 리스트 반환
        /// </summary>
        public List<DatabaseEntry> EnableDatabaseList { get { return this.enableDatabaseList; } }

        /// <summary>
        /// 연결 문자열 Id별 최대 가중치 반환
        /// </summary>
        public int MaxDatabaseWeight { get; private set; }

        /// <summary>
        /// 연결 문자열 Id별 가중치 최대공약수 반환
        /// </summary>
        public int DatabaseWeightGCD { get; private set; }
        #endregion

        //각 Database 정보를 담은 리스트를 가져옴
        #region GetEnableDatabaseList
        /// <summary>
        /// 연결 문자열 Id별 각각의 Database 정보를 담은 리스트 반환
        /// </summary>
        /// <returns>연결 문자열 Id별 각각의 Database 정보를 담은 리스트</returns>
        private List<DatabaseEntry> getEnableDatabaseList() {
            List<DatabaseEntry> tempEnableDatabaseList = new List<DatabaseEntry>();
            XmlDocument connectionStringXmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the document are not
            // fetched while loading.
            connectionStringXmlDocument.XmlResolver = null;

            try {
                connectionStringXmlDocument.LoadXml(SettingsLoader.ReadCachedFile(SettingsLoader.ResolveSetting(Resources.tiDHbGOnjg(536))));
                // The id is formatted into the node path, so an unknown id makes SelectSingleNode
                // return null and the chained SelectNodes call throws, which the catch below
                // handles.
                XmlNodeList databaseNodeList = connectionStringXmlDocument.SelectSingleNode(String.Format(Convert.ToString("_z3UKLu0wQZQJ_\b2mQ-AIW4KHg-"), queryStringId)).SelectNodes(Convert.ToString("i~r~v\u0003g~q"));
                for (int index = 0; index < databaseNodeList.Count; index++)
                {
                    // Every attribute is required; if one is absent the indexer returns null and
                    // reading Value throws.
                    string databaseId = databaseNodeList.Item(index).Attributes[Convert.ToString("aXd")].Value.Trim();
                    string databaseEnable = databaseNodeList.Item(index).Attributes[Convert.ToString("p\"v\u007f]prd")].Value.Trim();
                    string databaseWeight = databaseNodeList.Item(index).Attributes[Convert.ToString("NA]Gl}d\u007f")].Value.Trim();
                    string databaseType = databaseNodeList.Item(index).Attributes[Convert.ToString("Y63o{:j")].Value.Trim();
                    string connectionString = databaseNodeList.Item(index).Attributes[Convert.ToString("4\u0004xF\u0001&ZxF\u0001&xD|C")].Value.Trim();

                    DatabaseEntry tempEnableDatabase = new DatabaseEntry();
                    tempEnableDatabase.Id = databaseId;
                    // Boolean.Parse and Int32.Parse throw on text they cannot read, so one bad
                    // entry aborts the whole load.
                    tempEnableDatabase.Enable = Boolean.Parse(databaseEnable);
                    tempEnableDatabase.Weight = Int32.Parse(databaseWeight);
                    // The enum name is matched ignoring case.
                    tempEnableDatabase.DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), databaseType, true);
                    tempEnableDatabase.ConnectionString = connectionString;

                    // Disabled entries are still fully parsed, so they must be well-formed even
                    // though they are dropped.
                    if (tempEnableDatabase.Enable) tempEnableDatabaseList.Add(tempEnableDatabase);
                }
            }
            catch (Exception exception) {
                new Error().PrintError(Convert.ToInt32(ErrorCodes.ErrorCode.DatabaseConfigError).ToString(), exception);
                // The original exception is kept as the inner exception after the error has been
                // logged with the configuration error code.
                throw new Exception(exception.Message, exception);
            }

            //queryStringId와 database가 하나도 없다면
            if(tempEnableDatabaseList.Count == 0) {
                // This check sits outside the try, so this exception is not logged by the catch
                // above.
                throw new Exception(String.Format(Convert.ToString("-z\u0005\u0005\u0001\u0007\u0011\u0004\u00184\u001b9;F弚d旑莍寎氏O朂D\u0011\u0018氻觘欔欔昮|弚d旑莍寎氏O朂y}\r\u0004E幜"), queryStringId));
            }

            return tempEnableDatabaseList;
        }
        #endregion

        //최대 가중치, 가중치 최대공약수를 구하려고 가중치만 담은 리스트를 만듬
        #region convertMaxDatabaseWeightList
        private List<int> convertMaxDatabaseWeightList(List<DatabaseEntry> databaseList) {
            List<int> maxDatabaseWeightList = new List<int>();
            foreach(DatabaseEntry database in databaseList) {
                maxDatabaseWeightList.Add(database.Weight);
            }

            return maxDatabaseWeightList;
        }
        #endregion

        //각 Database가 가진 최대 가중치를 구함
        #region getMaxValue
        private int getMaxValue(List<int> maxDatabaseWeightList) {
            // Starting from 0 means a list whose weights are all zero or negative yields 0.
            int maxWeight = 0;
            foreach(int maxDatabaseWeight in maxDatabaseWeightList) {
                if (maxWeight >= maxDatabaseWeight) continue;
                maxWeight = maxDatabaseWeight;
            }

            return maxWeight;
        }
        #endregion

        //각 Database가 가진 가중치의 최대공약수를 구함
        #region getGCD
        private int getGCD(List<int> maxDatabaseWeight) {
            maxDatabaseWeight.Sort(new IntAscendingComparer());
            // The list is never empty here because getEnableDatabaseList throws when no entry is
            // enabled.
            int getSmallestWeight = maxDatabaseWeight[0];

            int maxCommonDivisor = 1;

            // Trial division by every candidate up to the smallest weight; with weights 4, 6, 8
            // the candidates 1 and 2 divide all of them, 3 and 4 do not, giving 2. If the smallest
            // weight is zero or negative the loop never runs and the result stays 1.
            for(int index = 1; index <= getSmallestWeight; index++) {
                bool isDivide = true;

                foreach(int weight in maxDatabaseWeight) {
                    if (weight % index == 0) continue;
                    isDivide = false;

                    break;
                }

                // Candidates rise, so the last one that divides every weight is the largest common
                // divisor.
                if (isDivide) maxCommonDivisor = index;
            }

            //가중치 최대 공약수 반환
            return maxCommonDivisor;
        }

        private class IntAscendingComparer : IComparer<int> {
            #region Compare
            public int Compare(int x, int y) {
                return x - y;
            }
            #endregion
        }
        #endregion
    }
}
