<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ValroLor" Namespace="ValroLor" Assembly="ValroLor" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>ValroLor example, connected</title>
</head>
<body>
  <form runat="server">
    <WebPartPages:WebPartZone ID="Main" runat="server">
      <ZoneTemplate>
        <WebPartPages:QueryStringFilterWebPart ID="Search" runat="server" Title="Search" ChromeType="None" QueryStringParameterName="search" />
        <WebPartPages:ListViewWebPart ID="VideoList" runat="server" Title="Videos" ChromeType="None" ListName="Videos" QueryStringParameterName="video" />
        <ValroLor:EvbeVio ID="YouTube" runat="server" Title="YouTube Videos" ListName="Videos" ShowPlaylist="true" NbrVideos="5" />
      </ZoneTemplate>
    </WebPartPages:WebPartZone>
  </form>
</body>
</html>
