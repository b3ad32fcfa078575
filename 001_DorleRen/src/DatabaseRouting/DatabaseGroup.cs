/*
 * Holds one routing group's enabled databases and the weight figures that the weighted selector
 * reads. LoadDatabaseList parses the group's entries from an XML configuration document and keeps
 * the enabled ones. GetWeights, GetMaxWeight and GetGreatestCommonDivisor derive the values
 * exposed as MaxDatabaseWeight and DatabaseWeightGCD. The nested comparer supplies the ascending
 * sort that the divisor search depends on.
 */
namespace DatabaseRouting
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using DorleRen.Framework.ErrorManage;

    sealed partial class DatabaseGroup
    {

        #region Fields

        string id;

        List<DatabaseEntry> enableDatabaseList;

        List<int> databaseWeights;

        int maxDatabaseWeight;

        int databaseWeightGCD;

        #endregion



        #region Properties

        public string Id => id;

        public List<DatabaseEntry> EnableDatabaseList => enableDatabaseList;

        public int MaxDatabaseWeight => maxDatabaseWeight;

        public int DatabaseWeightGCD => databaseWeightGCD;

        #endregion



        #region Methods

        /// <summary>
        /// Reads this group's database entries from the configuration document; only the enabled
        /// entries are returned. Any parse failure is logged and rethrown, and an empty
        /// result also throws, so callers never get an empty list.
        /// </summary>
        List<DatabaseEntry> LoadDatabaseList()
        {
            List<DatabaseEntry> databaseList = new List<DatabaseEntry>();

            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver set, external references in the document, such as DTDs or
                // external entities, are not fetched.
                document.XmlResolver = null;
                document
                    .LoadXml(TextHelper.DecodeText(TextHelper.ReadConfigText(ResourceStrings.GetString(106))));
                // The group id is formatted into the query for the group's node. If no node
                // matches, SelectSingleNode returns null, and the chained SelectNodes throws a
                // NullReferenceException that the catch logs and rethrows.
                XmlNodeList databaseNodes = document
                    .SelectSingleNode(string.Format(
                        ResourceStrings.GetString(9190),
                        id)).SelectNodes(ResourceStrings.GetString(9316));
                for (int index = 0; index < databaseNodes.Count; index++)
                {
                    // A missing attribute makes the indexer return null, and the following .Value
                    // throws, ending the whole load.
                    string databaseId = databaseNodes.Item(index)
                        .Attributes[ResourceStrings.GetString(9418)].Value.Trim();
                    string enable = databaseNodes.Item(index)
                        .Attributes[ResourceStrings.GetString(9426)].Value.Trim();
                    string weight = databaseNodes.Item(index)
                        .Attributes[ResourceStrings.GetString(9442)].Value.Trim();
                    string databaseType = databaseNodes.Item(index)
                        .Attributes[ResourceStrings.GetString(42)].Value.Trim();
                    string connectionString = databaseNodes.Item(index)
                        .Attributes[ResourceStrings.GetString(70)].Value.Trim();

                    DatabaseEntry entry = new DatabaseEntry();

                    entry.Id = databaseId;
                    // Every entry is fully parsed before the Enable check, so a malformed disabled
                    // entry still aborts the load. bool.Parse ignores case, and Enum.Parse is told
                    // to ignore case as well.
                    entry.Enable = bool.Parse(
                        enable);
                    entry.Weight = int.Parse(weight);
                    entry.DatabaseType = (DorleRen.Framework.QueryEngine.DatabaseType)Enum.Parse(
                        typeof(DorleRen.Framework.QueryEngine.DatabaseType),
                        databaseType,
                        true);
                    entry.ConnectionString = connectionString;

                    if (entry.Enable)
                    {
                        databaseList.Add(entry);
                    }
                }
            }
            catch (Exception ex)
            {
                new Error().PrintError(Convert.ToInt32(ErrorCodes.ErrorCode
                    .DatabaseConfigError).ToString(), ex);
                // The wrapper keeps the original message and carries the original exception as
                // InnerException.
                throw new Exception(ex.Message, ex);
            }

            // This check sits outside the try, so an empty result throws without being logged
            // through PrintError.
            if (databaseList.Count == 0)
            {
                throw new Exception(string.Format(
                    ResourceStrings.GetString(9458),
                    id));
            }

            return databaseList;
        }

        /// <summary>
        /// Builds a new list in entry order, so the divisor search can sort it without reordering
        /// the entries themselves.
        /// </summary>
        List<int> GetWeights(List<DatabaseEntry> databases)
        {
            List<int> weights = new List<int>();

            foreach (DatabaseEntry s in databases)
            {
                weights.Add(s.Weight);
            }

            return weights;
        }

        /// <summary>
        /// Starts from 0, so an empty list or all non-positive weights give 0, which sends the
        /// selector to its fallback entry. For 3, 5, 1 it returns 5.
        /// </summary>
        int GetMaxWeight(List<int> weights)
        {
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

        /// <summary>
        /// Brute-force search: the smallest weight bounds the candidates, and the last candidate
        /// dividing every weight wins. For 6, 4, 2 the sorted list is 2, 4, 6, and candidates 1 and
        /// 2 both divide all three, so 2 is returned. Sort reorders the caller's list in place. An
        /// empty list makes weights[0] throw ArgumentOutOfRangeException, and a smallest weight of
        /// 0 or less skips the loop and returns 1.
        /// </summary>
        int GetGreatestCommonDivisor(
            List<int> weights)
        {
            weights.Sort(new DatabaseGroup.AscendingIntComparer());

            int smallestWeight = weights[0];

            int divisor = 1;

            for (int candidate = 1; candidate <= smallestWeight; candidate++)
            {
                bool dividesAll = true;

                foreach (int weight in weights)
                {
                    if (weight % candidate != 0)
                    {
                        dividesAll = false;
                        break;
                    }
                }

                if (dividesAll)
                {
                    divisor = candidate;
                }
            }

            return divisor;
        }

        internal static void RunDefaultAction()
        {
            ProviderBootstrap.Initialize();
        }

        #endregion



        #region NestedType

        private partial class AscendingIntComparer
            : IComparer<int>
        {
            #region Methods

            /// <summary>
            /// Subtraction gives a negative result when x is smaller, so the sort is ascending and
            /// the smallest weight ends up at index 0.
            /// </summary>
            public int Compare(int x, int y)
            {
                return x - y;
            }

            public AscendingIntComparer()
            {
                RunNoOp();
                InitializeInstance(this);
            }

            internal static void RunNoOp()
            {
                ProviderBootstrap.Initialize();
            }
            #endregion

        }

        #endregion

    }
}
