using System;
using System.Text;

using ComponentPro.Saml;

namespace ComponentPro.Saml1.Binding
{
	/// <summary>
	/// Saml reated artifact type 0x0002.
	/// </summary>
	public class Saml1ArtifactType0002 : ComponentPro.Saml.Binding.SamlArtifact
	{
		/// <summary>
		/// Artifact type code.
		/// </summary>
        public static byte[] SamlTypeCode = new byte[] {0x00, 0x02};

		/// <summary>
		/// Initializes a new instance of Saml1ArtifactType0002.
		/// </summary>
		public Saml1ArtifactType0002() : base(SamlTypeCode) {}

		/// <summary>
		/// Initializes a new instance of Saml1ArtifactType0002.
		/// </summary>
		/// <param name="handle">Assertion handle.</param>
		/// <param name="location">Source location.</param>
		public Saml1ArtifactType0002(byte[] handle, string location) : base(SamlTypeCode)
		{
			// The setter checks length; a null handle throws NullReferenceException on
			// value.Length, not an argument exception.
			AssertionHandle = handle;
			SourceLocation = location;
		}

		/// <summary>
		/// Gets or sets the Saml artifact assertion handle.
		/// </summary>
		public byte[] AssertionHandle
		{
			get
			{
				return handle;
			}
			set
			{
				if (value.Length != 20)
				{
                    throw new SamlException(SamlExceptionStatus.AssertionHandleLengthIsInvalid);
				}
				handle = value;
			}
		}

		/// <summary>
		/// Gets or sets the Saml artifact source location.
		/// </summary>
		public string SourceLocation
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}

		/// <summary>
		/// Gets the concatenated artifact assertion handle and source location.
		/// </summary>
		public override byte[] RemainingArtifact
		{
			get
			{
				// A null SourceLocation makes GetBytes throw. An empty one yields just the 20-byte
				// handle.
				byte[] locationBytes = Encoding.UTF8.GetBytes(SourceLocation);

				// Example: a 20-character ASCII location gives 20 + 20 = 40 bytes, or 42 with the
				// type code.
				byte[] data = new byte[20 + locationBytes.Length];

				Array.Copy(AssertionHandle, 0, data, 0, 20);
				Array.Copy(locationBytes, 0, data, 20, locationBytes.Length);
				return data;
			}
		}

		/// <summary>
		/// Checks if the artifact is of this type.
		/// </summary>
		/// <param name="artifact">The artifact to check.</param>
		/// <returns>Returns true if the artifact is of this type.</returns>
		public static bool IsValid(string artifact)
		{
			// Unlike type 1, the length is open-ended: 2 type bytes, 20 handle bytes, then a
			// location of any size, including zero.
			byte[] artifactBytes = Convert.FromBase64String(artifact);

			// Length of this type of artifact must be at least 22 bytes.
			if (artifactBytes.Length < 22)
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
		/// Parses Saml artifact.
		/// </summary>
		/// <param name="artifact">The bytes to parse.</param>
		/// <returns></returns>
		public static Saml1ArtifactType0002 Parse(byte[] artifact)
		{
            // Parse does no length check. Under 22 bytes, Array.Copy or the negative array size
            // throws instead of an ArgumentException.
            byte[] typeCode = new byte[] { artifact[0], artifact[1] };
			if (!Utility.AreEqual(typeCode, SamlTypeCode))
			{
				throw new ArgumentException(Resources.A0075, "artifact");
			}

			// Artifact Assertion Handle 
			byte[] assertionHandle = new byte[20];
			Array.Copy(artifact, 2, assertionHandle, 0, 20);

			// Artifact Source Location
			int lengthOfSourceLocation = artifact.Length - 22;
			byte[] sourceLocation = new byte[lengthOfSourceLocation];
			// The location is every byte after offset 22, decoded as UTF-8. Invalid sequences are
			// replaced, not rejected.
			Array.Copy(artifact, 22, sourceLocation, 0, lengthOfSourceLocation);
			return new Saml1ArtifactType0002(assertionHandle, Encoding.UTF8.GetString(sourceLocation));
		}

		private byte[] handle;
		private string location;
	}
}
