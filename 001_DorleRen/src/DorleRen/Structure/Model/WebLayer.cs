/*
 * Web base class extending WebModel with a LogicLayer field for subclasses.
 */
using System.Web;
using System.Web.Routing;

namespace DorleRen.Structure.Model
{
	public class WebLayer : WebModel
	{
		protected LogicLayer Logic;
	}
}
