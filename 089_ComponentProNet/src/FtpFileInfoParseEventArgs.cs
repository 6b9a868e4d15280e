/*
 * Pairs one raw text line with the FtpFileInfo built from it. The line is fixed when the object is
 * created, but any holder may replace Item.
 */
using ComponentPro;
using System.ComponentModel;

namespace ComponentPro.Net;
public class FtpFileInfoParseEventArgs : AsyncEventArgs
{
	private readonly string rawLine;

	private FtpFileInfo item;

	public string RawLine => rawLine;

	public FtpFileInfo Item
	{
		get
		{
			return item;
		}
		set
		{
			item = value;
		}
	}

	internal FtpFileInfoParseEventArgs(AsyncOperation operation, string rawLine, FtpFileInfo item)
		: base(operation)
	{
		this.rawLine = rawLine;
		this.item = item;
	}
}
