/*
 * Exposes the error logger and shared utilities to frame-layer code.
 */
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;

namespace DorleRen.Framework
{
    public interface IFramePowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
    }
}
