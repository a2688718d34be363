// Stand-in for SharePoint's filter connection interface (the host is not available here).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.SharePoint.WebPartPages
{
	// a filter provider, told by its consumer which parameters the consumer takes
	public interface IFilterValues
	{
		void SetConsumerParameters(ReadOnlyCollection<ConsumerParameter> parameters);
	}

	public class ConsumerParameter
	{
		public ConsumerParameter(string name, ConsumerParameterCapabilities capabilities)
		{
			Name = name;
			Capabilities = capabilities;
		}

		public string Name { get; private set; }
		public ConsumerParameterCapabilities Capabilities { get; private set; }
	}

	[Flags]
	public enum ConsumerParameterCapabilities
	{
		SupportsSingleValue = 1,
		SupportsMultipleValues = 2,
		SupportsAllValue = 4
	}
}
