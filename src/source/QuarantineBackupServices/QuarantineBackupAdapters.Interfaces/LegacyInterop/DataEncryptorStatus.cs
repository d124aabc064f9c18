namespace QuarantineBackup.Adapters.LegacyInterop
{
	/// <summary>
	/// This enumeration mirror native 'DataEncrypter' enumeration of statuses which client
	/// can provide during encryption.
	/// </summary>
	public enum DataEncryptorStatus
	{
		/// <summary>
		/// Status is unknown
		/// </summary>
		Unknown					= 0,

		/// <summary>
		/// Object is infected
		/// </summary>
		Infected				= 1,

		/// <summary>
		/// Object is partially infected
		/// </summary>
		Warning					= 2,

		/// <summary>
		/// Object is suspicious
		/// </summary>
		Suspicious				= 3,

		/// <summary>
		/// Object was sent by user
		/// </summary>
		ByUser					= 4,

		/// <summary>
		/// Alarm was recognized as false one
		/// </summary>
		FalseAlarm				= 5,

		/// <summary>
		/// Object was successfully cured
		/// </summary>
		Cured					= 6,

		/// <summary>
		/// Object is clean
		/// </summary>
		Clean					= 7,

		/// <summary>
		/// Object is protected with password
		/// </summary>
		PasswordProtected		= 8,
	}
}
