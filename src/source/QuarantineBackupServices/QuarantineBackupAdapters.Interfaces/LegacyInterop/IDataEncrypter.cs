using System;

namespace QuarantineBackup.Adapters.LegacyInterop
{
	/// <summary>
	/// Defines interface to data encrypter. Data encrypter transforms raw data provided by
	/// quarantine layer to standard unified format used by operation system services.
	/// </summary>
	public interface IDataEncrypter
	{
		int Status { get; set; }

		string Description { get; set; }

		DateTime EngineBaseCreationTime { get; set; }

		byte[] EncryptBuffer(byte[] buffer);
	}
}
