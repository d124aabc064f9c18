/*
 * Exposes a stored quarantine object: its metadata XML is parsed once at construction, named
 * values come from that parsed tree, and the raw content is read whole from the metadata stream.
 */
using System.Linq;
using System.Xml.Linq;
using Enterprise.Backup;
using Enterprise.Common;
using QuarantineBackup.Adapters.LegacyInterop;

namespace QuarantineBackup.Adapters.AdaptersImplementation
{
	internal class QuarantinedObject : IQuarantinedObject
	{
		private readonly XDocument _xDocument;

		public QuarantinedObject(StoreMetadata metadata)
		{
			Metadata = metadata;
			_xDocument = XDocument.Parse(metadata.Xml);
		}

		#region Implement IQuarantinedObject

		public object this[string name]
		{
			// Returns the text of the first element with this name at any depth; a missing name
			// makes First throw.
			get { return _xDocument.Descendants(name).First().Value; }
		}

		public StoreMetadata Metadata { get; private set; }

		public byte[] GetBytes()
		{
			var stream = Metadata.Stream;

			stream.SetStreamToProcessingSuitableState();
			var streamLength = stream.Length;
			// ReadBlock takes an int length, so longer streams are refused.
			if (streamLength > int.MaxValue)
			{
				throw new ContractViolationException("Backup object size is too large: " + streamLength);
			}

			return stream.ReadBlock((int)streamLength);
		}

		public void Dispose()
		{
			Metadata.Dispose();
		}
		#endregion
	}
}
