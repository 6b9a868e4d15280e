/// <summary>
/// Adds picture formatting to ShapeFormat: brightness, contrast, a PictureColor value and a text
/// description. All are plain get/set properties with no range checks.
/// </summary>
[System.CLSCompliant(false)]
internal class PictureFormat : ShapeFormat
{
    private ComponentPro.Word.PictureColor _color;
    private string _description;

    /// <summary>
    /// Both start at 50 rather than 0, while Color and Description keep their type defaults until
    /// they are set.
    /// </summary>
    private float _brightness = 50;
    private float _contrast = 50;

    internal PictureFormat()
    {

    }

    internal float Brightness
    {
        get
        {
            return _brightness;
        }
        set
        {
            _brightness = value;
        }
    }

    internal float Contrast
    {
        get
        {
            return _contrast;
        }
        set
        {
            _contrast = value;
        }
    }

    internal ComponentPro.Word.PictureColor Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
        }
    }

    internal string Description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }
}
