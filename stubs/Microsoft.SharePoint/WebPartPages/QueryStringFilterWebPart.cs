// Stand-in for SharePoint's query string (URL) filter web part (the host is not available here): it sends
// the value of a named query string parameter as a field and as filter values.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
	public class QueryStringFilterWebPart : WebPart, IWebPartField, IFilterValues
	{
		public string QueryStringParameterName { get; set; }

		// the parameters that the consumer takes
		public ReadOnlyCollection<ConsumerParameter> ConsumerParameters { get; private set; }

		public string Value
		{
			get { return Page.Request.QueryString[QueryStringParameterName]; }
		}

		public PropertyDescriptor Schema
		{
			get { return TypeDescriptor.GetProperties(this)["Value"]; }
		}

		public void GetFieldValue(FieldCallback callback)
		{
			callback(Value);
		}

		public void SetConsumerParameters(ReadOnlyCollection<ConsumerParameter> parameters)
		{
			ConsumerParameters = parameters;
		}
	}
}
