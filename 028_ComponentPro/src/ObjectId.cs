using System;

/// <summary>
///
/// An Object ID has to be an unsigned integer array.  Otherwise this class
/// will not do its job correctly.
///
/// </summary>

internal sealed class ObjectId {
	private string value;
	private string registeredName;

	/// <summary>
    ///
	/// Create an Object ID.
    ///
	/// </summary>

	internal ObjectId() {
	}

	/*
     * Copy the passed ObjectId by value
     *
     * @param objid the ObjectId to be copied.
     */

	/// <summary>
    ///
	/// Create an Object ID by value.
    ///
	/// </summary>
	/// <param name="objid">
	/// the Object ID to copy.
	/// </param>

	public ObjectId(ObjectId objid) {
		if (objid == null) {
			throw new ArgumentNullException("oid");
		}
		// Strings are immutable, so sharing the references keeps the copy independent.
		value		= objid.value;
		registeredName	= objid.registeredName;
	}

	/// <summary>
    ///
	/// Create an Object ID using the given string.
    ///
	/// </summary>
	/// <param name="objid">
	/// The object ID representation as a string.
	/// </param>

	public ObjectId(string objid)
		: this(objid, null) {
	}

	/// <summary>
    ///
	/// Constructor that takes an identities string.
    ///
	/// </summary>

	public static implicit operator ObjectId(string objid) {
		// Unlike the string constructor, the implicit conversion rejects null instead of producing
		// an empty identifier.
		if (objid == null) {
			throw new ArgumentNullException("oid");
		}
		return new ObjectId(objid);
	}

	/// <summary>
    ///
	/// Create an Object ID by encoding.
    ///
	/// </summary>
	/// <param name="data">
	/// the encoded Object ID data.
	/// </param>
	    ///
	    /// <exception cref="Exception">
	/// This constructor can throw an exception if you pass in bad encoding.
	/// </exception>

	public static ObjectId FromEncoding(byte[] data) {
		return c_E7H.c_XED(data).c_YNE;
	}

	/// <summary>
    ///
	/// Create an Object ID by using the given string.
    ///
	/// </summary>
	/// <param name="objid">
	/// the Object ID string.
	/// </param>
	/// <param name="name">
	/// the registered name of the OID.
	/// </param>

	internal ObjectId(string objid, string name) {
		// A null or empty string skips validation and yields an empty value and an empty name
		// rather than an exception.
		if (objid == null || objid.Length == 0) {
			value	= "";
			registeredName	= "";
			return;
		}
		// Validate runs before SetValues, so if the check throws, no field is assigned.
		Validate(objid);
		SetValues(objid, name);
	}

	/// <summary>
	/// Sets the private member variables accordingly.
	/// </summary>
	/// <param name="objid"></param>
	/// <param name="name"></param>

	internal void SetValues(string objid, string name) {
		value = objid;
		if (name == null || name.Length == 0) {
			// TranslateToName returns its argument unchanged, so without a given name the
			// registered name equals the dotted string.
			registeredName = TranslateToName(objid);
			if (registeredName == null) {
				registeredName = objid;
				return;
			}
		} else {
			registeredName = name;
		}
	}

	/// <summary>
    ///
	/// Get the Object ID as a string.
    ///
	/// </summary>

	public string Value {
		get {
			return value;
		}
	}

	/// <summary>
    ///
	/// Get the content octets of this object.
    ///
	/// </summary>

	public byte[] GetContentOctets() {
		return GetContentOctets(false);
	}

	/// <summary>
    ///
	/// Get the content octets of this object.
    ///
	/// </summary>
	/// <param name="definite">True means definite length, false means
	/// indefinite.</param>

	public byte[] GetContentOctets(bool definite) {
		// The parameterless overload passes false, so indefinite length is the default.
		if (!definite) {
			return c_E7H.c_TWH(value);
		}
		return c_RUH.c_LPE(new c_E7H(value));
	}

	/// <summary>
    ///
	/// Validate the Object ID.
    ///
	/// </summary>
	/// <param name="objid">
	/// Ba String encoded Object ID.
	/// </param>

	private static void Validate(string objid) {
		c_E7H.c_TWH(objid);
	}

	/// <summary>
    ///
	/// Return Object ID as Ba String.
    ///
	/// </summary>

	public override string ToString() {
		// This is null for an identifier made with the parameterless constructor, since that
		// leaves value unset.
		return value;
	}

	/// <summary>
	/// Translate an objectId into its registered name.
	/// </summary>
	/// <param name="objid">objid to be translate</param>
	/// <returns>OID Name</returns>
	private static string TranslateToName(string objid) {
		return objid;
	}
}
