using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;
using DorleRen.Framework.QueryEngine;

namespace DorleRen.Framework
{
    /// <summary>
    /// Entry point that gives an aspect access to logging, utilities and data access.
    /// </summary>
    public interface IAspectPowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
        IDataAccess GetIDataAccess();
        IDataAccess GetIDataAccess(string DatabaseType, string ConnectionString);
        IDataAccess GetIDataAccess(DatabaseType DatabaseType, string ConnectionString);
    }
}
