// Stand-in of the Welririx web framework (the maker's host program, not to be had):
// the page base class and the controls that the Custom Viewer page holds.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.UI.Web
{
    public class CmdRenderScript
    {
        public string Script { get; }

        public CmdRenderScript(string script) { Script = script; }
    }
}

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        public ChildVisualApplet Applet { get; private set; }

        public void AddCommand(CmdRenderScript command)
        {
            ClientScript.RegisterStartupScript(typeof(Page), command.Script, command.Script, true);
        }

        // On its first load the page belongs to the applet that opened its URL.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack) return;
            Applet = ChildVisualApplet.FindOpener(AppRelativeVirtualPath);
            Applet.Page = this;
            Result result = Applet.SetDefaultValues();
            if (result.IsSuccess) result = Applet.InitialLoad();
            if (!result.IsSuccess) throw new HttpException(result.Message);
        }
    }

    public class NavigationBar : WebControl
    {
    }

    public class GridColumn
    {
        public string DisplayName { get; set; }
        public string Bind { get; set; }
        public DataType DataType { get; set; }
        public bool HideAlways { get; set; }
        public string Zoom { get; set; }
        public string ZoomColumn { get; set; }
        public int Width { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
    }

    public class Grid : WebControl
    {
        public string Title { get; set; }
        public string Bind { get; set; }
        public string KeyColumn { get; set; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        // A table: the title, the visible column headers and a row per record of the bound component.
        protected override void Render(HtmlTextWriter writer)
        {
            BusinessCollection component = (BusinessCollection)((Page)Page).Applet.CompList.GetByID(Bind);
            writer.Write("<table id=\"" + ClientID + "\"><caption>" + HttpUtility.HtmlEncode(Title) + "</caption><tr>");
            foreach (GridColumn column in Columns)
            {
                if (column.HideAlways) continue;
                writer.Write((column.Width > 0 ? "<th width=\"" + column.Width + "\">" : "<th>") + HttpUtility.HtmlEncode(column.DisplayName) + "</th>");
            }
            writer.Write("</tr>");
            foreach (DataRow row in component.Rows)
            {
                writer.Write("<tr>");
                foreach (GridColumn column in Columns)
                {
                    if (column.HideAlways) continue;
                    string value = HttpUtility.HtmlEncode(row[column.Bind]);
                    if (column.Zoom != null)
                    {
                        value = "<a href=\"?zoom=" + HttpUtility.UrlEncode(column.Zoom) + "&amp;key=" + HttpUtility.UrlEncode(row[column.ZoomColumn].ToString()) + "\">" + value + "</a>";
                    }
                    writer.Write("<td>" + value + "</td>");
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }
    }
}
