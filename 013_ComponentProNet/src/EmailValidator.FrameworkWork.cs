/*
 * Resolves MethodInfo handles for public EmailValidator methods and keeps them in static readonly
 * fields, picking each method by name plus an exact parameter-type list. The runtime runs the
 * static constructor before any of these fields is first read, so callers can read them directly
 * with no setup call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

#region Namespaces
using System.Security;
using System.Data.SqlClient;
using System.Net.Sockets;
#endregion

namespace ComponentPro.Net
{
	#region StaticVerifyReflectionInfo Class

	// Looks up the validator's main public methods by reflection once.
	static class StaticVerifyReflectionInfo
	{
		/// <summary>
		/// Each field is readonly, so only the static constructor below can set it. A field holds
		/// null when no public method matches its name and parameter types.
		/// </summary>
		public readonly static MethodInfo EmailValidatorValidateMethod;
		public readonly static MethodInfo EmailValidatorValidateTextFileMethod1;
		public readonly static MethodInfo EmailValidatorValidateTextFileMethod2;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod1;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod2;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod3;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod4;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod5;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod6;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod7;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod8;
		public readonly static MethodInfo EmailValidatorValidateEmailsMethod9;
		public readonly static MethodInfo EmailValidatorGetMailExchangeRecordsMethod;

		static StaticVerifyReflectionInfo()
		{
			// GetMethod with a Type array matches the parameter list exactly, so this finds
			// Validate(string) and no other overload named Validate.
			EmailValidatorValidateMethod = typeof(EmailValidator).GetMethod("Validate", new Type[] { typeof(string) });
			EmailValidatorValidateTextFileMethod1 = typeof(EmailValidator).GetMethod("ValidateTextFile", new Type[] { typeof(string), typeof(char[]) });
			EmailValidatorValidateTextFileMethod2 = typeof(EmailValidator).GetMethod("ValidateTextFile", new Type[] { typeof(string) });
			// The numeric suffix only separates overloads of the same name. For example,
			// ValidateEmailsMethod6 takes (DataTable, string) while ValidateEmailsMethod7 takes a
			// DataTable alone.
			EmailValidatorValidateEmailsMethod1 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IList) });
			EmailValidatorValidateEmailsMethod2 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(string), typeof(char[]) });
			EmailValidatorValidateEmailsMethod3 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(string) });
			// Parameter order counts: this entry matches a DataSet followed by two strings. A
			// method taking the same types in another order would not be picked.
			EmailValidatorValidateEmailsMethod4 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataSet), typeof(string), typeof(string) });
			EmailValidatorValidateEmailsMethod5 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataSet) });
			EmailValidatorValidateEmailsMethod6 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataTable), typeof(string) });
			EmailValidatorValidateEmailsMethod7 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataTable) });
			EmailValidatorValidateEmailsMethod8 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IDataReader), typeof(string) });
			EmailValidatorValidateEmailsMethod9 = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IDataReader) });
			EmailValidatorGetMailExchangeRecordsMethod = typeof(EmailValidator).GetMethod("GetMailExchangeRecords", new Type[] { typeof(string) });
		}
	}
	#endregion StaticVerifyReflectionInfo Class

}//namespace
