using System;
using System.Base;
using System.Collections.Generic;
using System.Data;
using Dispatch;
using QueryEngineCore;
using Resources;
namespace OdbcQueryEngine
{
    #region QueryEngine.Engines
    /// <summary>
    /// Class for Odbc Engine Operations
    /// </summary>
    sealed partial class OdbcDatabase : DatabaseEngineBase
    {
        /// <summary>
        /// To perform query. If context is transaction then this method carries out transactional activity 
        /// Or else commands are executed without transaction
        /// </summary>
        /// <param name="Type">A <see cref="CommandType"/> </param>
        /// <param name="Query">Query as <see cref="string"/></param>
        /// <param name="Params">Arrray of command parameters</param>
        /// <returns><see cref="IEnumerable{T}"/> </returns>
        protected override IEnumerable<T> ExecuteEnumerable<T>(CommandType Type, string Query, params IDataParameter[] Params)
        {
            // Only Text and StoredProcedure commands are traced, each with its own resource key;
            // other types run untraced.
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14154));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14184));

            // Runs after the type-specific trace and before dispatch, matching the order in the
            // other executors.
            ApplicationContext.HashObjectMap(4);
            // The sequence may be produced lazily, in which case enumerating it after commit or
            // rollback meets a closed connection.
            if (trSource == null)
                return CommandDispatcher.ExecuteQueryAsEnumerable<T>(cnSource, Type, Query, Params);
            return CommandDispatcher.ExecuteQueryAsEnumerable<T>(trSource, Type, Query, Params);
        }

        /// <summary>
        /// To perform query. If context is transaction then this method carries out transactional activity 
        /// Or else commands are executed without transaction
        /// </summary>
        /// <param name="Type">A <see cref="CommandType"/> </param>
        /// <param name="Query">Query as <see cref="string"/></param>
        /// <param name="Params">Arrray of command parameters</param>
        /// <returns><see cref="int"/> </returns>
        protected override int ExecuteEnumerable(CommandType Type, string Query, params IDataParameter[] Params)
        {
            // This overload is generic-free and returns an int from the non-query path, unlike the
            // typed overload above.
            if (Type == CommandType.Text)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14212));
            if (Type == CommandType.StoredProcedure)
                ApplicationContext.PlatformCulture(ResourceStrings.GetString(13716), ResourceStrings.GetString(14258), ApplicationContext.TypeId.Method, ResourceStrings.GetString(14236));

            ApplicationContext.HashObjectMap(4);
            // Runs on the transaction when one is open, so the affected rows are undone by a later
            // rollback.
            if (trSource == null)
                return CommandDispatcher.ExecuteQueryAsNonQuery(cnSource, Type, Query, Params);
            return CommandDispatcher.ExecuteQueryAsNonQuery(trSource, Type, Query, Params);
        }
    }
    #endregion
}
