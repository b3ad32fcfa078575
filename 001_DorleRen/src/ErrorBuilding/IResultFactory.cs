/*
 * Builds an ErrorInfo from a message and its related exception.
 */
using System;
using ErrorReporting;

namespace ErrorBuilding
{
    internal interface IResultFactory
    {
        ErrorInfo CreateResult(string message, Exception exception);
    }
}
