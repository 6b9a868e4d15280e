using System;

namespace ComponentPro.Saml1.Binding
{
	/// <summary>
	/// A class representing SAML 1 Type 1 artifact.
	/// </summary>
	public class Saml1ArtifactType0001 : ComponentPro.Saml.Binding.SamlArtifact
	{
		/// <summary>
		/// Artifact type code.
		/// </summary>
        private static readonly byte[] SamlTypeCode = new byte[] {0x00, 0x01};

		/// <summary>
		/// Initializes a new instance of Saml1ArtifactType0001.
		/// </summary>
		public Saml1ArtifactType0001() : base(SamlTypeCode) {}

		/// <summary>
		/// Initializes a new instance of Saml1ArtifactType0001.
		/// </summary>
		/// <param name="source">The artifact source.</param>
		/// <param name="handle">The assertion handle.</param>
		public Saml1ArtifactType0001(byte[] source, byte[] handle) : base(SamlTypeCode)
		{
			// Both setters run here, so the null check and the 20-byte handle check also apply to
			// this constructor.
			SourceId = source;
			Handle = handle;
		}

		/// <summary>
		/// Gets or sets artifact source.
		/// </summary>
		public byte[] SourceId
		{
			get
			{
				return sourceId;
			}
			set
			{
				// Only null is rejected here; RemainingArtifact copies 20 bytes, so a shorter
				// source ID throws there instead.
				if (value == null)
					throw new ArgumentNullException("value");
				sourceId = value;
			}
		}

		/// <summary>
		/// Gets or sets artifact assertion handle.
		/// </summary>
		public byte[] Handle
		{
			get
			{
				return handle;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// The handle must be exactly 20 bytes, filling bytes 22 to 41 of the 42-byte
				// artifact.
				if (value.Length != 20)
					throw new ArgumentException("Artifact assertion handle must be 20 bytes long.", "value");
				handle = value;
			}
		}

		/// <summary>
		/// Gets concatenated source ID and handle.
		/// </summary>
		public override byte[] RemainingArtifact
		{
			get
			{
				// Layout without the type code: source ID at 0 to 19, handle at 20 to 39, giving
				// 40 bytes. With the 2-byte type code the artifact is 42 bytes.
				byte[] data = new byte[40];
				Array.Copy(SourceId, 0, data, 0, 20);
				Array.Copy(Handle, 0, data, 20, 20);
				return data;
			}
		}

		/// <summary>
		/// Checks if the specified artifact is of this type.
		/// </summary>
		/// <param name="artifact">The artifact to check.</param>
		/// <returns>Returns true if the artifact is of this type.</returns>
		public static bool IsValid(string artifact)
		{
			// Input that is not valid Base64 throws FormatException here instead of returning
			// false.
			byte[] artifactBytes = Convert.FromBase64String(artifact);

			// Length of a Type 0x0001 artifact must be exactly 42.
			if (artifactBytes.Length != 42)
			{
				return false;
			}

			// Check type code, the first two bytes.
			for (int i = 0; i < SamlTypeCode.Length; ++i)
			{
				if (artifactBytes[i] != SamlTypeCode[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses artifact.
		/// </summary>
		/// <param name="artifact">The artifact to parse.</param>
		/// <returns></returns>
		public static Saml1ArtifactType0001 Parse(byte[] artifact)
		{
			// Parse checks length before reading the type code, so fewer than 2 bytes cannot index
			// out of range.
			if (artifact.Length != 42)
			{
				throw new ArgumentException(string.Format("Artifact length must be 42 bytes it was {0} bytes.", artifact.Length), "artifact");
			}

			byte[] artType = new byte[] {artifact[0], artifact[1]};
			if (!Utility.AreEqual(artType, SamlTypeCode))
			{
				throw new ArgumentException(Resources.A0075, "artifact");
			}

			byte[] sourceId = new byte[20];
			// The source ID starts at offset 2, right after the type code; the handle follows at
			// offset 22.
			Array.Copy(artifact, 2, sourceId, 0, 20);

			byte[] handle = new byte[20];
			Array.Copy(artifact, 22, handle, 0, 20);

			return new Saml1ArtifactType0001(sourceId, handle);
		}

		private byte[] handle;
		private byte[] sourceId;
	}
}
