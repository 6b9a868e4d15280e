namespace Attachments.Expert.Code
{
	/// <summary>
	/// The error codes of the storage API; each name is also the name of its text in Resources.Messages
	/// </summary>
	public enum ErrorCode
	{
		AuthorizationVersionNorSupported,
		ContentCorrupted,
		ETagDoesNotMatch,
		ExpiredAuthorization,
		ExpiredLink,
		FileAlreadyExists,
		FileNotFound,
		InvalidAuthorization,
		InvalidOrganization,
		InvalidSettingsDataReceived,
		MissingAuthorization,
		MissingSecretKey,
		MissingTimeStamp,
		SettingNotFound,
		StorageTypeNotSupported
	}
}
