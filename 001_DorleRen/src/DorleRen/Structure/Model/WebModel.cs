using DorleRen.Framework;
using DorleRen.Framework.QueryEngine;
using System;
using System.Web.UI;

namespace DorleRen.Structure.Model
{
    /// <summary>
    /// Base page that routes Load and PreRender into overridable hooks, so derived pages override
    /// these instead of wiring events themselves.
    /// </summary>
    public class WebModel : System.Web.UI.Page
    {
        static WebModel()
        {
            PowerArea = new PowerAreas.PowerAreaProvider();
        }

        /// <summary>
        /// base.OnInit is called here, so the Init event of this page is raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Handlers are attached during Init so they are in place before the Load and PreRender
            // events fire.
            this.Load += new EventHandler(Page_Load);
            this.PreRender += new EventHandler(delegate (object preRenderSender, EventArgs preRenderArgs)
            {
                DoPreRender(preRenderSender, preRenderArgs);
            });
        }

        /// <summary>
        /// The every-load hook runs before the first-load hook, so first-load code can rely on
        /// anything it sets up.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // For each time
            PageLoadEveryTime(sender, e);

            if (!this.Page.IsPostBack)
            {
                PageLoadFirstTime(sender, e);
            }
        }

        #region Virtual Methods
        /// <summary>
        /// Called when the page is loaded for the first time (not on postback).
        /// </summary>
        /// <param name="sender">框架对象</param>
        /// <param name="e">触发事件</param>
        protected virtual void PageLoadFirstTime(object sender, EventArgs e)
        {
            // Not Run Anyting . Just a Virtual Method on Base  .... 
        }

        /// <summary>
        /// Called on every load of the page.
        /// </summary>
        /// <param name="sender">框架对象</param>
        /// <param name="e">触发事件</param>
        protected virtual void PageLoadEveryTime(object sender, EventArgs e)
        {
            // Not Run Anyting . Just a Virtual Method on Base  .... 
        }

        protected virtual void DoPreRender(object sender, EventArgs e)
        {
            // Not Run Anyting . Just a Virtual Method on Base  .... 
        }
        #endregion

        #region Property
        /// <summary>
        /// Static, so one provider is shared by every page instance and request.
        /// </summary>
        protected static IWebPowerArea PowerArea;
        #endregion
    }
}
