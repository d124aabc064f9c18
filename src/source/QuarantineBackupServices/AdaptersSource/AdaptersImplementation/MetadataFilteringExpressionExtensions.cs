/*
 * Adds to an existing filtering expression the condition that ServerHostName is one of the given
 * names, and joins it with And.
 */
using System.Collections.Generic;
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	public static class MetadataFilteringExpressionExtensions
	{
		public static MetadataFilteringExpression AddFilterByServerHostName(
			this MetadataFilteringExpression metadataFilteringExpression, params string[] serversHostNames)
		{
			// The cast sends the call to the IEnumerable overload rather than back to this params
			// overload.
			return metadataFilteringExpression.AddFilterByServerHostName((IEnumerable<string>)serversHostNames);
		}

		public static MetadataFilteringExpression AddFilterByServerHostName(
			this MetadataFilteringExpression metadataFilteringExpression, IEnumerable<string> serversHostNames)
		{
			// Names are boxed to object because the predicate takes an object array of allowed
			// values.
			var serverHostNameFilteringExpression = new EnumerationPredicate("ServerHostName", serversHostNames.Cast<object>().ToArray());
			return metadataFilteringExpression.And(serverHostNameFilteringExpression);
		}
	}
}
