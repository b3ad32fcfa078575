/*
 * Gives global code the error logger and utilities, plus data access, either the default or one
 * built from a database type and connection string.
 */
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;
using DorleRen.Framework.QueryEngine;

namespace DorleRen.Framework
{
    public interface IGlobalPowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
        IDataAccess GetIDataAccess();
        IDataAccess GetIDataAccess(string DatabaseType, string ConnectionString);
        IDataAccess GetIDataAccess(DatabaseType DatabaseType, string ConnectionString);
    }
}
