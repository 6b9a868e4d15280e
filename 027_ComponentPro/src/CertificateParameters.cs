/*
 * Collects and checks the settings for issuing a new certificate. By default it uses a fixed key
 * usage and a one-year validity that starts at the current minute. Serial numbers and alternative
 * names are copied on the way in and out, so callers cannot change the stored values, while the
 * email array is kept as given.
 */
using System;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.KeyStorage;

class CertificateParameters
{
	byte[] serialNumber;
	DistinguishedName subject;
	/// <summary>
	/// Defaults to digital signature plus key encipherment until KeyUsage is set.
	/// </summary>
	ComponentPro.Security.Certificates.KeyUsage keyUsage = ComponentPro.Security.Certificates.KeyUsage.DigitalSignature | ComponentPro.Security.Certificates.KeyUsage.KeyEncipherment;
	DateTime effectiveDate;
	DateTime expirationDate;
	string comment;
	string[] alternativeNames = new string[]{};
	string[] emailAddresses;
	ExtensionCollection extensions = new ExtensionCollection();
	ExtendedKeyUsageCollection extendedKeyUsages = new ExtendedKeyUsageCollection();

	public CertificateParameters()
	{
		DateTime time = DateTime.Now;
		// According to the RFC: GeneralizedTime in format YYYYMMDDHHMMSSZ. We omit seconds.
		effectiveDate = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0); // Local time.
		// Expiration is one calendar year after the truncated start, for example 14:37:00 on the
		// same date next year.
		expirationDate = effectiveDate.AddYears(1);
	}

	public byte[] GetSerialNumber()
	{
		// This stays null until one of the SetSerialNumber overloads has run.
		if (serialNumber == null)
		{
			return null;
		}
		return (byte[]) serialNumber.Clone();
	}

	public void SetSerialNumber(byte[] serialNumber)
	{
		if (serialNumber == null)
		{
			throw new ArgumentNullException("serialNumber");
		}
		if (serialNumber.Length == 0)
		{
			throw new ArgumentException("Empty serial number.", "serialNumber");
		}
        this.serialNumber = (byte[])serialNumber.Clone();
	}

	public void SetSerialNumber(int serialNumber)
	{
		// The integer is turned into the content bytes of an ASN INTEGER, which then pass the same
		// null and empty checks.
		SetSerialNumber(new AsnInteger(serialNumber).Value);
	}

	public DistinguishedName Subject
	{
		get 
		{ 
			return subject; 
		}
		set 
		{ 
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			subject = value; 
		}
	}

	public ComponentPro.Security.Certificates.KeyUsage KeyUsage
	{
		get 
		{ 
			return keyUsage;
		}
		set 
		{ 
			keyUsage = value;
		}
	}

	public string[] GetAlternativeNames()
	{
		return (string[]) alternativeNames.Clone();
	}

	public void SetAlternativeNames(string[] names)
	{
		if (names == null)
		{
			// A null list is stored as an empty array, so GetAlternativeNames never returns null.
			alternativeNames = new string[]{};
		}
        else
        {
            alternativeNames = (string[])names.Clone();
        }
	}

	public DateTime EffectiveDate
	{
		get 
		{ 
			return effectiveDate;
		}
		set 
		{ 
			// The year check uses the UTC form of the date, but the value is stored unconverted.
			if (value.ToUniversalTime().Year < 1970)
			{
				throw new ArgumentException("Invalid date.", "value");
			}
			effectiveDate = value; 
		}
	}

	public DateTime ExpirationDate
	{
		get 
		{ 
			return expirationDate; 
		}
		set 
		{ 
			if (value.ToUniversalTime().Year < 1970)
			{
				throw new ArgumentException("Invalid date.", "value");
			}
			expirationDate = value; 
		}
	}

	public ExtensionCollection Extensions
	{
		get 
		{ 
			return extensions; 
		}
	}

	public ExtendedKeyUsageCollection ExtendedKeyUsages
	{
		get 
		{ 
			return extendedKeyUsages; 
		}
	}

	public string Comment
	{
		get 
		{ 
			return comment; 
		}
		set 
		{
			for (int i = 0; i < value.Length; ++i)
			{
				char c = value[i];
				// Only characters 0x20 through 0x7F are accepted; a tab or any non-ASCII letter
				// throws, reporting its position.
				if (c < 0x20 || c >= 0x80)
				{
					throw new ArgumentException(string.Format("Invalid character at position {0}.", i), "value");
				}
			}

			comment = value; 
		}
	}

    public void SetEmailAddresses(string[] addresses)
    {
        // An empty array is stored as null, so GetEmailAddresses returns either null or a
        // non-empty array.
        if (addresses != null && addresses.Length == 0)
        {
            addresses = null;
        }
        emailAddresses = addresses;
    }

    public string[] GetEmailAddresses()
    {
        return emailAddresses;
    }
}
