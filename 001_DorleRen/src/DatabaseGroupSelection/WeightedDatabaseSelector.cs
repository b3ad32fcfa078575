/*
 * Picks databases from a group in weighted round-robin order, so each enabled entry is returned in
 * proportion to its weight. The rotation state lives in static dictionaries keyed by group id: a
 * current index and a current weight threshold. Every selector built for the same id therefore
 * shares one rotation. The constructor registers a group once. GetNextDatabase then takes a lock
 * and runs SelectByWeight, which steps the index and lowers the threshold by the group's weight
 * GCD.
 */
namespace DatabaseGroupSelection
{
    using System.Collections.Generic;
    using System.Threading;
    using DatabaseRouting;

    sealed partial class WeightedDatabaseSelector
    {

        #region Fields

        /// <summary>
        /// The group whose EnableDatabaseList, MaxDatabaseWeight and DatabaseWeightGCD drive the
        /// rotation.
        /// </summary>
        DatabaseGroup databaseGroup;

        static Dictionary<string, object> groupLocks;

        /// <summary>
        /// Index of the last returned entry for each group id. It starts at -1, so the first step
        /// lands on index 0.
        /// </summary>
        static Dictionary<string, int> currentIndexes;

        /// <summary>
        /// Threshold an entry's weight must reach to be chosen. It starts at 0, so the first pass
        /// of SelectByWeight resets it to the group's maximum weight.
        /// </summary>
        static Dictionary<string, int> currentWeights;

        #endregion



        #region Constructors

        static WeightedDatabaseSelector()
        {
            RunDefaultAction();

            groupLocks = new Dictionary<string, object>();

            currentIndexes = new Dictionary<string, int>();

            currentWeights = new Dictionary<string, int>();
        }

        public WeightedDatabaseSelector(DatabaseGroup group)
        {
            RunDefaultAction();
            InitializeInstance(this);

            databaseGroup = group;

            // Entries are only added when missing, so a second selector for a known group
            // continues the existing rotation instead of restarting it. The shared maps are
            // filled under the same lock that every selection takes.
            lock (groupLocks)
            {
                if (!groupLocks.TryGetValue((string)GetGroupId(group), out _))
                {
                    groupLocks.Add((string)GetGroupId(group), new object());
                }

                if (!currentIndexes.TryGetValue((string)GetGroupId(group), out _))
                {
                    currentIndexes.Add(group.Id, -1);
                }

                if (!currentWeights.TryGetValue(group.Id, out _))
                {
                    currentWeights.Add((string)GetGroupId(group), 0);
                }
            }
        }

        #endregion



        #region Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DatabaseEntry GetNextDatabase()
        {
            DatabaseEntry selectedDatabase;

            // The rotation maps are shared by every group and a new group's selector adds to
            // them, so every selection takes the one lock that the constructor takes.
            object groupLock = groupLocks;

            // Monitor.Enter with lockTaken lets the finally block release the lock only if it was
            // actually acquired.
            bool lockTaken = false;

            try
            {
                Monitor.Enter(groupLock, ref lockTaken);

                DatabaseEntry nextDatabase = SelectByWeight();

                if (nextDatabase != null)
                {
                    selectedDatabase = nextDatabase;
                }
                else
                {
                    // SelectByWeight returns null when the group's maximum weight is 0, and the
                    // first enabled entry is used instead.
                    selectedDatabase = databaseGroup
                        .EnableDatabaseList[0];
                }
            }
            finally
            {
                if (lockTaken)
                {
                    ExitMonitor(groupLock);
                }
            }

            return selectedDatabase;
        }

        DatabaseEntry SelectByWeight()
        {
            // Each lap over the list lowers the threshold by the GCD and wraps it back to the
            // maximum once it reaches 0 or less. Only entries whose weight reaches the threshold
            // are returned. For weights 4, 2, 2 (maximum 4, GCD 2), successive calls yield indexes
            // 0, 0, 1, 2 and then repeat, a 2:1:1 ratio. An empty list makes the modulo throw
            // DivideByZeroException.
            while (true)
            {
                currentIndexes[(string)GetGroupId(databaseGroup)] = (currentIndexes[(string)GetGroupId(databaseGroup)] + 1) % databaseGroup
                    .EnableDatabaseList.Count;

                if (currentIndexes[databaseGroup.Id] == 0)
                {
                    currentWeights[databaseGroup.Id] = currentWeights[(string)GetGroupId(databaseGroup)] - databaseGroup.DatabaseWeightGCD;

                    if (currentWeights[databaseGroup.Id] <= 0)
                    {
                        currentWeights[databaseGroup
                            .Id] = GetMaxWeight(databaseGroup);

                        // A maximum of 0 means no entry can ever pass the threshold, so returning
                        // null ends the loop instead of spinning forever.
                        if (currentWeights[(string)GetGroupId(databaseGroup)] == 0)
                        {
                            return null;
                        }
                    }
                }

                if (GetWeight(databaseGroup.EnableDatabaseList[currentIndexes[(string)GetGroupId(databaseGroup)]]) >= currentWeights[databaseGroup.Id])
                {
                    return databaseGroup.EnableDatabaseList[currentIndexes[(string)GetGroupId(databaseGroup)]];
                }
            }
        }

        internal static void RunDefaultAction()
        {
            ProviderBootstrap.Initialize();
        }

        /// <summary>
        /// These helpers cast their object argument to the concrete type and throw
        /// InvalidCastException for any other type.
        /// </summary>
        internal static object GetGroupId(object group)
        {
            return ((DatabaseGroup)group).Id;
        }

        internal static void ExitMonitor(object lockObject)
        {
            Monitor.Exit(lockObject);
        }

        internal static int GetMaxWeight(object group)
        {
            return ((DatabaseGroup)group).MaxDatabaseWeight;
        }

        internal static int GetWeight(object database)
        {
            return ((DatabaseEntry)database).Weight;
        }

        #endregion
    }
}
