<%@ Page Language="C#" Inherits="Welririx.Core.CustomViewerPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<html>
<body>
    <form runat="server">
        <wx:NavigationBar id="NavigationBar1" runat="server" />
        <wx:Grid id="gViewer" runat="server" />
    </form>
</body>
</html>
