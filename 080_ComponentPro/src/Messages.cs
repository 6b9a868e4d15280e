/// <summary>
/// Composite format strings for error text; each fills its single {0} placeholder with a code or
/// parameter name.
/// </summary>
internal static class Messages
{
	public const string BounceCategoryNotFound = "Bounce Category Code '{0}' not found.";
	public const string BounceTypeNotFound = "Bounce Type Code '{0}' not found.";
	public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
} // class Messages
