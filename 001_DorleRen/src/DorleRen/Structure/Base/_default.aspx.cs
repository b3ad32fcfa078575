/*<wtd-imports>*/
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using DorleRen.Framework;
using DorleRen.Framework.CoreUtility;
using DorleRen.Framework.ErrorManage;
using DorleRen.Framework.QueryEngine;
using DorleRen.Structure.Base;
using Resources;
/*</wtd-imports>*/

namespace DorleRen.Structure.Base
{
	public class _default : System.Web.UI.Page
	{
		/*<wtd-methods>*/
		#region Methods Of Page
		private void Page_Load(object sender, EventArgs e)
		{
			// LoadControl treats the resource string at this index as a virtual path to a user
			// control, so that string has to name a control file that exists in the site.
			Control objChild = LoadControl(ResourceStrings.qx67IuhTRW(11318));
			// A PlaceHolder renders no markup of its own, so the loaded control's output appears
			// as though it had been added directly.
			PlaceHolder objControl = new PlaceHolder();
			objControl.Controls.Add(objChild);
			// The control is appended after every control the page already holds, so it renders
			// last.
			Page.Controls.Add(objControl);
		}

		protected override void OnInit(EventArgs e)
		{
			// This runs during Init, which comes before Load, so Page_Load is always attached
			// before the Load event is raised.
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// In this class, this explicit subscription is the only place Page_Load is attached to the
		/// page.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
		}
		#endregion
		/*</wtd-methods>*/
	}
}
