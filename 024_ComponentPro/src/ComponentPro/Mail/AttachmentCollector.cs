/*
 * Gathers, in first-seen order and without duplicates, the text of lines that start with two
 * hyphens and come just before a boundary, as likely part marks; the base class feeds lines to
 * ConsumeLine, and GetProbableAttachmentPartMarks returns what was gathered.
 */
namespace ComponentPro.Mail {
  using System;
  using System.Collections;
  using ComponentPro.Text;

  class AttachmentCollector : SevenBitLineConsumer {
    /// <summary>
    /// Used only as a set for duplicate checks; every stored value is the same placeholder.
    /// </summary>
    private readonly Hashtable probableAttachmentMarks;
    private readonly ArrayList probableAttachmentParts;

    public AttachmentCollector() {
      this.probableAttachmentMarks = new Hashtable();
      this.probableAttachmentParts = new ArrayList();
    }

    public string[] GetProbableAttachmentPartMarks() {
      return (string[])this.probableAttachmentParts.ToArray(typeof(string));
    }

    override protected void ConsumeLine(
      byte[] buffer,
      int offset,
      int length,
      bool isLastLineBeforeBoundary
      ) {
      // Needs more than three bytes so text is left after the hyphens; the line is capped at 80
      // bytes, e.g. length 10 becomes 8 below and 6 bytes are read from offset + 2.
      if (isLastLineBeforeBoundary && length > 3 && buffer[offset] == '-' && buffer[offset + 1] == '-') {
        if (length > 80)
          length = 80;

        // skip CRLF and two hyphens at the beginning
        length -= 2;

        string line = EncodingHelper.SevenBit.GetString(buffer, offset + 2, length - 2);

        if (!this.probableAttachmentMarks.Contains(line)) {
          this.probableAttachmentMarks[line] = typeof(object);
          this.probableAttachmentParts.Add(line);
        }
      }
    }
  }
}
