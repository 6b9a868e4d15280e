/*
 * Lists SAML action names as const strings. HTTP verbs are upper case (GET, HEAD, PUT, POST), and
 * the other actions are capitalized words.
 */
namespace ComponentPro.Saml2
{
	public static class SamlAction
	{
		public const string Control = "Control";
		public const string Delete = "Delete";
		public const string Execute = "Execute";
		public const string Get = "GET";
		public const string Head = "HEAD";
		/// <summary>
		/// A negated action is the plain name with a leading ~, so NotControl is "~Control".
		/// </summary>
		public const string NotControl = "~Control";
		public const string NotDelete = "~Delete";
		public const string NotExecute = "~Execute";
		public const string NotRead = "~Read";
		public const string NotWrite = "~Write";
		public const string Post = "POST";
		public const string Put = "PUT";
		public const string Read = "Read";
		public const string Write = "Write";
	}
}
