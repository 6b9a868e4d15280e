/// <summary>
/// Builds a chain of byte transforms linked through Next, where Process runs BeginOperation,
/// ProcessData and EndOperation on the head and each step forwards down the chain.
/// BlockCipherTransformModule encrypts or decrypts the data in place, and DigestTransformModule
/// feeds it to a digest. Each acts only when its Operations array lists the requested operation.
/// For Encrypt, both let downstream modules run before acting; for Decrypt, they act first and then
/// forward, so decryption undoes the chain's encryption in reverse order.
/// </summary>
internal class TransformModule {
	private int _kind;
	private TransformModule _next;
	public TransformModule Next {
		get {
			return _next;
		}
		set {
			_next = value;
		}
	}
	public TransformOperation[] Operations {
		get {
			return _operations;
		}
		set {
			_operations = value;
		}
	}
	public int Kind {
		get {
			return _kind;
		}
	}
	/// <summary>
	/// Follows module and its Next links recursively, returning false if this instance appears and
	/// true once the walk reaches null. For a chain B -&gt; A, A.CanLink(B) is false.
	/// </summary>
	public bool CanLink(TransformModule module) {
		bool result = true;
		if (module == null) {
			result = true;
		} else if (module == this) {
			result = false;
		} else {
			result = CanLink(module._next);
		}
		return result;
	}
	/// <summary>
	/// The base hooks only forward to Next. Overrides call base to keep the chain going, and
	/// whether they do so before or after their own work sets the order in which modules act.
	/// </summary>
	protected virtual void BeginOperation(TransformOperation operation) {
		if (Next != null) {
			Next.BeginOperation(operation);
		}
	}
	protected virtual void EndOperation(TransformOperation operation) {
		if (Next != null) {
			Next.EndOperation(operation);
		}
	}
	protected virtual void ProcessData(byte[] data, int count, TransformOperation operation) {
		if (Next != null) {
			Next.ProcessData(data, count, operation);
		}
	}
	/// <summary>
	/// EndOperation runs in finally, so modules finish or reset even when ProcessData throws.
	/// BeginOperation sits outside the try, so a throw there skips EndOperation. data is changed in
	/// place, and the returned count is the input count.
	/// </summary>
	public virtual int Process(ref byte[] data, int count, TransformOperation operation) {
		int result = count;
		BeginOperation(operation);
		try {
			ProcessData(data, count, operation);
		} finally {
			EndOperation(operation);
		}
		return result;
	}
	~TransformModule() {
		Next = null;
	}
	/// <summary>
	/// Starts as a one-element array holding default(TransformOperation).
	/// </summary>
	private TransformOperation[] _operations = new TransformOperation[1];
}
/// <summary>
/// Every digest hook here is empty or returns an empty array or zero, so this class only sets when
/// the hooks run relative to the chain.
/// </summary>
internal class DigestTransformModule : TransformModule {
	public virtual void Initialize() {
		Reset(true);
	}
	public virtual void Update(byte[] buffer, int offset, int count) {
	}
	protected void Reset(bool starting) {
	}
	public virtual void Finish() {
		Reset(false);
	}
	public virtual byte[] GetPadding() {
		return ByteUtils.EmptyBytes();
	}
	public virtual int GetChunkSize() {
		int result = 0;
		return result;
	}
	public virtual byte[] GetResult() {
		return ByteUtils.EmptyBytes();
	}
	/// <summary>
	/// Resets the digest before downstream modules begin. Stream throws before forwarding, so no
	/// later module's BeginOperation runs.
	/// </summary>
	protected override void BeginOperation(TransformOperation operation) {
		Initialize();
		if (operation == TransformOperation.Stream) {
			throw new System.NotSupportedException();
		}
		base.BeginOperation(operation);
	}
	/// <summary>
	/// Runs after downstream modules end: Compute closes the digest with Finish, and any other
	/// operation resets it with Initialize.
	/// </summary>
	protected override void EndOperation(TransformOperation operation) {
		base.EndOperation(operation);
		if (operation != TransformOperation.Compute) {
			Initialize();
			return;
		}
		Finish();
	}
	/// <summary>
	/// For every operation except Decrypt, the data first goes down the chain, so the digest sees
	/// bytes already changed by downstream modules. For Decrypt, the digest step runs before
	/// forwarding.
	/// </summary>
	protected override void ProcessData(byte[] data, int count, TransformOperation operation) {
		if (operation != TransformOperation.Decrypt) {
			base.ProcessData(data, count, operation);
		}
		if (new System.Collections.ArrayList(Operations).Contains(operation)) {
			int offset = 0;
			int remaining;
			// The chunked loops need a positive chunk size, since each pass subtracts at most
			// chunkSize from remaining.
			int chunkSize = GetChunkSize();
			remaining = count;
			// Compute feeds all the data in one Update and leaves Finish to EndOperation; Encrypt
			// and Stream call Finish after each chunk.
			if (operation == TransformOperation.Compute) {
				Update(data, 0, count);
			} else if (new System.Collections.ArrayList(new object[]{
				TransformOperation.Encrypt,
				TransformOperation.Stream
			}).Contains(operation)) {
				int length;
				// Example: a count of 40 with a chunk size of 16 gives Update and Finish on 16, 16
				// and 8 bytes.
				while (remaining > 0) {
					length = remaining;
					if (length > chunkSize) {
						length = chunkSize;
					}
					Update(data, offset, length);
					Finish();
					remaining -= length;
					offset += length;
				}
			} else {
				// Other listed operations, Decrypt included, feed a full chunk of GetPadding() per
				// chunk instead of the data. The chunk count is the same, so 40 bytes at size 16
				// still gives three Update and Finish pairs.
				int length;
				while (remaining > 0) {
					length = chunkSize;
					if (length > remaining) {
						length = remaining;
					}
					Update(GetPadding(), 0, chunkSize);
					Finish();
					remaining -= length;
					offset += length;
				}
			}
		}
		if (operation == TransformOperation.Decrypt) {
			base.ProcessData(data, count, operation);
		}
	}
}
/// <summary>
/// Drives a block cipher whose sizes, key setup and single-block steps come from the virtual
/// GetSizes, Initialize, EncryptBlock and DecryptBlock, running them in ECB, CBC or CTR mode.
/// _vector carries the CBC chaining value. _counter, _keyStream and _counterPosition hold CTR
/// state, which Encrypt and Decrypt share and which only the constructor and CTR itself set.
/// </summary>
internal class BlockCipherTransformModule : TransformModule {
	private CipherMode _mode;
	private int _keySize;
	private int _blockSize;
	private int _scheduleSize;
	private byte[] _buffer;
	private byte[] _initialVector;
	private byte[] _vector;
	private byte[] _keySchedule;
	private bool _initialized;
	private int _counterPosition;
	private byte[] _keyStream;
	private byte[] _counter;
	protected byte[] KeySchedule {
		get {
			return _keySchedule;
		}
	}
	protected byte[] WorkBuffer {
		get {
			return _buffer;
		}
	}
	protected int ScheduleSize {
		get {
			return _scheduleSize;
		}
	}
	public CipherMode Mode {
		get {
			return _mode;
		}
		set {
			_mode = value;
		}
	}
	public int KeySize {
		get {
			return _keySize;
		}
	}
	public int BlockSize {
		get {
			return _blockSize;
		}
	}
	public bool Initialized {
		get {
			return _initialized;
		}
		set {
			_initialized = value;
		}
	}
	public byte[] InitialVector {
		get {
			return _initialVector;
		}
	}
	public byte[] Vector {
		get {
			return _vector;
		}
	}
	protected void PrepareKey(int keyLength) {
		_initialized = false;
		Clear();
	}
	/// <summary>
	/// With a null iv, InitialVector is encrypted in place, so the result depends on its current
	/// contents. Otherwise iv, at most BlockSize bytes, overwrites its leading bytes. Either way
	/// Vector restarts from InitialVector.
	/// </summary>
	protected virtual void SetInitialVector(byte[] iv) {
		if (iv == null) {
			EncryptBlock(InitialVector, 0);
		} else {
			iv.CopyTo(InitialVector, 0);
		}
		InitialVector.CopyTo(Vector, 0);
		Initialized = true;
	}
	public virtual void GetSizes(ref int blockSize, ref int keySize, ref int scheduleSize) {
		blockSize = 0;
		keySize = 0;
		scheduleSize = 0;
	}
	public virtual byte[] GetResult() {
		return ByteUtils.EmptyBytes();
	}
	protected virtual void EncryptBlock(byte[] block, int offset) {
	}
	protected virtual void DecryptBlock(byte[] block, int offset) {
	}
	/// <summary>
	/// GetSizes is a virtual call, so it reaches the subclass override before that subclass's
	/// constructor body runs. The buffers are sized from it before SetKey uses them.
	/// _counterPosition starts at _blockSize so the first CTR byte forces a new key-stream block.
	/// </summary>
	public BlockCipherTransformModule(byte[] key) {
		GetSizes(ref _blockSize, ref _keySize, ref _scheduleSize);
		_initialVector = new byte[_blockSize];
		_vector = new byte[_blockSize];
		_buffer = new byte[_blockSize];
		_keySchedule = new byte[_scheduleSize];
		Clear();
		if (key != null) {
			SetKey(key, null);
		}
		_keyStream = new byte[_blockSize];
		_counter = new byte[_blockSize];
		_counterPosition = _blockSize;
	}
	~BlockCipherTransformModule() {
		Clear();
	}
	public int GetKeySize() {
		int keySize = 0;
		int unused = 0;
		GetSizes(ref unused, ref keySize, ref unused);
		return keySize;
	}
	public static bool IsSupported() {
		return true;
	}
	public virtual void Initialize(byte[] key, int keyLength, byte[] iv) {
	}
	/// <summary>
	/// Longer keys are passed on with a length clamped to KeySize. Initialize may call
	/// SetInitialVector itself, as AesTransformModule's does, and with a null iv the call here then
	/// encrypts InitialVector again. ResetVector then copies the old _vector into _buffer and
	/// restarts _vector from InitialVector.
	/// </summary>
	public void SetKey(byte[] key, byte[] iv) {
		int length = key.Length;
		if (length > _keySize) {
			length = _keySize;
		}
		Initialize(key, length, iv);
		SetInitialVector(iv);
		ResetVector();
		_initialized = true;
	}
	public virtual void ResetVector() {
		_vector.CopyTo(_buffer, 0);
		_initialVector.CopyTo(_vector, 0);
	}
	/// <summary>
	/// Sets InitialVector and Vector to 255 bytes and marks the module uninitialized, so Encrypt
	/// and Decrypt throw until a key is set again.
	/// </summary>
	public virtual void Clear() {
		_initialized = false;
		for (int i = 0; i < _blockSize; i++) {
			_initialVector[i] = 255;
		}
		for (int i = 0; i < _blockSize; i++) {
			_vector[i] = 255;
		}
	}
	/// <summary>
	/// Encrypts count bytes from the start of input into output, which may be the same array. Modes
	/// other than ECB, CBC and CTR return without writing.
	/// </summary>
	public void Encrypt(byte[] input, byte[] output, int count) {
		int inputOffset = 0;
		int outputOffset = 0;
		byte[] block = new byte[_blockSize];
		if (!Initialized) {
			throw new System.Exception("not initialized");
		}
		switch (_mode) {
		default:
			return;
		case CipherMode.Ecb:
			if (input != output) {
				input.CopyTo(output, inputOffset);
			}
			// ECB copies input into output first, then encrypts output one block at a time.
			while (count >= _blockSize) {
				System.Array.Copy(output, inputOffset, block, 0, _blockSize);
				EncryptBlock(block, 0);
				System.Array.Copy(block, 0, output, inputOffset, _blockSize);
				inputOffset += _blockSize;
				count -= _blockSize;
			}
			if (count > 0) {
				block = new byte[WorkBuffer.Length];
				System.Array.Copy(output, inputOffset, block, 0, count);
				EncryptBlock(block, 0);
				System.Array.Copy(block, 0, output, inputOffset, count);
			}
			return;
		case CipherMode.Cbc:
			// Each block is xored with _vector and encrypted in output. The next chaining value is
			// then formed in _vector from the ciphertext and the old _vector, which Decrypt
			// reproduces in its block array.
			while (count >= _blockSize) {
				ByteUtils.Xor(input, inputOffset, _vector, 0, _blockSize, output, outputOffset);
				EncryptBlock(output, outputOffset);
				ByteUtils.Xor(output, outputOffset, _vector, 0, _blockSize, _vector, 0);
				inputOffset += _blockSize;
				outputOffset += _blockSize;
				count -= _blockSize;
			}
			// A tail shorter than a block is xored with the encryption of the current _vector, the
			// same steps Decrypt takes, so tails round-trip without padding.
			if (count > 0) {
				_vector.CopyTo(_buffer, 0);
				EncryptBlock(_buffer, 0);
				ByteUtils.Xor(input, inputOffset, _buffer, 0, count, output, outputOffset);
				ByteUtils.Xor(_buffer, 0, _vector, 0, _blockSize, _vector, 0);
			}
			return;
		// The counter's first 8 bytes form a little-endian number incremented before each new
		// key-stream block. The first block therefore encrypts a counter with 1 in byte 0, while
		// bytes 8 to 15 stay zero. When all 8 bytes are 255, they wrap to zero. _counterPosition
		// carries over between calls, so a stream may be split at any byte.
		case CipherMode.Ctr:
			input.CopyTo(output, inputOffset);
			for (int i = 0; i < count; i++) {
				int position;
				if (_counterPosition == _blockSize) {
					for (int j = 0; j < 8; j++) {
						if (_counter[j] < 255) {
							_counter[j] = (byte)(_counter[j] + 1);
							break;
						}
						_counter[j] = 0;
					}
					_counter.CopyTo(_keyStream, 0);
					EncryptBlock(_keyStream, 0);
					_counterPosition = 0;
				}
				position = _counterPosition;
				_counterPosition++;
				output[i] = (byte)(output[i] ^ _keyStream[position]);
			}
			return;
		case CipherMode.Cfb:
		case CipherMode.Ofb:
		case CipherMode.Cts:
		case CipherMode.Cfb8:
		case CipherMode.Ofb8:
		case CipherMode.Stream:
			return;
		}
	}
	/// <summary>
	/// Mirrors Encrypt. The CTR branch is identical, since xoring with the same key stream undoes
	/// it.
	/// </summary>
	public void Decrypt(byte[] input, byte[] output, int count) {
		int offset = 0;
		byte[] block = new byte[WorkBuffer.Length];
		if (!Initialized) {
			throw new System.Exception("not initialized");
		}
		switch (_mode) {
		default:
			return;
		case CipherMode.Ecb:
			if (input != output) {
				input.CopyTo(output, offset);
			}
			while (count >= _blockSize) {
				System.Array.Copy(output, offset, block, 0, _blockSize);
				DecryptBlock(block, 0);
				System.Array.Copy(block, 0, output, offset, _blockSize);
				offset += _blockSize;
				count -= _blockSize;
			}
			if (count > 0) {
				block = new byte[WorkBuffer.Length];
				System.Array.Copy(output, offset, block, 0, count);
				DecryptBlock(block, 0);
				System.Array.Copy(block, 0, output, offset, count);
			}
			return;
		// input is copied whole into output and decrypted there. Before each DecryptBlock, _buffer
		// saves the Xor of the ciphertext and the chaining value; that becomes the next block's
		// chaining value and finally _vector.
		case CipherMode.Cbc:
			input.CopyTo(output, 0);
			_vector.CopyTo(block, 0);
			for (; count >= _blockSize; count -= _blockSize) {
				ByteUtils.Xor(output, offset, block, 0, _blockSize, _buffer, 0);
				DecryptBlock(output, offset);
				ByteUtils.Xor(output, offset, block, 0, _blockSize, output, offset);
				_buffer.CopyTo(block, 0);
				offset += _blockSize;
			}
			block.CopyTo(_vector, 0);
			// The partial tail uses EncryptBlock, not DecryptBlock, to match how Encrypt produced
			// it.
			if (count > 0) {
				_vector.CopyTo(_buffer, 0);
				EncryptBlock(_buffer, 0);
				ByteUtils.Xor(_buffer, 0, output, offset, count, output, offset);
				ByteUtils.Xor(_buffer, 0, _vector, 0, _blockSize, _vector, 0);
			}
			return;
		case CipherMode.Ctr:
			input.CopyTo(output, offset);
			for (int i = 0; i < count; i++) {
				int position;
				if (_counterPosition == _blockSize) {
					for (int j = 0; j < 8; j++) {
						if (_counter[j] < 255) {
							_counter[j] = (byte)(_counter[j] + 1);
							break;
						}
						_counter[j] = 0;
					}
					_counter.CopyTo(_keyStream, 0);
					EncryptBlock(_keyStream, 0);
					_counterPosition = 0;
				}
				position = _counterPosition;
				_counterPosition++;
				output[i] = (byte)(output[i] ^ _keyStream[position]);
			}
			return;
		// Cfb8, Ofb8 and Stream leave the switch and are passed to Encrypt; Cfb, Ofb and Cts
		// return here.
		case CipherMode.Cfb8:
		case CipherMode.Ofb8:
		case CipherMode.Stream:
			break;
		case CipherMode.Cfb:
		case CipherMode.Ofb:
		case CipherMode.Cts:
			return;
		}
		Encrypt(input, output, count);
	}
	protected override void BeginOperation(TransformOperation operation) {
		base.BeginOperation(operation);
	}
	protected override void EndOperation(TransformOperation operation) {
		base.EndOperation(operation);
	}
	/// <summary>
	/// Works in place on data and skips the transform unless Operations lists the operation. Any
	/// listed operation other than Decrypt, Compute included, is encrypted after the downstream
	/// modules have run.
	/// </summary>
	protected override void ProcessData(byte[] data, int count, TransformOperation operation) {
		if (operation == TransformOperation.Decrypt) {
			if (new System.Collections.ArrayList(Operations).Contains(operation)) {
				Decrypt(data, data, count);
			}
			base.ProcessData(data, count, operation);
			return;
		}
		base.ProcessData(data, count, operation);
		if (new System.Collections.ArrayList(Operations).Contains(operation)) {
			Encrypt(data, data, count);
		}
	}
}
