using System;
using System.Security.Cryptography;
using System.Text;

namespace ComponentPro.Saml.Binding
{
	/// <summary>
	/// Represents a SAML artifact.
	/// </summary>
	public abstract class SamlArtifact
	{
		private byte[] _typeCode;

		#region Constructors
		/// <summary>
		/// Creates a new instance of the SamlArtifact object.
		/// </summary>
		protected SamlArtifact()
		{
		}

		/// <summary>
		/// Creates a new instance of the SamlArtifact object.
		/// </summary>
		/// <param name="code">The type code of artifact object.</param>
		protected SamlArtifact(byte[] code)
		{
			// An artifact type code is exactly two bytes, since ToByteArray copies exactly two
			// bytes from it.
			if (code.Length != 2)
				throw new ArgumentException("Type code was not 2-bytes in size.", "code");

			_typeCode=code;
		}
		#endregion	

		#region Public Propeties

		/// <summary>
		/// Gets/sets the TypeCode value.
		/// </summary>
		public byte[] TypeCode
		{
			get{return _typeCode;}
			// Unlike the constructor, this setter does not check the length; a shorter array makes
			// ToByteArray throw and a longer one is truncated to two bytes.
			set{_typeCode=value;}
		}

		/// <summary>
		/// Gets the artifact 'remainingArtifact' value.
		/// </summary>
		public abstract byte[] RemainingArtifact {get;}

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts the SamlArtifact object to a byte array.
		/// </summary>
		/// <returns>The SamlArtifact object as a byte array.</returns>
		public byte[] ToByteArray()
		{
			byte[] remainingArtifact=RemainingArtifact;
			// Layout is the two-byte type code followed by the remaining bytes; for example a
			// 42-byte remainder gives a 44-byte artifact.
			var artifactBytes=new byte[2+remainingArtifact.Length];
			Array.Copy(TypeCode,0,artifactBytes,0,2);
			Array.Copy(remainingArtifact,0,artifactBytes,2,remainingArtifact.Length);
			return artifactBytes;
		}

		/// <summary>
		/// Converts a SamlArtifact object to its equivalent Base-64 encoding string.
		/// </summary>
		/// <returns>A string instance containing the result of encoding the byte array as 
		/// appropriate base-64.</returns>
		public string ToBase64String()
		{
			return Convert.ToBase64String(ToByteArray());
		}

		/// <summary>
		/// Converts a SamlArtifact object to its equivalent hexadecimal string.
		/// </summary>
		/// <returns>A string instance containing the result of encoding the byte array as 
		/// hexadecimal string.</returns>
		public string ToHexString()
		{
			return Hex.ToString(ToByteArray());
		}

		/// <summary>
		/// Converts a SamlArtifact object to its equivalent Base-64 encoding string.
		/// </summary>
		/// <returns>A string instance containing the result of encoding the byte array as 
		/// appropriate base-64.</returns>
		public override string ToString()
		{
			return ToBase64String();
		}

		/// <summary>
		/// Returns a value indicating whether whether this instance is equal to the specified 
		/// object.
		/// </summary>
		/// <param name="obj">An object to compare to.</param>
		/// <returns>true if the value of the value parameter is the same as the value of this 
		/// instance; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Equality is by encoded bytes, so two distinct artifact objects of different
			// subclasses are equal when their bytes match.
			if (object.ReferenceEquals(this, obj))
				return true;

			var artifact=obj as SamlArtifact;

			if (artifact!=null)
			{
				return Utility.AreEqual(artifact.ToByteArray(), ToByteArray());
			}

			return false;
		}

		/// <summary>
		/// Returns the hash code for this SamlArtifact.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			int hashCodeValue=0;
			byte[] bytes=ToByteArray();
			if (bytes!=null)
				{
					for (int i=0; i<bytes.Length; i++)
					{
						int byteHashCode=bytes[i];
						// The hash is the sum of 13 times each byte, which ignores byte order;
						// equal artifacts always share a hash, as Equals requires.
						hashCodeValue+=13 * byteHashCode.GetHashCode();
					}
				}
	
			return hashCodeValue;
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Determines whether two specified references have the same value.
		/// </summary>
		/// <param name="x">Reference to test.</param>
		/// <param name="y">Reference to test.</param>
		/// <returns>Returns true if the value of x is the same as the value of y,
		/// otherwise false.</returns>
		public static bool operator==(SamlArtifact x, SamlArtifact y)
		{
			// The casts to object avoid calling this operator recursively when checking for null.
			if ((object)x==null && (object)y==null)
				return true;
			else if ((object)x==null || (object)y==null)
				return false;
			return Utility.AreEqual(x.ToByteArray(),y.ToByteArray());
		}
 
		/// <summary>
		/// Determines whether two specified references have different values.
		/// </summary>
		/// <param name="x">Reference to test.</param>
		/// <param name="y">Reference to test.</param>
		/// <returns>Returns true if the value of x is different from the value of y,
		/// otherwise false.</returns>
		public static bool operator!=(SamlArtifact x, SamlArtifact y)
		{   
			if ((object)x==null && (object)y==null)
				return false;
			else if ((object)x==null || (object)y==null)
				return true;
			return !Utility.AreEqual(x.ToByteArray(),y.ToByteArray());
		}

		/// <summary>
		/// Returns a unique 20 byte handle value.
		/// </summary>
		/// <returns>The 20 byte handle value.</returns>
		public static byte[] GetHandle()
		{
			var handle=new byte[20];
			// A GUID gives 16 unique bytes; the last four bytes of the 20-byte handle stay zero.
			var guidBytes=Guid.NewGuid().ToByteArray();
			var length=Math.Min(handle.Length,guidBytes.Length);
			Array.Copy(guidBytes,0,handle,0,length);
			// pad remainder with zeros if guid (16 bytes) was not > than 20 bytes
			Array.Clear(handle,length,handle.Length-length);
			return handle;
		}

		/// <summary>
		/// Computes a 20 byte SourceID value, by taking the SHA-1 hash of the 
		/// specified identification URL.
		/// </summary>
		/// <param name="identificationUrl">The identification URL to SHA-1 hash to
		/// produce the source identifier.</param>
		/// <returns>The SourceId produced by taking the SHA-1 hash of identificationUrl</returns>
		public static byte[] GetSourceId(string identificationUrl)
		{
			var sourceId=new byte[20];

			var url=Encoding.UTF8.GetBytes(identificationUrl);

			// SHA-1 yields 20 bytes, which fill the source ID. A null URL throws
			// in GetBytes.
			url=SHA1.Create().ComputeHash(url);
			var length=Math.Min(sourceId.Length,url.Length);
			Array.Copy(url,0,sourceId,0,length);
			// pad remainder with zeros if the hash was shorter than 20 bytes
			Array.Clear(sourceId,length,sourceId.Length-length);
			return sourceId;
		}

		#endregion
	}
}
