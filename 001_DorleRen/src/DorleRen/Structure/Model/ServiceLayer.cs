/*
 * Abstract service base that adds a LogicLayer reference for subclasses.
 */
using System.ServiceModel;

namespace DorleRen.Structure.Model
{
    public abstract class ServiceLayer : ServiceModel
    {
        protected LogicLayer Logic;
    }
}
