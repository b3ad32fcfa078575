/*
 * Signature for handlers receiving an aspect event with its AspectEventArgs.
 */
using System;
using DorleRen.Structure.Model.Aspect;

namespace Notifications
{
    internal delegate void AspectEventHandler(Object sender, AspectEventArgs e);
}
