/*
 * Declares the handler contract, which turns an error number and an exception into an ErrInfo.
 */
using System;
using DorleRen.Core04.ErrorManage;

namespace ErrorHandling
{
    /// <summary>
    /// 錯誤處理介面
    /// </summary>
    internal interface IExceptionHandler
    {
        ErrInfo Handle(string eNum, Exception e);
    }
}
