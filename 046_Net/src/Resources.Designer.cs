internal static class Resources
{
    public const string StringParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
}
