/// <summary>
/// Options check outcome; Successful is 0, the default.
/// </summary>
enum OptionsResult 
{
    Successful = 0,
    InvalidOptions = 1
}
