// Written from its callers (048/049's readers, writers, form field collection and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A form field (text input, check box or drop-down): its name, macros, help texts and FFData flags.
    /// </summary>
    public abstract class FormField : WordField
    {
        private string name = string.Empty;
        private string help = string.Empty;
        private string statusBarHelp = string.Empty;
        private string macroOnStart = string.Empty;
        private string macroOnEnd = string.Empty;

        protected FormField(WordDocument doc) : base(doc)
        {
            Enabled = true;
        }

        // In the unit's XML: the field's name beside the field's own values.
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("Name", name);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            name = reader.c_YHE("Name");
        }

        /// <summary>
        /// Gets the kind of the form field.
        /// </summary>
        public abstract FormFieldType FormFieldType { get; }

        internal FormFieldType c_BK6
        {
            get { return FormFieldType; }
        }

        /// <summary>
        /// Gets or sets the form field's name (its bookmark's name).
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the help text (F1).
        /// </summary>
        public string Help
        {
            get { return help; }
            set { help = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the text shown in the status bar.
        /// </summary>
        public string StatusBarHelp
        {
            get { return statusBarHelp; }
            set { statusBarHelp = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the macro run when the field is entered.
        /// </summary>
        public string MacroOnStart
        {
            get { return macroOnStart; }
            set { macroOnStart = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the macro run when the field is left.
        /// </summary>
        public string MacroOnEnd
        {
            get { return macroOnEnd; }
            set { macroOnEnd = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets whether the field may be filled in.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets whether the fields are computed again when this one is left.
        /// </summary>
        public bool CalculateOnExit { get; set; }

        /// <summary>
        /// The FFData flags: 0x80 the help text is the text itself (not an AutoText entry), 0x100 the same for the
        /// status bar text.
        /// </summary>
        internal int c_JJR { get; set; } = 0x180;

        internal int _statesInDocx
        {
            get { return c_JJR; }
            set { c_JJR = value; }
        }
    }
}
