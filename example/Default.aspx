<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ValroLor" Namespace="ValroLor" Assembly="ValroLor" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>ValroLor example</title>
</head>
<body>
  <form runat="server">
    <WebPartPages:WebPartZone ID="Main" runat="server">
      <ZoneTemplate>
        <ValroLor:EvbeVio ID="YouTube" runat="server" Title="YouTube Videos" ListName="Videos" ShowPlaylist="true" NbrVideos="5" />
      </ZoneTemplate>
    </WebPartPages:WebPartZone>
  </form>
</body>
</html>
