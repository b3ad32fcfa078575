using System;
using System.Threading.Tasks;

namespace DorleRen.Framework.ErrorManage
{
    /// <summary>
    /// Error logging contract. The error code and the exception are passed separately, so the same
    /// exception type can be logged under different codes.
    /// </summary>
    public interface IError
    {
        /// <summary>
        /// 公共方法：记录异常情况
        /// </summary>
        /// <param name="errNumber">异常代码</param>
        /// <param name="err">异常信息</param>
        void PrintError(string errNumber, Exception err);
        /// <summary>
        /// 公共方法：记录异常情况（异步）
        /// </summary>
        /// <param name="errNumber">异常代码</param>
        /// <param name="err">异常信息</param>
        Task PrintErrorAsync(string errNumber, Exception err);
    }
}
