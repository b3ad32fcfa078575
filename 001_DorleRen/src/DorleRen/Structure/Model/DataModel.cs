using DorleRen.Framework;

namespace DorleRen.Structure.Model
{
	/// <summary>
	/// Provides a model for the Data Layer
	/// </summary>
	public abstract class DataModel
	{
		/// <summary>
		/// All data-layer models share the single power area created here.
		/// </summary>
		static DataModel()
		{
			PowerArea = new PowerAreas.PowerAreaProvider();
		}
		/// <summary>
		/// Provides the functionality of an IPowerArea implementation
		/// </summary>
		protected static IDataPowerArea PowerArea;
	}
}
