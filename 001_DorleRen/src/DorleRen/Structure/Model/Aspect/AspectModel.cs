/*
 * Base for aspects. Subclasses implement PreProcess and PostProcess with the
 * sender-and-AspectEventArgs pair that AspectEventPublisher passes to handlers.
 */
using System;
using System.Runtime.CompilerServices;

using DorleRen.Framework;

namespace DorleRen.Structure.Model.Aspect
{
	public abstract class AspectModel
	{
		/// <summary>
		/// Built once by the static constructor and shared by every subclass.
		/// </summary>
		protected static IAspectPowerArea AspectPowerArea;
		[MethodImpl(MethodImplOptions.NoInlining)]
		static AspectModel()
		{
			AspectPowerArea = new PowerAreas.PowerAreaProvider();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected AspectModel()
		{
		}
		public abstract void PreProcess(Object sender, AspectEventArgs e);
		public abstract void PostProcess(Object sender, AspectEventArgs e);
	}
}
