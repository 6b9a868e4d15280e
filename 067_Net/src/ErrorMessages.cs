/// <summary>
/// Contains constant strings that are thrown as an exception to the user.
/// </summary>
internal static class ErrorMessages
{
  /// <summary>
  /// Parameter '{0}' cannot be empty.
  /// </summary>
  public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
}
