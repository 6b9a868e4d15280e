/// <summary>
/// Writes ASN.1 encodings: each header gives a tag, a constructed flag and a length, and
/// BeginNested returns a writer for the nested content.
/// </summary>
internal interface IAsn1Writer
{
	void WriteHeader(Asn1Tag tag, bool constructed, int length);
	IAsn1Writer BeginNested(Asn1Tag tag, bool constructed, int length);
	void WriteBytes(byte[] buffer, int offset, int count);
	void End();
	void Write(c_FM value);
}
