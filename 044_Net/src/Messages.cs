/// <summary> Message texts. </summary>
internal static class Messages
{
	/// <summary>Parameter '{0}' cannot be empty.</summary>
	public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";

}
