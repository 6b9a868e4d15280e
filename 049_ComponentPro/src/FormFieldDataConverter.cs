// Written from its callers (WordChunkWriter, DocWriter, DocxPartWriter): a form field's .doc data (FFData, c_V4A) and the model's
// form fields, and the text format a regular text field applies to its text.
using System.Globalization;
using ComponentPro.Word;

internal static class FormFieldDataConverter
{
    /// <summary>Reads the data into the field: name, help and status texts, macros, and what its kind holds (a text
    /// field's kind, default text and length, a check box's states and size, a drop-down's items and choice).</summary>
    internal static void ReadFormFieldData(FormField field, c_V4A data)
    {
        if (field == null || data == null)
            return;
        field.Name = data.Name;
        field.Help = data.HelpText;
        field.StatusBarHelp = data.StatusText;
        field.MacroOnStart = data.EntryMacro;
        field.MacroOnEnd = data.ExitMacro;
        field.CalculateOnExit = data.CalculateOnExit;
        field.Enabled = !data.IsProtected;

        TextFormField text = field as TextFormField;
        if (text != null)
        {
            text.Type = data.TextType;
            text.DefaultText = data.DefaultText;
            text.MaximumLength = data.MaxLength;
        }
        CheckBoxFormField checkBox = field as CheckBoxFormField;
        if (checkBox != null)
        {
            checkBox.DefaultCheckBoxValue = data.DefaultChecked;
            checkBox.Checked = data.Checked;
            checkBox.SizeType = data.ExactSize ? CheckBoxSizeType.Exactly : CheckBoxSizeType.Auto;
            checkBox.CheckBoxSize = data.CheckBoxSize / 2;   // half-points in the file
        }
        DropDownFormField dropDown = field as DropDownFormField;
        if (dropDown != null && data.Items != null)
        {
            foreach (string item in data.Items)
                dropDown.DropDownItems.Add(item);
            dropDown.DefaultDropDownIndex = data.DefaultIndex;
            dropDown.DropDownSelectedIndex = data.SelectedIndex;
        }
    }

    /// <summary>Writes the field into the data, the other way round from ReadFormFieldData.</summary>
    internal static void WriteFormFieldData(c_V4A data, FormField field)
    {
        if (field == null || data == null)
            return;
        data.Name = field.Name;
        data.HelpText = field.Help;
        data.StatusText = field.StatusBarHelp;
        data.EntryMacro = field.MacroOnStart;
        data.ExitMacro = field.MacroOnEnd;
        data.CalculateOnExit = field.CalculateOnExit;
        data.IsProtected = !field.Enabled;

        TextFormField text = field as TextFormField;
        if (text != null)
        {
            data.TextType = text.Type;
            data.DefaultText = text.DefaultText;
            data.MaxLength = text.MaximumLength;
        }
        CheckBoxFormField checkBox = field as CheckBoxFormField;
        if (checkBox != null)
        {
            data.DefaultChecked = checkBox.DefaultCheckBoxValue;
            data.Checked = checkBox.Checked;
            data.ExactSize = checkBox.SizeType == CheckBoxSizeType.Exactly;
            data.CheckBoxSize = checkBox.CheckBoxSize * 2;
        }
        DropDownFormField dropDown = field as DropDownFormField;
        if (dropDown != null && data.Items != null)
        {
            data.Items.Clear();
            for (int i = 0; i < dropDown.DropDownItems.Count; i++)
                data.Items.Add(dropDown.DropDownItems[i].Text);
            data.DefaultIndex = dropDown.DefaultDropDownIndex;
            data.SelectedIndex = dropDown.DropDownSelectedIndex;
        }
    }

    /// <summary>The text a regular text field shows for text under its format: "hello world" is "HELLO WORLD"
    /// upper case, "Hello world" first capital, "Hello World" title case.</summary>
    internal static string ApplyTextFormat(TextFormat format, string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        TextInfo info = CultureInfo.CurrentCulture.TextInfo;
        switch (format)
        {
            case TextFormat.Uppercase:
                return info.ToUpper(text);
            case TextFormat.Lowercase:
                return info.ToLower(text);
            case TextFormat.FirstCapital:
                return info.ToUpper(text[0]) + text.Substring(1);
            case TextFormat.Titlecase:
                return info.ToTitleCase(text);
            default:
                return text;
        }
    }
}
