/*
 * Exposes the error logger and shared utilities to service-layer code.
 */
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;

namespace DorleRen.Framework
{
    public interface IServicePowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
    }
}
