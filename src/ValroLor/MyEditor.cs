/*
 * Supplies a web part editor pane that shows fixed product and licence text; it neither reads
 * settings from nor writes settings to the edited web part.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;


namespace ValroLor {

    public class MyEditor : EditorPart {
        protected override void RenderContents(HtmlTextWriter writer) {
            writer.Write("YouTube Web Part<br>&copy; 2021 <a href='http://www.vendor.example/sharepoint' title='Vendor Sharepoint Homepage'>VENDOR CORP</a>");
            writer.Write("<br><span style='color:gray'>Version 1.1.11</span>");
            writer.Write("&nbsp;<a href='http://www.vendor.example/apps/page.asp?Q=5831' target=_blank>(Details..)</a>");
            // The licence text from EvbeVio is appended in green only when it holds at least one
            // character.
            if (EvbeVio.licenseInfo != "") writer.Write("<br/>&nbsp;<font color=green>" + EvbeVio.licenseInfo + "</font>");

        }
        public override void SyncChanges() {


        }

        public override bool ApplyChanges() {

            return true;
        }

    }



}
