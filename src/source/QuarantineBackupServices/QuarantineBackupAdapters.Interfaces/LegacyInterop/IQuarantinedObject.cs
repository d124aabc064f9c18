using Enterprise.Backup;
using System;

namespace QuarantineBackup.Adapters.LegacyInterop
{
	/// <summary>
	/// Defines interface to information about quarantined object.
	/// </summary>
	public interface IQuarantinedObject : IDisposable
	{
		/// <summary>
		/// Retrieves object bytes.
		/// </summary>
		/// <returns>array of bytes</returns>
		byte[] GetBytes();

		/// <summary>
		/// Values are looked up by name and returned untyped, so callers cast them themselves.
		/// </summary>
		object this[string name] { get; }

		StoreMetadata Metadata { get; }
	}
}
