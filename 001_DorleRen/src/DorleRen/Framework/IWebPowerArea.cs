/*
 * Gives web code the error logger, utilities, an object lookup by logic interface type, and a
 * key-based indexer.
 */
using System;
using System.Web;
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.CoreUtility;

namespace DorleRen.Framework
{
    public interface IWebPowerArea
    {
        IError GetIError();
        IUtility GetIUtility();
        object FindLogicObject(Type LogicInterface);
        object this[object Key] { get; set; }
    }
}
