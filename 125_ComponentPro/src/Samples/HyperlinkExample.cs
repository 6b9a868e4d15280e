/*
 * Builds a Word document that shows each hyperlink kind: web, email, image, file and bookmark.
 * Each link is made by appending a hyperlink field to a new paragraph and wrapping that field in a
 * Hyperlink whose Type matches the target property filled in after it. Text and the image come
 * from files under CommonDataPath, and the result is saved to OutputDir in the format chosen on
 * the main form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
	class HyperlinkExample : WordExampleBase
	{
        #region Constructors
        public HyperlinkExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        public HyperlinkExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }
        #endregion

		public override string Execute()
		{

			WordDocument wd = new WordDocument();

			Section s = wd.AddSection();

			// Title part
			Paragraph p = s.AddParagraph();
			p.AppendText("Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Title);

			// Web hyperlinks
			p = s.AddParagraph();
            p.AppendText("Web Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Heading1);

			// create web hyperlink
			p = s.AddParagraph();
			WordField f = p.AppendField("Brightline Software", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			// Type is set to match the target property filled in next: Uri for WebUri and Email,
			// FilePath for File, and BookmarkName for Bookmark.
			Hyperlink h = new Hyperlink(f);
			h.Type = HyperlinkType.WebUri;
			h.Uri = "http://www.brightline.example";

			// email hyperlinks
			p = s.AddParagraph();
			p.AppendText("Email Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Heading1);

			// create email hyperlink
			p = s.AddParagraph();
			f = p.AppendField("Brightline Software Sales Team", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			h = new Hyperlink(f);
			h.Type = HyperlinkType.Email;
			h.Uri = "mailto:sales@brightline.example";

			// image hyperlinks
			p = s.AddParagraph();
			p.AppendText("Image Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Heading1);

			// create image hyperlink
			p = s.AddParagraph();
			Picture pp = new Picture(wd);
			// Image.FromFile throws if Logo.gif is absent. Like any failure inside Execute, that
			// exception reaches OnGenerate, which shows it in an error box.
			pp.LoadImage(System.Drawing.Image.FromFile(Path.Combine(CommonDataPath, "Logo.gif")));
			f = p.AppendField("ImageLink", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			h = new Hyperlink(f);
			h.Type = HyperlinkType.WebUri;
			h.Uri = "http://www.brightline.example/";
			h.PictureToDisplay = pp;

			// file hyperlinks
			p = s.AddParagraph();
			p.AppendText("File Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Heading1);

			// create file hyperlink
			p = s.AddParagraph();
			f = p.AppendField("FileLink", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			h = new Hyperlink(f);
			h.Type = HyperlinkType.File;
			h.FilePath = CommonDataPath + @"\EULA.txt";

			// bookmark hyperlinks
			p = s.AddParagraph();
			p.AppendText("Bookmark Hyperlinks");
			p.ApplyStyle(StyleIdentifier.Heading1);

			// create two bookmarks
			p = s.AddParagraph();
			// The bookmark spans only the heading text; the file text appended after
			// AppendBookmarkEnd lies outside it.
			p.AppendBookmarkStart("AboutUs");
			p.AppendText("About Brightline Software");
			p.ApplyStyle(StyleIdentifier.Heading2);
			p.AppendBookmarkEnd("AboutUs");
			string content;
			using (StreamReader reader = new StreamReader(CommonDataPath + @"\About.txt"))
				content = reader.ReadToEnd();
			// The whole file is read with StreamReader's default encoding, which is UTF-8 with
			// byte-order-mark detection.
			p.AppendText(content);

			p = s.AddParagraph();
			p.AppendBookmarkStart("UltimateWord");
			p.AppendText("Ultimate Word for .NET");
			p.ApplyStyle(StyleIdentifier.Heading2);
			p.AppendBookmarkEnd("UltimateWord");
			using (StreamReader reader = new StreamReader(CommonDataPath + @"\UltimateWord.txt"))
				content = reader.ReadToEnd();
            p.AppendText(content);

			// create hyperlinks to bookmarks
			p = s.AddParagraph();
			f = p.AppendField("About Brightline Software", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			h = new Hyperlink(f);
			h.Type = HyperlinkType.Bookmark;
			// This must equal a name passed to AppendBookmarkStart above, here AboutUs, for the
			// link to have a target.
			h.BookmarkName = "AboutUs";

			p = s.AddParagraph();
			f = p.AppendField("UltimateWord Overview", FieldType.FieldHyperlink);
			p.ApplyStyle(StyleIdentifier.Hyperlink);
			h = new Hyperlink(f);
			h.Type = HyperlinkType.Bookmark;
			h.BookmarkName = "UltimateWord";

			// save document
			string file = Path.Combine(OutputDir, this.GetType().Name + "_" + Guid.NewGuid().ToString()  + GetExtension(SaveAsFormat));
			wd.Save(file, SaveAsFormat);
			wd.Close();
			return file;
		}
	}
}
