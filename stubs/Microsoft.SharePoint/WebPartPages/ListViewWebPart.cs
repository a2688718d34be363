// Stand-in for SharePoint's list view web part (the host is not available here): it sends the item of a
// list that a query string parameter selects by its ID as a row, its columns named by the list's field
// titles; no selection sends no row.
using System;
using System.ComponentModel;
using System.Data;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
	public class ListViewWebPart : WebPart, IWebPartRow
	{
		public string ListName { get; set; }
		public string QueryStringParameterName { get; set; }

		public PropertyDescriptorCollection Schema
		{
			get { return ((ITypedList) SelectedRows()).GetItemProperties(null); }
		}

		public void GetRowData(RowCallback callback)
		{
			DataView rows = SelectedRows();
			callback(rows.Count > 0 ? rows[0] : null);
		}

		DataView SelectedRows()
		{
			SPList list = SPContext.Current.Web.Lists[ListName];
			DataTable table = new DataTable();
			foreach (SPField field in list.Fields) table.Columns.Add(field.Title, field.FieldValueType);
			string id = Page.Request.QueryString[QueryStringParameterName];
			if (id != null)
			{
				SPListItem item = list.GetItemById(int.Parse(id));
				DataRow row = table.NewRow();
				foreach (SPField field in list.Fields) row[field.Title] = item[field.InternalName] ?? DBNull.Value;
				table.Rows.Add(row);
			}
			return table.DefaultView;
		}
	}
}
