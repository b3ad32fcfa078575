namespace DorleRen.Structure.Model
{
	/// <summary>
	/// Provides a model for interaction through the UI Layer
	/// </summary>
	public abstract class FrameLayer : FrameModel
	{
		/// <summary>
		/// Provides storage for the Data Layer
		/// </summary>
		protected DataLayer DataAccess;
	}
}
