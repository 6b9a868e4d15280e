/*
 * Declares enums and interfaces for the TLS layer, with no executable code; classes elsewhere
 * implement the interfaces and use the enum values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Collections;
using ComponentPro.IO;
using ComponentPro.Net.Tcp;
using System.Net.Sockets;
using ComponentPro.Security.Certificates;

enum CipherChangeStage : int
{
	None = 0,
	Stage1 = 1,
	Stage2 = 2,

	Stage3 = 3,
	Stage4 = 4,
}

// TLS alert level.
enum TlsAlertLevel : byte
{
	/// <summary>
	/// The byte underlying type lets a level be written as one byte.
	/// </summary>
	Warning = 1,

	// Fatal error.
	Fatal = 2
}

enum CipherDirection
{
	Encryption = 1,

	Decryption = 2,
	/// <summary>
	/// Both is 3, the same bits as Encryption | Decryption (1 | 2), although the enum has no Flags
	/// attribute.
	/// </summary>
	Both = 3,
}

interface ICertificateSelector
{
	c_S1B Select(c_DNE context, DistinguishedName[] issuers);
}

enum BlockMode : int
{
	Mode0 = 0,
	Mode1 = 1,
	Mode2 = 2,
	Mode3 = 3,
}

/// <summary>
/// Implementers must also supply OnDeserialization from IDeserializationCallback.
/// </summary>
interface IStateCallback : System.Runtime.Serialization.IDeserializationCallback
{
	void OnSaving(c_EVB state);
	void OnLoaded(c_EVB state);
}

interface IDataTransform
{
	void Initialize(TransformKind kind, bool flag, int size);
	IDataTransform Create(TransformKind kind, bool flag, int size);
	void Reset();
	void Update(byte[] buffer, int offset, int count);
	void Finish(c_E1B mode);
}

enum TransformKind : int
{
	Internal4 = -4,
	Internal3 = -3,
	Internal2 = -2,
	Internal1 = -1,

	Kind1 = 1,
	Kind2 = 2,

	Kind3 = 3,
	Kind4 = 4,
	Kind5 = 5,
	Kind6 = 6,
	Kind10 = 10,
	Kind16 = 16,
	Kind17 = 17,
	Kind19 = 19,
	Kind20 = 20,
	Kind22 = 22,
	Kind23 = 23,
	Kind24 = 24,
	Kind25 = 25,
	Kind26 = 26,
	Kind27 = 27,
	Kind28 = 28,
	Kind30 = 30,

	/// <summary>
	/// Declared last but valued 12; declaration order does not change the values.
	/// </summary>
	Kind12 = 12,
}
