/*
 * Abstract base whose static constructor gives every subclass one shared PowerAreaProvider through
 * IPA.
 */
namespace DorleRen.Structure.Model
{
    public abstract class LogicModel
    {
        protected static Framework.ILogicPowerArea IPA;

        static LogicModel()
        {
            IPA = new PowerAreas.PowerAreaProvider();
        }

        protected LogicModel() { }
    }
}
