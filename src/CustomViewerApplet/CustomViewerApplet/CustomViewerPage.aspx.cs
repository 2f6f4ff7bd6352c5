/*
 * Code-behind for the page opened by CustomViewerApplet. It declares a navigation bar field and
 * hooks an empty Page_Load handler during OnInit, before the base initialization runs.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls; 

namespace Welririx.Core
{
	public class CustomViewerPage : Welririx.UI.Web.Controls.Page
	{

	    #region Web Form Designer generated code
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
      
        private void Page_Load(object sender, System.EventArgs e)
		{
		}
               
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
