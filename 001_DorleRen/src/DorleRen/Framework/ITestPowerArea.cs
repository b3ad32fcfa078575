/*
 * Exposes only the shared utilities, with no error logger, to test code.
 */
using DorleRen.Framework.CoreUtility;

namespace DorleRen.Framework
{
    public interface ITestPowerArea
    {
        IUtility GetIUtility();
    }
}
