/*
 * Delegate signature for handlers of aspect events, carrying AspectEventArgs.
 */
using DorleRen.Structure.Model.Aspect;

namespace AspectEvents
{
    internal delegate void AspectEventHandler(object sender, AspectEventArgs e);
}
