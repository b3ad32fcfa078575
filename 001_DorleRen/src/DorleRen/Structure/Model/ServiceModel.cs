/*
 * Abstract service base sharing one PowerAreaProvider, typed IServicePowerArea, with subclasses;
 * LogicObject holds an untyped object.
 */
using System.ServiceModel;

namespace DorleRen.Structure.Model
{
    public abstract class ServiceModel
    {
        protected static Framework.IServicePowerArea IPA;
        protected object LogicObject;

        static ServiceModel()
        {
            IPA = new PowerAreas.PowerAreaProvider();
        }
    }
}
