/*
 * Implements the PDF standard password security handler. It builds, stores and checks the O, U,
 * UE, OE, Perms and P entries of an encryption dictionary, and encrypts or decrypts object data
 * with RC4 or AES. When writing, the setters mark the handler modified and clear _keysComputed;
 * EnsureKeys then derives the keys on demand, and Save writes them out. When reading, Load fills
 * the entries from a dictionary and marks them computed, and Authenticate checks a password
 * against them, leaving behind the key that Process uses to build per-object keys. The RC4 state
 * array and the MD5 hasher are instance fields that every call reuses.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using ComponentPro.Pdf;
using ComponentPro.Pdf.Security;

internal class PdfStandardSecurityHandler
{
	private const int Key40Length = 5;

	private const int ObjectKeyExtraLength = 5;

	private const int Key128Length = 16;

	private const int Key256Length = 32;

	private const int Revision2 = 2;

	private const int Revision3 = 3;

	private const int Size256 = 256;

	private const int AesBlockSize = 16;

	private const int PaddingLength = 32;

	private const int Md5Iterations = 50;

	private const int Rc4Iterations = 20;

	private const byte FillByte = 255;

	internal const byte SaltLength = 8;

	private const int PermissionReservedBits = -3904;

	private const int PermissionLowBitsMask = -4;

	private const int PermissionRevision3Mask = 4095;

	private const int CryptFilterVersion = 4;

	private const int Aes256Version = 5;

	/// <summary>
	/// False means the next EnsureKeys call regenerates every key entry. Load sets it to true so
	/// that entries read from a file are kept.
	/// </summary>
	private bool _keysComputed;

	/// <summary>
	/// Stays null when the MD5 provider constructor throws. The password setters, EnsureKeys and
	/// ComputeEncryptionKey then raise NotSupportedException.
	/// </summary>
	private MD5CryptoServiceProvider _md5;

	/// <summary>
	/// Holds the 256-byte RC4 permutation. InitializeRc4 rebuilds it for every transform, so its
	/// contents only matter during one Rc4Transform call.
	/// </summary>
	private byte[] _rc4State;

	private byte[] _documentId;

	private byte[] _ownerKey;

	private byte[] _userKey;

	/// <summary>
	/// The file key for 40- and 128-bit documents (5 or 16 bytes). It is set as a side effect of
	/// ComputeEncryptionKey and ComputeOwnerPasswordKey.
	/// </summary>
	private byte[] _encryptionKey;

	private PdfDocumentPermissions _permissions;

	private int _revision;

	private bool _modified;

	/// <summary>
	/// Static and shared by all instances. Every constructor reassigns it through the locked
	/// setter.
	/// </summary>
	private static byte[] s_padding;

	private bool _encryptionEnabled;

	/// <summary>
	/// The P value exactly as written or read. ComputeEncryptionKey and ComputePermissionsEntry
	/// feed it in as four little-endian bytes.
	/// </summary>
	private int _permissionFlags;

	private byte[] _userEncryptedKey;

	private byte[] _ownerEncryptedKey;

	private byte[] _encryptedPermissions;

	/// <summary>
	/// The 32-byte AES-256 key. For new documents it comes from GenerateFileKey; for opened ones,
	/// from DecryptFileKey.
	/// </summary>
	private byte[] _fileKey;

	/// <summary>
	/// 16 bytes: the first 8 are the validation salt and the last 8 are the key salt. The same
	/// split applies to _ownerSalt.
	/// </summary>
	private byte[] _userSalt;

	private byte[] _ownerSalt;

	private SHA256Managed _sha256;

	/// <summary>
	/// The raw R and V values from Load. Save writes them back unchanged when they are positive,
	/// and otherwise derives them from the key size.
	/// </summary>
	private int _revisionEntry;

	private int _versionEntry;

	private string _ownerPassword = string.Empty;

	private string _userPassword = string.Empty;

	private PdfEncryptionKeySize _keySize = PdfEncryptionKeySize.Key128Bit;

	private PdfEncryptionAlgorithm _algorithm = PdfEncryptionAlgorithm.RC4;

	private RandomNumberGenerator _random = RandomNumberGenerator.Create();

	private bool _encryptMetadata = true;

	public PdfArray DocumentIdArray
	{
		get
		{
			PdfString id = new PdfString(DocumentId);
			PdfArray array = new PdfArray();
			array.Add(id);
			array.Add(id);
			return array;
		}
	}

	public string FilterName
	{
		get
		{
			return PdfSecurityHandlerType.Standard.ToString();
		}
	}

	public PdfEncryptionKeySize KeySize
	{
		get
		{
			return _keySize;
		}
		set
		{
			if (_keySize != value)
			{
				_keySize = value;
				_modified = true;
				_keysComputed = false;
			}
		}
	}

	public PdfEncryptionAlgorithm Algorithm
	{
		get
		{
			return _algorithm;
		}
		set
		{
			_algorithm = value;
		}
	}

	internal PdfDocumentPermissions Permissions
	{
		get
		{
			return _permissions;
		}
		set
		{
			_modified = true;
			_permissions = value;
			// The flags are ORed with the reserved-bit constant and the low two bits are cleared.
			// The Revision check reads KeySize, so KeySize must be set before Permissions;
			// changing KeySize afterwards does not recompute _permissionFlags.
			_permissionFlags = ((int)_permissions | PermissionReservedBits) & PermissionLowBitsMask;
			if (Revision > 2)
			{
				_permissionFlags &= PermissionRevision3Mask;
			}
			_keysComputed = false;
		}
	}

	public int Revision
	{
		get
		{
			// With no explicit revision, 40-bit keys map to revision 2 and every other size maps
			// to 3.
			if (_revision == 0)
			{
				if (KeySize != PdfEncryptionKeySize.Key40Bit)
				{
					return 3;
				}
				return 2;
			}
			return _revision;
		}
	}

	internal string OwnerPassword
	{
		get
		{
			return _ownerPassword;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("OwnerPassword");
			}
			// Even 256-bit encryption, which does not use MD5, is refused here when MD5 could not
			// be created.
			if (Md5 == null)
			{
				throw new NotSupportedException("Document encryption is not allowed in FIPS mode.");
			}
			// Assigning the same value leaves _modified and _keysComputed untouched.
			if (_ownerPassword != value)
			{
				_modified = true;
				_ownerPassword = value;
				_keysComputed = false;
			}
		}
	}

	internal string UserPassword
	{
		get
		{
			return _userPassword;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("UserPassword");
			}
			if (Md5 == null)
			{
				throw new NotSupportedException("Document encryption is not allowed in FIPS mode.");
			}
			if (_userPassword != value)
			{
				_modified = true;
				_userPassword = value;
				_keysComputed = false;
			}
		}
	}

	protected byte[] DocumentId
	{
		get
		{
			// When no ID has been set, a 16-byte ID holding the bytes 0 to 15 is created.
			// Authenticate swaps in the file's ID while it checks a password.
			if (_documentId == null)
			{
				_documentId = new byte[16];
				for (byte b = 0; b < 16; b = (byte)(b + 1))
				{
					_documentId[b] = b;
				}
			}
			return _documentId;
		}
	}

	protected byte[] Rc4State
	{
		get
		{
			return _rc4State;
		}
		set
		{
			if (_rc4State != value)
			{
				_rc4State = value;
			}
		}
	}

	protected MD5CryptoServiceProvider Md5
	{
		get
		{
			return _md5;
		}
	}

	protected Encoding PasswordEncoding
	{
		get
		{
			return Encoding.Default;
		}
	}

	protected byte[] EncryptionKey
	{
		get
		{
			return _encryptionKey;
		}
		set
		{
			if (_encryptionKey != value)
			{
				_encryptionKey = value;
			}
		}
	}

	internal bool IsEncrypted
	{
		get
		{
			PdfDocumentPermissions permissions = Permissions;
			// Encryption applies only when it is enabled and there is something to protect:
			// nonzero permissions or a nonempty password.
			bool flag = (permissions != 0 || _userPassword.Length > 0 || _ownerPassword.Length > 0);
			if (!_encryptionEnabled)
			{
				return false;
			}
			return flag;
		}
		set
		{
			_encryptionEnabled = value;
		}
	}

	internal byte[] UserKeyEntry
	{
		get
		{
			EnsureKeys();
			return _userKey;
		}
	}

	internal byte[] OwnerKeyEntry
	{
		get
		{
			EnsureKeys();
			return _ownerKey;
		}
	}

	internal bool IsModified
	{
		get
		{
			return _modified;
		}
	}

	internal bool EncryptMetadata
	{
		get
		{
			return _encryptMetadata;
		}
		set
		{
			_encryptMetadata = value;
		}
	}

	protected static byte[] Padding
	{
		get
		{
			return s_padding;
		}
		set
		{
			// The lock guards only this setter; reads of s_padding are not locked.
			lock (s_paddingLock)
			{
				if (s_padding != value)
				{
					s_padding = value;
				}
			}
		}
	}

	internal PdfStandardSecurityHandler()
	{
		// The 32-byte table that PadPassword appends after short passwords.
		Padding = new byte[32] { 40, 191, 78, 94, 78, 117, 138, 65, 100, 0,
			78, 86, 255, 250, 1, 8, 46, 46, 0, 182, 208, 104, 62, 128, 47, 12,
			169, 254, 100, 83, 105, 122 };
		Rc4State = new byte[Size256];
		IsEncrypted = true;
		// Runs through the setter, which reads Revision. With the default 128-bit size that is 3,
		// so the revision-3 mask is applied.
		Permissions = PdfDocumentPermissions.Default;
		try
		{
			// A failure here is swallowed on purpose, leaving _md5 null so later calls can report
			// that encryption is unsupported.
			_md5 = new MD5CryptoServiceProvider();
		}
		catch
		{
		}
	}

	internal PdfStandardSecurityHandler Clone()
	{
		// MemberwiseClone shares every array with the original. The statements below give the copy
		// its own arrays.
		PdfStandardSecurityHandler obj = MemberwiseClone() as PdfStandardSecurityHandler;
		obj.KeySize = _keySize;
		// These setters throw NotSupportedException when MD5 is unavailable, so cloning fails in
		// that case too.
		obj.UserPassword = UserPassword;
		obj.OwnerPassword = OwnerPassword;
		// The Permissions setter clears _keysComputed, so the original flag is restored at the
		// end.
		obj.Permissions = Permissions;
		obj._documentId = (_documentId == null) ? null : _documentId.Clone() as byte[];
		obj._rc4State = _rc4State.Clone() as byte[];
		obj._revision = _revision;
		if (_encryptionKey != null)
		{
			obj._encryptionKey = _encryptionKey.Clone() as byte[];
		}
		obj._rc4State = _rc4State.Clone() as byte[];
		obj._ownerKey = (_ownerKey == null) ? null : _ownerKey.Clone() as byte[];
		obj._userKey = (_userKey == null) ? null : _userKey.Clone() as byte[];
		obj._keysComputed = _keysComputed;
		obj._modified = _modified;
		return obj;
	}

	internal void Load(PdfDictionary dictionary)
	{
		if (dictionary == null)
		{
			throw new ArgumentNullException("dictionary");
		}
		// The Filter entry may be an indirect reference, so it is resolved before the cast to a
		// name.
		PdfObject filterObject = PdfObjectResolver.Resolve(dictionary["Filter"]);
		PdfName filter = filterObject as PdfName;
		if (filter.Value != "Standard")
		{
			throw new PdfDocumentException("Invalid Format: Unsupported security filter: " + filter.Value);
		}
		_permissionFlags = dictionary.GetInteger("P");
		// Keeps only the permission bits selected by the mask; the full value stays in
		// _permissionFlags for key derivation.
		_permissions = (PdfDocumentPermissions)(_permissionFlags & 0xF3F);
		// V is cast straight into the key-size enum as a first guess. The Length and R checks
		// below replace it with the real size.
		_keySize = (PdfEncryptionKeySize)dictionary.GetInteger("V");
		_revisionEntry = dictionary.GetInteger("R");
		_versionEntry = dictionary.GetInteger("V");
		// When V equals 4, R must also be 4; any other R is rejected.
		if ((int)_keySize == CryptFilterVersion && (int)_keySize != dictionary.GetInteger("R"))
		{
			throw new PdfDocumentException("Invalid Format: V and R entries of the Encryption dictionary doesn't match.");
		}
		// V = 5 is the AES-256 layout, which also stores the wrapped file keys and the encrypted
		// permissions block.
		if ((int)_keySize == Aes256Version)
		{
			_userEncryptedKey = dictionary.GetString("UE").Bytes;
			_ownerEncryptedKey = dictionary.GetString("OE").Bytes;
			_encryptedPermissions = dictionary.GetString("Perms").Bytes;
		}
		_userKey = dictionary.GetString("U").Bytes;
		_ownerKey = dictionary.GetString("O").Bytes;
		int length;
		// A missing Length is inferred from the V-derived size: 40-bit gives 40, 128-bit gives
		// 128, and anything else gives 256.
		if (dictionary.ContainsKey("Length"))
		{
			length = dictionary.GetInteger("Length");
		}
		else if (_keySize == PdfEncryptionKeySize.Key40Bit)
		{
			length = 40;
		}
		else if (_keySize == PdfEncryptionKeySize.Key128Bit)
		{
			length = 128;
		}
		else
		{
			length = Size256;
		}
		// For example, Length 128 with R = 3 means 128-bit RC4. With R = 5 it falls through to the
		// 256-bit branch, and the consistency check below then throws because 128 is not 256.
		if (length == 128 && dictionary.GetInteger("R") < 4)
		{
			_keySize = PdfEncryptionKeySize.Key128Bit;
			_algorithm = PdfEncryptionAlgorithm.RC4;
		}
		else if (length == 128 && dictionary.GetInteger("R") == 4)
		{
			_keySize = PdfEncryptionKeySize.Key128Bit;
			PdfDictionary cryptFilters = dictionary["CF"] as PdfDictionary;
			PdfDictionary standardFilter = cryptFilters["StdCF"] as PdfDictionary;
			PdfName method = standardFilter[new PdfName("CFM")] as PdfName;
			// Any crypt filter method other than V2 is treated as AES.
			if (method.Value != "V2")
			{
				_algorithm = PdfEncryptionAlgorithm.AES;
			}
			else
			{
				_algorithm = PdfEncryptionAlgorithm.RC4;
			}
		}
		else if (length == 40)
		{
			_keySize = PdfEncryptionKeySize.Key40Bit;
		}
		else
		{
			_keySize = PdfEncryptionKeySize.Key256Bit;
		}
		if (length != 0 && ((_keySize == PdfEncryptionKeySize.Key40Bit && length != 40) || (_keySize == PdfEncryptionKeySize.Key128Bit && length != 128) || (_keySize == PdfEncryptionKeySize.Key256Bit && length != Size256)))
		{
			throw new PdfDocumentException("Invalid format: Invalid/Unsupported security dictionary.");
		}
		// Marks the loaded U and O entries as final so that UserKeyEntry, OwnerKeyEntry and
		// Process do not regenerate them.
		_keysComputed = true;
	}

	internal bool Authenticate(string password, PdfString key)
	{
		if (password == null)
		{
			throw new ArgumentNullException("password");
		}
		if (key == null)
		{
			throw new ArgumentNullException("key");
		}
		bool result = false;
		byte[] previousId = _documentId;
		// The key argument is the file's ID string. Key derivation hashes it, so it replaces the
		// document ID during the checks.
		_documentId = key.Bytes.Clone() as byte[];
		// The user password is tried first. A successful owner check also recovers and stores the
		// user password.
		if (CheckUserPassword(password))
		{
			_userPassword = password;
			result = true;
		}
		else if (CheckOwnerPassword(password))
		{
			_ownerPassword = password;
			result = true;
		}
		else
		{
			// Clears whatever key the failed checks left behind, so Process is not run with a
			// wrong key.
			_encryptionKey = null;
			result = false;
		}
		if (!result)
		{
			_documentId = previousId;
		}
		return result;
	}

	internal byte[] Process(long objectNumber, byte[] data, bool encrypt)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		// 256-bit documents use the single file key for all data; the object number plays no part.
		if (KeySize == PdfEncryptionKeySize.Key256Bit)
		{
			if (encrypt)
			{
				return AesEncrypt256(data);
			}
			return AesDecrypt256(data);
		}
		EnsureKeys();
		// The generation number is always taken as 0 here, so only the object number varies the
		// key.
		int generation = 0;
		int keyLength = 0;
		byte[] key = null;
		// 40-bit path: the input is the 5 key bytes plus 3 object-number bytes plus 2 generation
		// bytes, 10 bytes in all. ComputeObjectKey returns the full 16-byte MD5 hash, and
		// keyLength of 10 limits RC4 to its first 10 bytes.
		if (EncryptionKey.Length == 5)
		{
			key = new byte[EncryptionKey.Length + 5];
			int i = 0;
			for (int count = EncryptionKey.Length; i < count; i++)
			{
				key[i] = EncryptionKey[i];
			}
			int index = EncryptionKey.Length - 1;
			key[++index] = (byte)objectNumber;
			key[++index] = (byte)(objectNumber >> 8);
			key[++index] = (byte)(objectNumber >> 16);
			key[++index] = (byte)generation;
			key[++index] = (byte)(generation >> 8);
			keyLength = key.Length;
			key = ComputeObjectKey(key);
		}
		else
		{
			// 128-bit path: MD5 is fed the file key, then the 5 object and generation bytes, then
			// the AES salt when AES is used. The 16-byte hash is the object key.
			key = new byte[5];
			Md5.Initialize();
			int index = -1;
			key[++index] = (byte)objectNumber;
			key[++index] = (byte)(objectNumber >> 8);
			key[++index] = (byte)(objectNumber >> 16);
			key[++index] = (byte)generation;
			key[++index] = (byte)(generation >> 8);
			Md5.TransformBlock(EncryptionKey, 0, EncryptionKey.Length, EncryptionKey, 0);
			Md5.TransformBlock(key, 0, key.Length, key, 0);
			if (Algorithm == PdfEncryptionAlgorithm.AES)
			{
				Md5.TransformBlock(s_aesSalt, 0, s_aesSalt.Length, s_aesSalt, 0);
			}
			// A zero-length final block finishes the hash so that Md5.Hash can be read.
			Md5.TransformFinalBlock(key, 0, 0);
			key = Md5.Hash;
			keyLength = key.Length;
		}
		// Keeps keyLength within the actual key so that InitializeRc4 never indexes past it.
		keyLength = Math.Min(keyLength, key.Length);
		if (Algorithm == PdfEncryptionAlgorithm.AES)
		{
			if (encrypt)
			{
				return AesEncrypt(data, key);
			}
			return AesDecrypt(data, key);
		}
		return Rc4Transform(data, key, keyLength);
	}

	internal void Save(PdfDictionary dictionary)
	{
		dictionary.SetName("Filter", "Standard");
		dictionary.SetInteger("P", _permissionFlags);
		dictionary.SetItem("U", new PdfString(UserKeyEntry));
		dictionary.SetItem("O", new PdfString(OwnerKeyEntry));
		// GetKeyLength returns bytes, and Length is written in bits; for example, 16 bytes becomes
		// 128.
		dictionary.SetInteger("Length", GetKeyLength() * 8);
		// AES and 256-bit keys need a crypt filter dictionary, and both stream and string filters
		// point to StdCF. RC4 keys get none.
		if (Algorithm == PdfEncryptionAlgorithm.AES || KeySize == PdfEncryptionKeySize.Key256Bit)
		{
			if (_revisionEntry > 0)
			{
				dictionary.SetInteger("R", _revisionEntry);
			}
			else
			{
				dictionary.SetInteger("R", (int)_keySize + 2);
			}
			if (_versionEntry > 0)
			{
				dictionary.SetInteger("V", _versionEntry);
			}
			else
			{
				dictionary.SetInteger("V", (int)_keySize + 2);
			}
			dictionary.SetName("StmF", "StdCF");
			dictionary.SetName("StrF", "StdCF");
			dictionary.SetItem("CF", new PdfDictionary(CreateCryptFilters()));
			if (KeySize == PdfEncryptionKeySize.Key256Bit)
			{
				dictionary.SetItem("UE", new PdfString(_userEncryptedKey));
				dictionary.SetItem("OE", new PdfString(_ownerEncryptedKey));
				dictionary.SetItem("Perms", new PdfString(_encryptedPermissions));
			}
		}
		else
		{
			if (_revisionEntry > 0)
			{
				dictionary.SetInteger("R", _revisionEntry);
			}
			else
			{
				dictionary.SetInteger("R", (int)_keySize + 1);
			}
			if (_versionEntry > 0)
			{
				dictionary.SetInteger("V", _versionEntry);
			}
			else
			{
				dictionary.SetInteger("V", (int)_keySize);
			}
		}
		// The encryption dictionary's own strings must be written as they are, so it is excluded
		// from encryption.
		dictionary.IsEncryptable = false;
	}

	private byte[] PadPassword(string source)
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}
		// Passwords for the MD5/RC4 revisions are encoded with the system default code page.
		byte[] bytes = PasswordEncoding.GetBytes(source);
		return PadPassword(bytes);
	}

	private byte[] PadPassword(byte[] sourceBytes)
	{
		if (sourceBytes == null)
		{
			throw new ArgumentNullException("sourceBytes");
		}
		// The result is always 32 bytes. The password is truncated to 32 bytes, and the rest is
		// filled from the start of Padding; for example, a 3-byte password is followed by the
		// first 29 padding bytes.
		byte[] padded = new byte[PaddingLength];
		int length = sourceBytes.Length;
		if (length > 0)
		{
			Array.Copy(sourceBytes, 0, padded, 0, Math.Min(length, PaddingLength));
		}
		if (length < PaddingLength)
		{
			Array.Copy(Padding, 0, padded, length, PaddingLength - length);
		}
		return padded;
	}

	/// <summary>
	/// Uses the whole key. The three-argument overload lets callers use only a prefix of the key.
	/// </summary>
	private byte[] Rc4Transform(byte[] data, byte[] key)
	{
		return Rc4Transform(data, key, key.Length);
	}

	private byte[] Rc4Transform(byte[] data, byte[] key, int keyLength)
	{
		byte[] output = new byte[data.Length];
		InitializeRc4(key, keyLength);
		// From here keyLength is reused to hold the data length: one keystream byte is produced
		// per input byte.
		keyLength = data.Length;
		int x = 0;
		int y = 0;
		// The RC4 output loop. Applying the same key to the output reverses the transform.
		for (int i = 0; i < keyLength; i++)
		{
			x = (x + 1) % Size256;
			y = (y + Rc4State[x]) % Size256;
			byte swap = Rc4State[x];
			Rc4State[x] = Rc4State[y];
			Rc4State[y] = swap;
			int index = (Rc4State[x] + Rc4State[y]) % Size256;
			byte keyByte = Rc4State[index];
			output[i] = (byte)(data[i] ^ keyByte);
		}
		return output;
	}

	private byte[] AesEncrypt(byte[] data, byte[] key)
	{
		MemoryStream memoryStream = new MemoryStream();
		byte[] buffer = null;
		byte[] iv = CreateInitializationVector();
		AesCryptor cryptor = new AesCryptor(key, iv, true);
		// AesCryptor works out its own output sizes. Bytes from ProcessBytes and ProcessFinal are
		// concatenated in that order.
		int size = cryptor.GetOutputSize(data.Length);
		buffer = new byte[size];
		cryptor.ProcessBytes(data, 0, data.Length, buffer, 0);
		memoryStream.Write(buffer, 0, buffer.Length);
		size = cryptor.GetFinalOutputSize();
		buffer = new byte[size];
		cryptor.ProcessFinal(buffer);
		memoryStream.Write(buffer, 0, buffer.Length);
		memoryStream.Close();
		return memoryStream.ToArray();
	}

	private byte[] AesDecrypt(byte[] data, byte[] key)
	{
		MemoryStream memoryStream = new MemoryStream();
		byte[] iv = new byte[16];
		int remaining = data.Length;
		int offset = 0;
		// The first 16 bytes of the data are read as the IV.
		int copied = Math.Min(iv.Length - offset, remaining);
		Array.Copy(data, 0, iv, offset, copied);
		remaining -= copied;
		offset += copied;
		// Data shorter than one IV is returned unchanged rather than decrypted.
		if (offset == iv.Length)
		{
			AesCryptor cryptor = new AesCryptor(key, iv, false);
			int size = cryptor.GetOutputSize(remaining);
			byte[] buffer = new byte[size];
			cryptor.ProcessBytes(data, offset, remaining, buffer, 0);
			memoryStream.Write(buffer, 0, buffer.Length);
			size = cryptor.GetFinalOutputSize();
			buffer = new byte[size];
			// ProcessFinal reports how many bytes it actually wrote, so the final buffer is
			// trimmed to that count.
			remaining = cryptor.ProcessFinal(buffer);
			if (buffer.Length != remaining)
			{
				byte[] trimmed = new byte[remaining];
				Array.Copy(buffer, 0, trimmed, 0, remaining);
				memoryStream.Write(trimmed, 0, trimmed.Length);
			}
			else
			{
				memoryStream.Write(buffer, 0, buffer.Length);
			}
		}
		else
		{
			return data;
		}
		memoryStream.Close();
		return memoryStream.ToArray();
	}

	private byte[] AesEncrypt256(byte[] data)
	{
		return AesEncrypt(data, _fileKey);
	}

	private byte[] AesDecrypt256(byte[] data)
	{
		return AesDecrypt(data, _fileKey);
	}

	private byte[] CreateInitializationVector()
	{
		byte[] iv = new byte[16];
		_random.GetBytes(iv);
		return iv;
	}

	private void InitializeRc4(byte[] key, int keyLength)
	{
		byte[] expandedKey = new byte[Size256];
		int i;
		// Fills the state with 0 to 255 and repeats the first keyLength key bytes across 256
		// positions. keyLength must be greater than zero and no larger than key.Length.
		for (i = 0; i < Size256; i++)
		{
			expandedKey[i] = key[i % keyLength];
			Rc4State[i] = (byte)i;
		}
		int j = 0;
		for (int k = 0; k < Size256; k++)
		{
			j = (j + Rc4State[k] + expandedKey[k]) % Size256;
			byte swap = Rc4State[k];
			Rc4State[k] = Rc4State[j];
			Rc4State[j] = swap;
		}
	}

	/// <summary>
	/// Key length in bytes: 5 for 40-bit, 16 for 128-bit, and 32 for every other size.
	/// </summary>
	protected internal int GetKeyLength()
	{
		if (KeySize == PdfEncryptionKeySize.Key40Bit)
		{
			return 5;
		}
		if (KeySize == PdfEncryptionKeySize.Key128Bit)
		{
			return 16;
		}
		return 32;
	}

	private byte[] ComputeOwnerKey()
	{
		// An empty owner password falls back to the user password, so O can always be derived.
		string text = ((OwnerPassword == null || OwnerPassword.Length == 0) ? UserPassword : OwnerPassword);
		byte[] ownerPasswordKey = ComputeOwnerPasswordKey(text);
		byte[] paddedUserPassword = PadPassword(UserPassword);
		byte[] result = Rc4Transform(paddedUserPassword, ownerPasswordKey, ownerPasswordKey.Length);
		// Revision 3 and later add 19 more RC4 passes, using the owner key XORed with 1 through
		// 19. CheckOwnerPassword undoes them in reverse order.
		if (Revision > 2)
		{
			for (byte b = 1; b < Rc4Iterations; b = (byte)(b + 1))
			{
				byte[] xorKey = XorKey(ownerPasswordKey, b);
				result = Rc4Transform(result, xorKey, xorKey.Length);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 48 bytes: SHA-256(password, validation salt, U), then the 8-byte validation salt,
	/// then the 8-byte key salt. It reads _userKey, so ComputeUserKey256 must run first.
	/// </summary>
	private byte[] ComputeOwnerKey256()
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		_ownerSalt = new byte[16];
		_random.GetBytes(_ownerSalt);
		// The password is NFKC-normalized and UTF-8 encoded before hashing.
		byte[] bytes = Encoding.UTF8.GetBytes(_ownerPassword.Normalize(NormalizationForm.FormKC));
		Array.Copy(_ownerSalt, 0, validationSalt, 0, 8);
		Array.Copy(_ownerSalt, 8, keySalt, 0, 8);
		byte[] input = new byte[bytes.Length + validationSalt.Length + _userKey.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(validationSalt, 0, input, bytes.Length, validationSalt.Length);
		Array.Copy(_userKey, 0, input, bytes.Length + validationSalt.Length, _userKey.Length);
		byte[] hash = Sha256.ComputeHash(input);
		byte[] result = new byte[hash.Length + validationSalt.Length + keySalt.Length];
		Array.Copy(hash, 0, result, 0, hash.Length);
		Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
		Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
		return result;
	}

	/// <summary>
	/// Encrypts the 32-byte file key with AES-256 in CBC mode, using a zero IV and no padding. The
	/// key is SHA-256(owner password, owner key salt, U). It needs _ownerSalt and _fileKey to be
	/// set already.
	/// </summary>
	private byte[] ComputeOwnerEncryptedKey()
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		byte[] bytes = Encoding.UTF8.GetBytes(_ownerPassword);
		Array.Copy(_ownerSalt, 0, validationSalt, 0, 8);
		Array.Copy(_ownerSalt, 8, keySalt, 0, 8);
		byte[] input = new byte[bytes.Length + validationSalt.Length + _userKey.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(keySalt, 0, input, bytes.Length, validationSalt.Length);
		Array.Copy(_userKey, 0, input, bytes.Length + validationSalt.Length, _userKey.Length);
		byte[] key = Sha256.ComputeHash(input);
		Rijndael rijndael = Rijndael.Create();
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = Size256;
		rijndael.Key = key;
		rijndael.IV = new byte[16];
		rijndael.Padding = PaddingMode.None;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform transform = rijndael.CreateEncryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(_fileKey, 0, _fileKey.Length);
		cryptoStream.Close();
		memoryStream.Close();
		return memoryStream.ToArray();
	}

	private byte[] ComputeOwnerPasswordKey(string password)
	{
		byte[] readyToHash = PadPassword(password);
		// ComputeHash also leaves its result in Md5.Hash, which the loop and the copy below read.
		Md5.ComputeHash(readyToHash);
		if (Revision > 2)
		{
			// For revision 3 and later the hash is rehashed 50 more times, each time over the
			// previous 16-byte hash.
			for (int i = 0; i < Md5Iterations; i++)
			{
				byte[] previousHash = Md5.Hash;
				Md5.ComputeHash(previousHash);
			}
		}
		// The result is truncated to the key length, for example the first 5 hash bytes for a
		// 40-bit key.
		byte[] key = new byte[GetKeyLength()];
		Array.Copy(Md5.Hash, key, key.Length);
		return key;
	}

	private SHA256Managed Sha256
	{
		get
		{
			if (_sha256 == null)
			{
				_sha256 = new SHA256Managed();
			}
			return _sha256;
		}
	}

	private void DecryptFileKey(string password)
	{
		byte[] key = null;
		byte[] encryptedKey = null;
		// The owner salt is used first. A user check clears it, so only an owner check unwraps
		// the file key with OE.
		if (_ownerSalt != null)
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			byte[] bytes = Encoding.UTF8.GetBytes(password);
			byte[] userEntry = new byte[48];
			Array.Copy(_userKey, 0, userEntry, 0, 48);
			Array.Copy(_ownerSalt, 0, validationSalt, 0, 8);
			Array.Copy(_ownerSalt, 8, keySalt, 0, 8);
			key = new byte[bytes.Length + validationSalt.Length + userEntry.Length];
			Array.Copy(bytes, 0, key, 0, bytes.Length);
			Array.Copy(keySalt, 0, key, bytes.Length, keySalt.Length);
			Array.Copy(userEntry, 0, key, bytes.Length + validationSalt.Length, userEntry.Length);
			key = Sha256.ComputeHash(key);
			encryptedKey = _ownerEncryptedKey;
		}
		else if (_userSalt != null)
		{
			// User path: the AES key is SHA-256(password, user key salt), and it unwraps UE.
			byte[] keySalt = new byte[8];
			byte[] bytes = Encoding.UTF8.GetBytes(password);
			Array.Copy(_userSalt, 8, keySalt, 0, 8);
			key = new byte[bytes.Length + keySalt.Length];
			Array.Copy(bytes, 0, key, 0, bytes.Length);
			Array.Copy(keySalt, 0, key, bytes.Length, keySalt.Length);
			key = Sha256.ComputeHash(key);
			encryptedKey = _userEncryptedKey;
		}
		// Unwraps with AES-256 in CBC mode, using a zero IV and no padding, so a 32-byte entry
		// gives the 32-byte file key.
		Rijndael rijndael = Rijndael.Create();
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = Size256;
		rijndael.Key = key;
		rijndael.IV = new byte[16];
		rijndael.Padding = PaddingMode.None;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform transform = rijndael.CreateDecryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(encryptedKey, 0, encryptedKey.Length);
		cryptoStream.Close();
		memoryStream.Close();
		_fileKey = memoryStream.ToArray();
	}

	private byte[] XorKey(byte[] originalKey, byte value)
	{
		if (originalKey == null)
		{
			throw new ArgumentNullException("originalKey");
		}
		byte[] result = new byte[originalKey.Length];
		int i = 0;
		for (int count = originalKey.Length; i < count; i++)
		{
			// Every byte is XORed with the same value; an XOR of 0 returns a copy of the key.
			result[i] = (byte)(originalKey[i] ^ value);
		}
		return result;
	}

	private byte[] ComputeEncryptionKey(string inputPass, byte[] ownerPass)
	{
		if (inputPass == null)
		{
			throw new ArgumentNullException("inputPass");
		}
		if (ownerPass == null)
		{
			throw new ArgumentNullException("ownerPass");
		}
		byte[] paddedPassword = PadPassword(inputPass);
		ArrayList arrayList = new ArrayList();
		arrayList.AddRange(paddedPassword);
		arrayList.AddRange(ownerPass);
		// P is added as four little-endian bytes; for example, -4 becomes FC FF FF FF.
		byte[] permissionBytes = new byte[4]
		{
			(byte)_permissionFlags,
			(byte)(_permissionFlags >> 8),
			(byte)(_permissionFlags >> 16),
			(byte)(_permissionFlags >> 24)
		};
		arrayList.AddRange(permissionBytes);
		arrayList.AddRange(DocumentId);
		// With revision 3 or later and unencrypted metadata, four 0xFF bytes are appended to the
		// hash input.
		if (Revision > 2 && !EncryptMetadata)
		{
			arrayList.Add(byte.MaxValue);
			arrayList.Add(byte.MaxValue);
			arrayList.Add(byte.MaxValue);
			arrayList.Add(byte.MaxValue);
		}
		byte[] readyToHash = (byte[])arrayList.ToArray(typeof(byte));
		if (Md5 == null)
		{
			throw new NotSupportedException("Document encryption is not allowed in FIPS mode.");
		}
		Md5.ComputeHash(readyToHash);
		if (Revision > 2)
		{
			for (int i = 0; i < Md5Iterations; i++)
			{
				byte[] previousHash = Md5.Hash;
				Md5.ComputeHash(previousHash);
			}
		}
		// Stores the truncated hash as the current encryption key, which ComputeUserKey and
		// Process then use.
		EncryptionKey = new byte[GetKeyLength()];
		Array.Copy(Md5.Hash, EncryptionKey, EncryptionKey.Length);
		return EncryptionKey;
	}

	private void GenerateFileKey()
	{
		_fileKey = new byte[32];
		_random.GetBytes(_fileKey);
	}

	private byte[] ComputeUserKey()
	{
		byte[] result = null;
		if (Revision == 2)
		{
			result = ComputeUserKeyRevision2();
		}
		else
		{
			result = ComputeUserKeyRevision3();
		}
		return result;
	}

	/// <summary>
	/// Creates a new random 16-byte user salt on every call. The result is 48 bytes:
	/// SHA-256(password, validation salt), then both 8-byte salts.
	/// </summary>
	private byte[] ComputeUserKey256()
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		_userSalt = new byte[16];
		_random.GetBytes(_userSalt);
		byte[] bytes = Encoding.UTF8.GetBytes(_userPassword);
		Array.Copy(_userSalt, 0, validationSalt, 0, 8);
		Array.Copy(_userSalt, 8, keySalt, 0, 8);
		byte[] input = new byte[bytes.Length + validationSalt.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(validationSalt, 0, input, bytes.Length, validationSalt.Length);
		byte[] hash = Sha256.ComputeHash(input);
		byte[] result = new byte[hash.Length + validationSalt.Length + keySalt.Length];
		Array.Copy(hash, 0, result, 0, hash.Length);
		Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
		Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
		return result;
	}

	/// <summary>
	/// The user counterpart of ComputeOwnerEncryptedKey. Its AES key is SHA-256(user password, user
	/// key salt), and it wraps the same file key.
	/// </summary>
	private byte[] ComputeUserEncryptedKey()
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		byte[] bytes = Encoding.UTF8.GetBytes(_userPassword);
		Array.Copy(_userSalt, 0, validationSalt, 0, 8);
		Array.Copy(_userSalt, 8, keySalt, 0, 8);
		byte[] input = new byte[bytes.Length + keySalt.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(keySalt, 0, input, bytes.Length, keySalt.Length);
		byte[] key = Sha256.ComputeHash(input);
		Rijndael rijndael = Rijndael.Create();
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = Size256;
		rijndael.Key = key;
		rijndael.IV = new byte[16];
		rijndael.Padding = PaddingMode.None;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform transform = rijndael.CreateEncryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(_fileKey, 0, _fileKey.Length);
		cryptoStream.Close();
		memoryStream.Close();
		return memoryStream.ToArray();
	}

	private byte[] ComputePermissionsEntry()
	{
		// The block is P as little-endian bytes, then four 0xFF bytes, then eight fixed ASCII
		// bytes. That is exactly 16 bytes, one AES block, which is why no padding is needed.
		byte[] block = new byte[16];
		byte[] permissionBytes = new byte[4]
		{
			(byte)_permissionFlags,
			(byte)(_permissionFlags >> 8),
			(byte)(_permissionFlags >> 16),
			(byte)(_permissionFlags >> 24)
		};
		Array.Copy(permissionBytes, 0, block, 0, permissionBytes.Length);
		int index = permissionBytes.Length;
		block[index++] = byte.MaxValue;
		block[index++] = byte.MaxValue;
		block[index++] = byte.MaxValue;
		block[index++] = byte.MaxValue;
		block[index++] = (byte)'F';
		block[index++] = (byte)'a';
		block[index++] = (byte)'d';
		block[index++] = (byte)'b';
		block[index++] = (byte)'b';
		block[index++] = (byte)'b';
		block[index++] = (byte)'b';
		block[index++] = (byte)'b';
		Rijndael rijndael = Rijndael.Create();
		// A single block is encrypted in ECB mode with the file key; the IV is not used in ECB.
		rijndael.Mode = CipherMode.ECB;
		rijndael.KeySize = Size256;
		rijndael.Key = _fileKey;
		rijndael.IV = new byte[16];
		rijndael.Padding = PaddingMode.None;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform transform = rijndael.CreateEncryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(block, 0, block.Length);
		cryptoStream.Close();
		memoryStream.Close();
		return memoryStream.ToArray();
	}

	private byte[] ComputeUserKeyRevision2()
	{
		if (EncryptionKey == null)
		{
			throw new ArgumentNullException("EncryptionKey");
		}
		// Revision 2: U is the 32-byte padding table encrypted with RC4 under the file key.
		byte[] paddedPassword = PadPassword(string.Empty);
		return Rc4Transform(paddedPassword, EncryptionKey);
	}

	private byte[] ComputeUserKeyRevision3()
	{
		if (EncryptionKey == null)
		{
			throw new ArgumentNullException("EncryptionKey");
		}
		ArrayList arrayList = new ArrayList();
		byte[] paddedPassword = PadPassword(string.Empty);
		arrayList.AddRange(paddedPassword);
		arrayList.AddRange(DocumentId);
		byte[] readyToHash = (byte[])arrayList.ToArray(typeof(byte));
		// Revision 3: hashes the padding table and the document ID with MD5, runs 20 RC4 passes
		// (the first with the key, then with the key XORed with 1 to 19), and pads the 16-byte
		// result to 32 bytes. Only the first 16 bytes are compared when checking.
		byte[] hash = Md5.ComputeHash(readyToHash);
		byte[] truncatedHash = new byte[16];
		Array.Copy(hash, 0, truncatedHash, 0, truncatedHash.Length);
		byte[] encrypted = Rc4Transform(truncatedHash, EncryptionKey);
		for (byte b = 1; b < Rc4Iterations; b = (byte)(b + 1))
		{
			byte[] xorKey = XorKey(EncryptionKey, b);
			encrypted = Rc4Transform(encrypted, xorKey, xorKey.Length);
		}
		byte[] result = PadPassword(encrypted);
		return result;
	}

	private void EnsureKeys()
	{
		if (!_keysComputed)
		{
			// The order matters: UE and OE need the salts from ComputeUserKey256 and
			// ComputeOwnerKey256 and the file key, and Perms needs the file key.
			if (KeySize == PdfEncryptionKeySize.Key256Bit)
			{
				_userKey = ComputeUserKey256();
				_ownerKey = ComputeOwnerKey256();
				GenerateFileKey();
				_userEncryptedKey = ComputeUserEncryptedKey();
				_ownerEncryptedKey = ComputeOwnerEncryptedKey();
				_encryptedPermissions = ComputePermissionsEntry();
			}
			else
			{
				if (Md5 == null)
				{
					throw new NotSupportedException("Document encryption is not allowed in FIPS mode.");
				}
				// O is computed first because the encryption key hashes O, and U is computed last
				// because it is encrypted with that key.
				_ownerKey = ComputeOwnerKey();
				_encryptionKey = ComputeEncryptionKey(UserPassword, _ownerKey);
				_userKey = ComputeUserKey();
			}
			_keysComputed = true;
		}
	}

	private byte[] ComputeObjectKey(byte[] originalKey)
	{
		if (originalKey == null)
		{
			throw new ArgumentNullException("originalKey");
		}
		int length = originalKey.Length;
		byte[] hash = Md5.ComputeHash(originalKey);
		byte[] result = hash;
		// Inputs of 16 bytes or fewer keep the whole 16-byte hash. Longer ones are cut to the key
		// length plus 5, with a maximum of 16.
		if (length > 16)
		{
			int keyLength = Math.Min(GetKeyLength() + 5, 16);
			result = new byte[keyLength];
			Array.Copy(hash, 0, result, 0, keyLength);
		}
		return result;
	}

	private bool CheckUserPassword(string password)
	{
		if (_keySize == PdfEncryptionKeySize.Key256Bit)
		{
			return CheckUserPassword256(password);
		}
		// This overwrites _encryptionKey even when the check fails; Authenticate clears it if no
		// password matches.
		_encryptionKey = ComputeEncryptionKey(password, _ownerKey);
		byte[] userKey = ComputeUserKey();
		bool flag;
		if (Revision == 2)
		{
			flag = ArraysEqual(userKey, _userKey);
		}
		else
		{
			// Revision 3 and later compare only the first 16 bytes, because the rest of U is
			// arbitrary padding.
			flag = ArraysEqual(userKey, _userKey, AesBlockSize);
		}
		return flag;
	}

	private bool CheckUserPassword256(string password)
	{
		byte[] validationSalt = new byte[8];
		byte[] storedHash = new byte[32];
		_userSalt = new byte[16];
		// U holds a 32-byte hash, then an 8-byte validation salt, then an 8-byte key salt.
		// Clearing the owner salt makes DecryptFileKey take the UE path.
		_ownerSalt = null;
		byte[] bytes = Encoding.UTF8.GetBytes(password);
		Array.Copy(_userKey, 0, storedHash, 0, storedHash.Length);
		Array.Copy(_userKey, 32, _userSalt, 0, 16);
		Array.Copy(_userSalt, 0, validationSalt, 0, validationSalt.Length);
		byte[] input = new byte[bytes.Length + validationSalt.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(validationSalt, 0, input, bytes.Length, validationSalt.Length);
		byte[] hash = Sha256.ComputeHash(input);
		bool result = false;
		if (hash.Length == storedHash.Length)
		{
			int i;
			for (i = 0; i < hash.Length && hash[i] == storedHash[i]; i++)
			{
			}
			if (i == hash.Length)
			{
				result = true;
			}
		}
		// The file key is unwrapped whatever the comparison result; the returned flag is what
		// tells success.
		DecryptFileKey(password);
		return result;
	}

	private bool CheckOwnerPassword(string password)
	{
		if (_keySize == PdfEncryptionKeySize.Key256Bit)
		{
			return CheckOwnerPassword256(password);
		}
		// The key is derived from the candidate owner password and used to RC4-decrypt O back into
		// the padded user password.
		_encryptionKey = ComputeOwnerPasswordKey(password);
		byte[] decrypted = _ownerKey;
		if (Revision == 2)
		{
			decrypted = Rc4Transform(decrypted, _encryptionKey);
		}
		else if (Revision > 2)
		{
			decrypted = _ownerKey;
			// The XOR values run from 19 down to 0, undoing the passes of ComputeOwnerKey in
			// reverse; the last pass, XOR 0, uses the plain key.
			for (int i = 0; i < Rc4Iterations; i++)
			{
				byte[] xorKey = XorKey(_encryptionKey, (byte)(Rc4Iterations - i - 1));
				decrypted = Rc4Transform(decrypted, xorKey);
			}
		}
		// The owner-derived key is discarded; CheckUserPassword recomputes the real file key from
		// the recovered user password.
		_encryptionKey = null;
		string userPassword = GetPasswordFromPadded(decrypted);
		if (CheckUserPassword(userPassword))
		{
			_userPassword = userPassword;
			_ownerPassword = password;
			return true;
		}
		return false;
	}

	private bool CheckOwnerPassword256(string password)
	{
		byte[] validationSalt = new byte[8];
		byte[] storedHash = new byte[32];
		// O has the same 48-byte layout as U. The hash also covers the 48-byte U entry, and the
		// salt left here makes DecryptFileKey unwrap OE.
		_ownerSalt = new byte[16];
		byte[] userEntry = new byte[48];
		Array.Copy(_userKey, 0, userEntry, 0, 48);
		byte[] bytes = Encoding.UTF8.GetBytes(password);
		Array.Copy(_ownerKey, 0, storedHash, 0, storedHash.Length);
		Array.Copy(_ownerKey, 32, _ownerSalt, 0, 16);
		Array.Copy(_ownerSalt, 0, validationSalt, 0, validationSalt.Length);
		byte[] input = new byte[bytes.Length + validationSalt.Length + userEntry.Length];
		Array.Copy(bytes, 0, input, 0, bytes.Length);
		Array.Copy(validationSalt, 0, input, bytes.Length, validationSalt.Length);
		Array.Copy(userEntry, 0, input, bytes.Length + validationSalt.Length, userEntry.Length);
		byte[] hash = Sha256.ComputeHash(input);
		bool result = false;
		if (hash.Length == storedHash.Length)
		{
			int i;
			for (i = 0; i < hash.Length && hash[i] == storedHash[i]; i++)
			{
			}
			if (i == hash.Length)
			{
				result = true;
			}
		}
		DecryptFileKey(password);
		return result;
	}

	private string GetPasswordFromPadded(byte[] bytes)
	{
		int length = bytes.Length;
		for (int i = 0; i < length; i++)
		{
			// The password ends at the first place where two bytes in a row match the first two
			// padding bytes; with no match, all 32 bytes are decoded.
			if (bytes[i] == s_padding[0] && i < length - 1 && bytes[i + 1] == s_padding[1])
			{
				length = i;
				break;
			}
		}
		return PdfString.DecodeText(bytes, length);
	}

	private bool ArraysEqual(byte[] first, byte[] second)
	{
		bool result = true;
		if (first == null || second == null)
		{
			result = first == second;
		}
		else if (first.Length != second.Length)
		{
			result = false;
		}
		else
		{
			int i = 0;
			for (int count = first.Length; i < count; i++)
			{
				if (first[i] != second[i])
				{
					result = false;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Compares only the first size bytes, but arrays of different lengths are unequal even when
	/// that prefix matches. It throws if either array is shorter than size.
	/// </summary>
	private bool ArraysEqual(byte[] first, byte[] second, int size)
	{
		bool result = true;
		if (first == null || second == null)
		{
			result = first == second;
		}
		else
		{
			if (first.Length < size || second.Length < size)
			{
				throw new ArgumentException("Size of one of the arrays are less then requisted size.");
			}
			if (first.Length != second.Length)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < size; i++)
				{
					if (first[i] != second[i])
					{
						result = false;
						break;
					}
				}
			}
		}
		return result;
	}

	private PdfDictionary CreateCryptFilters()
	{
		PdfDictionary filters = new PdfDictionary();
		PdfDictionary standardFilter = new PdfDictionary();
		if (!standardFilter.ContainsKey(new PdfName("CFM")))
		{
			// AESV3 marks 256-bit AES and AESV2 marks 128-bit AES. Length is written as 32 for
			// 256-bit and 128 otherwise.
			if (KeySize == PdfEncryptionKeySize.Key256Bit)
			{
				standardFilter[new PdfName("CFM")] = new PdfName("AESV3");
			}
			else
			{
				standardFilter[new PdfName("CFM")] = new PdfName("AESV2");
			}
		}
		if (!standardFilter.ContainsKey(new PdfName("AuthEvent")))
		{
			standardFilter[new PdfName("AuthEvent")] = new PdfName("DocOpen");
		}
		if (!standardFilter.ContainsKey(new PdfName("Length")))
		{
			if (KeySize == PdfEncryptionKeySize.Key256Bit)
			{
				standardFilter[new PdfName("Length")] = new PdfInteger(32);
			}
			else
			{
				standardFilter[new PdfName("Length")] = new PdfInteger(128);
			}
		}
		if (!filters.ContainsKey(new PdfName("StdCF")))
		{
			filters[new PdfName("StdCF")] = standardFilter;
		}
		return filters;
	}

	private static object s_paddingLock = new object();

	/// <summary>
	/// Appended to the MD5 input only when per-object keys are derived for 128-bit AES.
	/// </summary>
	private static readonly byte[] s_aesSalt = new byte[4] { 115, 65, 108, 84 };
}
