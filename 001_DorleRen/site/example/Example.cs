// The library's one short example, compiled by site.sh into bin/DorleRenExample.dll: a page
// (example.aspx), the logic class PowerArea.FindLogicObject finds for its interface, an aspect
// configured in App_Data/map.xml and a data class reading MariaDB through a database cluster.
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using DorleRen.Framework.CoreUtility;
using DorleRen.Structure.Model;
using DorleRen.Structure.Model.Aspect;
using DorleRen.Structure.Model.LoadBalance;

namespace DorleRenExample
{
	/// <summary>
	/// What the page asks of its logic; FindLogicObject(typeof(IGreeting)) creates
	/// DorleRenExample.Logic.Greeting.
	/// </summary>
	public interface IGreeting
	{
		string Greet(string Name);
	}

	/// <summary>
	/// Greets the name given in the query string (example.aspx?name=Ann).
	/// </summary>
	public class ExamplePage : WebLayer
	{
		protected Literal Greeting, Visits, Greetings, Previous;

		/// <summary>
		/// Every load: a request without a name goes to the page with a default one; the greeting
		/// comes from the logic layer and is kept for this request only.
		/// </summary>
		protected override void PageLoadEveryTime(object sender, EventArgs e)
		{
			IUtility utility = PowerArea.GetIUtility();
			string name = utility.Request("name");
			if (name == null)
			{
				utility.RedirectToURL("example.aspx?name=World");
			}
			Logic = (LogicLayer)PowerArea.FindLogicObject(typeof(IGreeting));
			PowerArea["greeting"] = Logic.InvokeMethod("Greet", name);
			utility.SetApplicationVar("greetings", (int)(utility.GetApplicationVar("greetings") ?? 0) + 1);
		}

		/// <summary>
		/// First load (not a postback): counts the visits of this session and remembers the name in
		/// a cookie.
		/// </summary>
		protected override void PageLoadFirstTime(object sender, EventArgs e)
		{
			IUtility utility = PowerArea.GetIUtility();
			utility.SetSessionVar("visits", (int)(utility.GetSessionVar("visits") ?? 0) + 1);
			HttpCookie previous = utility.GetCookieVar("name");
			PowerArea["previous"] = previous == null ? "" : previous.Value;
			utility.SetCookieVar(new HttpCookie("name", utility.Request("name")));
			utility.RunJavascript("greeting", "document.title = " + HttpUtility.JavaScriptStringEncode((string)PowerArea["greeting"], true) + ";");
		}

		/// <summary>
		/// Shows what the load hooks found.
		/// </summary>
		protected override void DoPreRender(object sender, EventArgs e)
		{
			IUtility utility = PowerArea.GetIUtility();
			Greeting.Text = utility.EncodeHtml((string)PowerArea["greeting"]);
			Visits.Text = utility.GetSessionVar("visits").ToString();
			Greetings.Text = utility.GetApplicationVar("greetings").ToString();
			Previous.Text = utility.EncodeHtml((string)PowerArea["previous"]);
		}
	}

	/// <summary>
	/// Refuses a blank name before Greet runs; configured for Greeting.Greet in App_Data/map.xml.
	/// </summary>
	public class NameAspect : AspectModel
	{
		public override void PreProcess(object sender, AspectEventArgs e)
		{
			if (((string)e.MethodInfo.ParameterValues[0]).Trim().Length == 0)
			{
				e.MethodInfo.ReturnValue = "Hello, nobody";
				e.Continue = false;
			}
		}

		public override void PostProcess(object sender, AspectEventArgs e)
		{
		}
	}
}

namespace DorleRenExample.Logic
{
	/// <summary>
	/// The logic behind IGreeting, called through LogicLayer.InvokeMethod.
	/// </summary>
	public class Greeting : LogicLayer, IGreeting
	{
		public string Greet(string Name)
		{
			return new DorleRenExample.Data.GreetingData().Read(Name);
		}
	}
}

namespace DorleRenExample.Data
{
	/// <summary>
	/// Reads the greeting from a database of cluster "example" (App_Data/map.xml).
	/// </summary>
	[DataSourceCluster("example")]
	public class GreetingData : DataLayer
	{
		public string Read(string Name)
		{
			return (string)DataAccess.SqlExecuteScalar("SELECT CONCAT('Hello, ', @Name, ' (', VERSION(), ')')", DataAccess.CreateParameterInput("@Name", DbType.String, Name));
		}
	}
}
