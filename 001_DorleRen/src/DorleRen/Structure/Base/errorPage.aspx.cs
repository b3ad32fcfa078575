/*
 * Builds the error page at load time from seven caption and value label pairs. Caption texts come
 * from resource strings looked up by numeric id, and each value is the request parameter whose
 * name is itself a resource string. Each value is HTML-encoded before display. The labels go into
 * the page's form in pair order. OnInit registers Page_Load, so nothing is built unless that
 * wiring runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DorleRen.Structure.Base {
	/// <summary>
	/// Page that shows the details of an error passed in the request
	/// </summary>
	public class errorPage : System.Web.UI.Page {
		/// <summary>
		/// Load event
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		private void Page_Load(object sender, EventArgs e) {
			// The captions and values are matched by their number, so CaptionN is always shown
			// directly before ValueN.
			Label lblCaption1, lblCaption2, lblCaption3, lblCaption4, lblCaption5, lblCaption6, lblCaption7;
			Label lblValue1, lblValue2, lblValue3, lblValue4, lblValue5, lblValue6, lblValue7;
			lblCaption1 = new Label();
			lblCaption2 = new Label();
			lblCaption3 = new Label();
			lblCaption4 = new Label();
			lblCaption5 = new Label();
			lblCaption6 = new Label();
			lblCaption7 = new Label();
			// Caption ids and parameter-name ids are paired by position, so changing one id
			// without its partner puts a caption beside the wrong value.
			lblCaption1.Text = GetResourceText(10684);
			lblCaption1.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption2.Text = GetResourceText(10712);
			lblCaption2.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption3.Text = GetResourceText(10740);
			lblCaption3.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption4.Text = GetResourceText(10768);
			lblCaption4.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption5.Text = GetResourceText(10798);
			lblCaption5.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption6.Text = GetResourceText(10826);
			lblCaption6.ForeColor = System.Drawing.Color.BlueViolet;
			lblCaption7.Text = GetResourceText(10864);
			lblCaption7.ForeColor = System.Drawing.Color.BlueViolet;
			lblValue1 = new Label();
			lblValue2 = new Label();
			lblValue3 = new Label();
			lblValue4 = new Label();
			lblValue5 = new Label();
			lblValue6 = new Label();
			lblValue7 = new Label();
			// The Request indexer searches the query string, form, cookies and server variables,
			// and returns null when the name is absent. A missing parameter then leaves its label
			// empty. The encoding keeps request text from being rendered as markup.
			lblValue1.Text = HttpUtility.HtmlEncode(Request[GetResourceText(10892)]);
			lblValue1.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue2.Text = HttpUtility.HtmlEncode(Request[GetResourceText(10914)]);
			lblValue2.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue3.Text = HttpUtility.HtmlEncode(Request[GetResourceText(10936)]);
			lblValue3.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue4.Text = HttpUtility.HtmlEncode(Request[GetResourceText(10958)]);
			lblValue4.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue5.Text = HttpUtility.HtmlEncode(Request[GetResourceText(10982)]);
			lblValue5.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue6.Text = HttpUtility.HtmlEncode(Request[GetResourceText(11004)]);
			lblValue6.ForeColor = System.Drawing.Color.OrangeRed;
			lblValue7.Text = HttpUtility.HtmlEncode(Request[GetResourceText(11036)]);
			lblValue7.ForeColor = System.Drawing.Color.OrangeRed;
			// Page.Form is null unless the page markup has a server-side form, and then these Add
			// calls throw. Each pair is followed by a br, except the seventh, so the pairs render
			// on separate lines.
			Page.Form.Controls.Add(lblCaption1);
			Page.Form.Controls.Add(lblValue1);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption2);
			Page.Form.Controls.Add(lblValue2);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption3);
			Page.Form.Controls.Add(lblValue3);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption4);
			Page.Form.Controls.Add(lblValue4);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption5);
			Page.Form.Controls.Add(lblValue5);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption6);
			Page.Form.Controls.Add(lblValue6);
			Page.Form.Controls.Add(new HtmlGenericControl("br"));
			Page.Form.Controls.Add(lblCaption7);
			Page.Form.Controls.Add(lblValue7);
		}
		/// <summary>
		/// On Init event
		/// </summary>
		/// <param name="e">the arguments of this event</param>
		protected override void OnInit(EventArgs e) {
			// Page_Load is private and is attached explicitly here, before base.OnInit, so it is
			// registered before the Load event fires.
			this.Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		/// <summary>
		/// Gets a text from the resource strings
		/// </summary>
		/// <param name="id">The identifier of the text</param>
		/// <returns>The text</returns>
		private static string GetResourceText(int id) {
			// All texts and parameter names used by this page come through this wrapper.
			return Resources.ResourceStrings.GetString(id);
		}
	}
}
