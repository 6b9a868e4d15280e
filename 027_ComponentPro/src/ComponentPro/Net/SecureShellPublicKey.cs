using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// An SSH public key in its wire form (the key blob), as a server presents it.
	/// </summary>
	public class SecureShellPublicKey
	{
		private readonly byte[] keyBlob;

		public SecureShellPublicKey(byte[] keyBlob)
		{
			if (keyBlob == null)
				throw new ArgumentNullException("keyBlob");
			this.keyBlob = (byte[])keyBlob.Clone();
		}

		public SecureShellFingerprint Fingerprint
		{
			get { return new SecureShellFingerprint(keyBlob); }
		}
	}

	/// <summary>
	/// The MD5 fingerprint of an SSH key blob, written as colon-separated hex pairs.
	/// </summary>
	public class SecureShellFingerprint
	{
		private readonly byte[] hash;

		internal SecureShellFingerprint(byte[] keyBlob)
		{
			using (MD5 md5 = MD5.Create())
				hash = md5.ComputeHash(keyBlob);
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				if (i > 0)
					text.Append(':');
				text.Append(hash[i].ToString("x2"));
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// One keyboard-interactive prompt, whether its answer is echoed, and the answer.
	/// </summary>
	public class KeyboardInteractiveRequest
	{
		internal KeyboardInteractiveRequest(string prompt, bool echo)
		{
			Prompt = prompt;
			Echo = echo;
		}

		public string Prompt { get; private set; }

		public bool Echo { get; private set; }

		public string Response { get; set; }
	}

	public class KeyboardInteractiveRequestCollection : ReadOnlyCollection<KeyboardInteractiveRequest>
	{
		internal KeyboardInteractiveRequestCollection(string[] prompts, bool[] echoes)
			: base(new KeyboardInteractiveRequest[prompts.Length])
		{
			for (int i = 0; i < prompts.Length; i++)
				Items[i] = new KeyboardInteractiveRequest(prompts[i], echoes[i]);
		}
	}
}
