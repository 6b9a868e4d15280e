using System;
using System.IO;
using ComponentPro.Pdf.Text;

namespace ComponentPro.Pdf.Actions
{
    /// <summary>
    /// Represents a sound object that is used for the Pdf-Sound action.
    /// </summary>
    public class PdfSound : IPdfWrapper
    {
        #region Fields

        private PdfSoundEncoding _encoding;
        /// <summary>
        /// R is written by every constructor. B, C and E are written only when their setter gets a
        /// value different from the current one.
        /// </summary>
        private int _rate = 22050;
        private PdfSoundChannels _channels = PdfSoundChannels.Mono;
        private int _bits = 8;
        private string _fileName = string.Empty;
        private PdfStream _streamDictionary = new PdfStream();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">File name of the WAV file to be played with the Pdf-Sound action</param>
        public PdfSound(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            // Only this public constructor validates the path. The internal one skips it for names
            // of sounds already in a document.
            PathHelper.Validate(fileName);
            // FileName stores the full path, while T keeps the name exactly as passed.
            FileName = fileName;
            _streamDictionary.SetString("T", fileName);
            _streamDictionary.SetProperty("R", new PdfNumber(_rate));
            // The file is read only when the stream is saved, so it must still exist then.
            _streamDictionary.BeginSave += OnBeforeSave;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal PdfSound(string fileName, bool loaded)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            FileName = fileName;
            _streamDictionary.SetString("T", fileName);
            _streamDictionary.SetProperty("R", new PdfNumber(_rate));
            _streamDictionary.BeginSave += OnBeforeSave;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal PdfSound()
        {
            // No file name is set here, so FileName must be assigned before the stream is saved.
            _streamDictionary.SetProperty("R", new PdfNumber(_rate));
            _streamDictionary.BeginSave += OnBeforeSave;
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the sample rate, in samples per second, of the sound sample
        /// </summary>
        /// <remarks>
        /// Default value is 22050Hz.
        /// </remarks>
        public int Rate
        {
            get { return _rate; }
            set
            {
                if (_rate != value)
                {
                    _rate = value;
                    _streamDictionary.SetNumber("R", _rate);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of bits per sample value per channel
        /// </summary>
        /// <remarks>
        /// Default value is 8.
        /// </remarks>
        public int Bits
        {
            get { return _bits; }
            set
            {
                if (_bits != value)
                {
                    _bits = value;
                    // Setting Bits back to 8 on a new sound writes nothing, so B stays absent.
                    _streamDictionary.SetNumber("B", _bits);
                }
            }
        }

        /// <summary>
        /// Gets or sets the encoding for the sound
        /// </summary>
        public PdfSoundEncoding Encoding
        {
            get { return _encoding; }
            set
            {
                if (_encoding != value)
                {
                    _encoding = value;
                    // E is written as the enum member name.
                    _streamDictionary.SetName("E", ((object)_encoding).ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets the channels of the sound sample
        /// </summary>
        /// <remarks>
        /// Default value is 1.
        /// </remarks>
        public PdfSoundChannels Channels
        {
            get { return _channels; }
            set
            {
                if (_channels != value)
                {
                    _channels = value;
                    // C is written as the enum's integer value.
                    _streamDictionary.SetNumber("C", (int)_channels);
                }
            }
        }

        /// <summary>
        /// Gets or sets the file name
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("FileName");

                // Empty names are rejected before path resolution.
                if (value.Length == 0)
                    throw new ArithmeticException("FileName can't be empty string.");

                // Relative paths resolve against the current directory at assignment time. Later
                // directory changes do not affect it.
                _fileName = Path.GetFullPath(value);
            }
        }

        #endregion

        #region Methodsp

        /// <summary>
        /// Saves the file content into the stream.
        /// </summary>
        protected void Save()
        {
            // Open the file for reading
            using (FileStream file = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                // Read the content
                byte[] compressedData = PdfStream.GetBytes(file);

                // Clear the current content
                _streamDictionary.Clear();

                // Write the data
                _streamDictionary.OutputStream.Write(compressedData, 0, compressedData.Length);
            }
        }

        /// <summary>
        /// Save the file content into the stream.
        /// </summary>
        private void OnBeforeSave(object sender, SavingEventArgs e)
        {
            // Runs on every save of the stream, rereading the whole file into memory each time.
            Save();
        }

        #endregion

        #region Explicit interfaces
        
        /// <summary>
        /// The sound stream is the element written to the document for this wrapper.
        /// </summary>
        IPdfPrimitive IPdfWrapper.Element
        {
            get { return _streamDictionary; }
        }

        #endregion
    }
}
