	/*
	 * Caches reflection handles to the public EmailValidator validation methods, one per overload,
	 * so they can be invoked or compared without repeating the lookup. Each lookup runs once, when
	 * the class's static fields are initialised.
	 */
	using System;
	using System.Collections;
	using System.Data;
	using System.Reflection;

	using ComponentPro.Net;

internal static class EmailValidatorMethods
{
	/// <summary>
	/// GetMethod with an exact parameter-type array picks one overload, here the string-only
	/// Validate. If no public method matches the types, the field is null rather than throwing.
	/// </summary>
	public static readonly MethodInfo ValidateMethod = typeof(EmailValidator).GetMethod("Validate", new Type[] { typeof(string) });
	/// <summary>
	/// The char[] in the type list separates this overload from ValidateTextFile(string) on the
	/// next line.
	/// </summary>
	public static readonly MethodInfo ValidateTextFileWithSeparatorMethod = typeof(EmailValidator).GetMethod("ValidateTextFile", new Type[] { typeof(string), typeof(char[]) });
	public static readonly MethodInfo ValidateTextFileMethod = typeof(EmailValidator).GetMethod("ValidateTextFile", new Type[] { typeof(string) });
	public static readonly MethodInfo ValidateEmailsListMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IList) });
	public static readonly MethodInfo ValidateEmailsStringWithSeparatorMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(string), typeof(char[]) });
	public static readonly MethodInfo ValidateEmailsStringMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(string) });
	/// <summary>
	/// The ValidateEmails overloads here differ only in their type arrays: DataSet with table and
	/// column names, DataSet alone, then DataTable and IDataReader, each with and without a column
	/// name.
	/// </summary>
	public static readonly MethodInfo ValidateEmailsDataSetTableColumnMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataSet), typeof(string), typeof(string) });
	public static readonly MethodInfo ValidateEmailsDataSetMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataSet) });
	public static readonly MethodInfo ValidateEmailsDataTableColumnMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataTable), typeof(string) });
	public static readonly MethodInfo ValidateEmailsDataTableMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(DataTable) });
	public static readonly MethodInfo ValidateEmailsDataReaderColumnMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IDataReader), typeof(string) });
	public static readonly MethodInfo ValidateEmailsDataReaderMethod = typeof(EmailValidator).GetMethod("ValidateEmails", new Type[] { typeof(IDataReader) });
	public static readonly MethodInfo GetMailExchangeRecordsMethod = typeof(EmailValidator).GetMethod("GetMailExchangeRecords", new Type[] { typeof(string) });
}
