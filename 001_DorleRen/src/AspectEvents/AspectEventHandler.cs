/*
 * Declares the signature for handlers that receive aspect event arguments.
 */
namespace AspectEvents
{
    internal delegate void AspectEventHandler(object sender, DorleRen.Structure.Model.Aspect.AspectEventArgs e);
}
