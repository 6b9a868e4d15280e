/// <summary>
/// Byte-sized SSH message numbers in which some names share a value: 30 to 34 serve both plain and
/// group-exchange Diffie-Hellman, and 60 and 61 are reused by several user authentication methods.
/// The meaning depends on the current exchange, and converting such a value to a name may return
/// any of its aliases.
/// </summary>
internal enum SshMessageType : byte
{
	Disconnect = 1,
	Ignore,
	Unimplemented,
	Debug,
	ServiceRequest,
	ServiceAccept,
	KexInit = 20,
	NewKeys,
	KexDhInit = 30,
	KexDhReply,
	KexDhGexRequestOld = 30,
	KexDhGexGroup = 31,
	KexDhGexInit = 32,
	KexDhGexReply,
	KexDhGexRequest,
	UserAuthRequest = 50,
	UserAuthFailure,
	UserAuthSuccess,
	UserAuthBanner,
	UserAuthPublicKeyOk = 60,
	UserAuthPasswordChangeRequest = 60,
	UserAuthInfoRequest = 60,
	UserAuthInfoResponse = 61,
	UserAuthGssapiResponse = 60,
	UserAuthGssapiToken = 61,
	UserAuthGssapiExchangeComplete = 63,
	UserAuthGssapiError,
	UserAuthGssapiErrorToken,
	UserAuthGssapiMic,
	GlobalRequest = 80,
	RequestSuccess,
	RequestFailure,
	ChannelOpen = 90,
	ChannelOpenConfirmation,
	ChannelOpenFailure,
	ChannelWindowAdjust,
	ChannelData,
	ChannelExtendedData,
	ChannelEof,
	ChannelClose,
	ChannelRequest,
	ChannelSuccess,
	ChannelFailure
}
