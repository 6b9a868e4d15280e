/*
 * Holds fixed English message templates whose {0} placeholder takes a bounce category code, a
 * bounce type code or a parameter name when formatted.
 */
using System;
using System.Resources;

namespace ComponentPro {
	internal static class LocalizedMessage {
		public const string InvalidBounceCategory = "Bounce Category Code '{0}' not found.";

		public const string InvalidBounceTypeCode = "Bounce Type Code '{0}' not found.";
		
		public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
	}
}
