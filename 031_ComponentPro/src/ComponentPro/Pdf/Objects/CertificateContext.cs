/*
 * Holds an encoding type, the encoded data pointer and its length, and info and store pointers.
 */
using System;

namespace ComponentPro.Pdf.Objects;

internal struct CertificateContext
{
	public int EncodingType;

	public IntPtr EncodedData;

	public int EncodedLength;

	public IntPtr CertificateInfo;

	public IntPtr CertificateStore;
}
