using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DorleRen.Structure.Base {
	/// <summary>
	/// Control used to build frames
	/// </summary>
	public class FramesetHtml : Structure.Model.FramesetModel {
		/// <summary>
		/// Load event
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		private void Page_Load(object sender, EventArgs e) {
		}
		/// <summary>
		/// On Init event
		/// </summary>
		/// <param name="e">the arguments of this event</param>
		protected override void OnInit(EventArgs e) {
			// The ID is fixed before the base init, so every instance of this control has the same
			// ID.
			this.ID = "FramesetHtml";
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}
	}
}
