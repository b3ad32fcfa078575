using System;
using System.Reflection;
using Resources;

namespace DorleRen.Structure.Model
{
	/// <summary>
	/// Provides a model for interaction through the UI layer
	/// </summary>
	public abstract class FrameModel
	{
		/// <summary>
		/// Runs once per closed model type before first use, so every UI model shares one power
		/// area provider.
		/// </summary>
		static FrameModel()
		{
			FramePowerArea = new PowerAreas.PowerAreaProvider();
		}
		/// <summary>
		/// Provides the functionality of an IPowerArea implementation
		/// </summary>
		protected static DorleRen.Framework.IFramePowerArea FramePowerArea;
		/// <summary>
		/// Provides storage for the model
		/// </summary>
		protected object DataObject;

		/// <summary>
		/// Triggers the model to get the related layer
		/// </summary>
		public FrameModel()
		{
			string strAssemblyString, strNamespace, strTypeName, strObjectType;
			Type myType;
			string strThisModelAssemblyString;
			myType = this.GetType();
			// Keeps the assembly's simple name by cutting FullName at the first separator,
			// dropping version, culture and key token.
			strThisModelAssemblyString = Convert.ToString(myType.Assembly.FullName).Substring(0, Convert.ToString(myType.Assembly.FullName).IndexOf(ResourceStrings.qx67IuhTRW(4892)));
			// Swaps the last segment of the model assembly name for the data-layer suffix, so both
			// layers must follow the same naming pattern.
			strAssemblyString = Convert.ToString(strThisModelAssemblyString.Substring(0, strThisModelAssemblyString.LastIndexOf(ResourceStrings.qx67IuhTRW(4898)))) + ResourceStrings.qx67IuhTRW(4912);
			strNamespace = strAssemblyString + Convert.ToString(myType.Namespace.Substring(strThisModelAssemblyString.Length));
			strTypeName = Convert.ToString(myType.Name);

			// Drops the last segment of the type name and appends the data-layer suffix; a name
			// without that separator throws here.
			strObjectType = (strNamespace + ResourceStrings.qx67IuhTRW(1684) + strTypeName.Substring(0, strTypeName.LastIndexOf(ResourceStrings.qx67IuhTRW(4898))) + ResourceStrings.qx67IuhTRW(4912));

			// Lookup ignores case; a missing type leaves DataObject null rather than throwing.
			DataObject = Assembly.Load(strAssemblyString).CreateInstance(strObjectType, true);
		}

	}
}
