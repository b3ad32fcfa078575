using System;
using System.Web;
using System.Web.SessionState;
using DorleRen.Structure.Model;

namespace DorleRen.Structure.Base {
	/// <summary>
	/// Class that represents the global.asax of this site
	/// </summary>
	public class Global:GlobalModel {
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Creates the components container
		/// </summary>
		private void InitializeComponent() {
			this.components=new System.ComponentModel.Container();
		}
		/// <summary>
		/// When applitacion starts, it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_Start(object sender, EventArgs e) {
			// Start, session end and application end call the overridable method without the
			// namespace check that guards the other events.
			base.ApplicationStart(sender, e);
			this.ApplicationStart(sender, e);
		}
		/// <summary>
		/// When session starts, it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Session_Start(System.Object sender, System.EventArgs e) {
			base.SessionStart(sender, e);
			// The site's own handler runs only when the running application declares this method
			// outside the namespace named by the resource string; otherwise only the base handling
			// runs.
			if (DeclaringTypeMethod("Session_Start")) {
				this.SessionStart(sender, e);
			}
		}
		/// <summary>
		/// When request begins to be processed runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_BeginRequest(object sender, EventArgs e) {
			base.ApplicationBeginRequest(sender, e);
			if (DeclaringTypeMethod("Application_BeginRequest")) {
				this.ApplicationBeginRequest(sender, e);
			}
		}
		/// <summary>
		/// When request has already been processed it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_EndRequest(object sender, EventArgs e) {
			base.ApplicationEndRequest(sender, e);
			if (DeclaringTypeMethod("Application_EndRequest")) {
				this.ApplicationEndRequest(sender, e);
			}
		}
		/// <summary>
		/// When request needs to be authenticated it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_AuthenticateRequest(object sender, EventArgs e) {
			base.ApplicationAuthenticateRequest(sender, e);
			if (DeclaringTypeMethod("Application_AuthenticateRequest")) {
				this.ApplicationAuthenticateRequest(sender, e);
			}
		}
		/// <summary>
		/// When error is found it runs the base handling, then it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_Error(object sender, EventArgs e) {
			// Base handling always runs first, so the site's own handler sees whatever state the
			// base error handling left.
			base.ApplicationError(sender, e);
			if (DeclaringTypeMethod("Application_Error")) {
				this.ApplicationError(sender, e);
			}
		}
		/// <summary>
		/// When session ends it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Session_End(object sender, EventArgs e) {
			base.SessionEnd(sender, e);
			this.SessionEnd(sender, e);
		}
		/// <summary>
		/// When application ends, it runs the extended class function
		/// </summary>
		/// <param name="sender">The item throwing this event</param>
		/// <param name="e">the arguments of this event</param>
		protected void Application_End(object sender, EventArgs e) {
			base.ApplicationEnd(sender, e);
			this.ApplicationEnd(sender, e);
		}
		/// <summary>
		/// Checks whether a method of the running application is declared outside of this namespace
		/// </summary>
		/// <param name="method">The method name (i.e Session_Start)</param>
		/// <returns>True when the method is declared in another namespace</returns>
		private bool DeclaringTypeMethod(string method) {
			// Looks up the non-public instance method by name on the running application type, so
			// the name passed must match a declared handler exactly; GetMethod gives null when no
			// such method exists.
			string declaringTypeNamespace = HttpContext.Current.ApplicationInstance.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic| System.Reflection.BindingFlags.Instance).DeclaringType.Namespace;
			// The comparison is exact and case-sensitive against the namespace stored in the
			// resource strings.
			if (!declaringTypeNamespace.Equals(Resources.ResourceStrings.GetString(1282))) {
				return true;
			}
			return false;
		}
	}
}
