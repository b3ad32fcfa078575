/*
 * Exposes the error logger and shared utilities to logic-layer code.
 */
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;

namespace DorleRen.Framework
{
    public interface ILogicPowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
    }
}
