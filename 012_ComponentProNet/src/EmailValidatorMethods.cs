/*
 * Looks up a fixed set of public methods on EmailValidator by reflection and keeps each MethodInfo
 * in a static read-only field, so the lookup happens once rather than per use. A name plus an
 * exact parameter-type array picks each entry, which separates the many ValidateEmails and
 * ValidateTextFile overloads. All fields are filled together in the static constructor before any
 * of them can be read.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using ComponentPro.Net;

internal static class EmailValidatorMethods
{
	public static readonly MethodInfo ValidateMethod;
	public static readonly MethodInfo ValidateTextFileWithDelimitersMethod;
	public static readonly MethodInfo ValidateTextFileMethod;
	public static readonly MethodInfo ValidateEmailsListMethod;
	public static readonly MethodInfo ValidateEmailsStringWithDelimitersMethod;
	public static readonly MethodInfo ValidateEmailsStringMethod;
	public static readonly MethodInfo ValidateEmailsDataSetWithNamesMethod;
	public static readonly MethodInfo ValidateEmailsDataSetMethod;
	public static readonly MethodInfo ValidateEmailsDataTableWithColumnMethod;
	public static readonly MethodInfo ValidateEmailsDataTableMethod;
	public static readonly MethodInfo ValidateEmailsDataReaderWithFieldMethod;
	public static readonly MethodInfo ValidateEmailsDataReaderMethod;
	public static readonly MethodInfo GetMailExchangeRecordsMethod;

	/// <summary>
	/// The runtime runs this once per application domain, before the first field access, so readers
	/// never see a partly filled set.
	/// </summary>
	static EmailValidatorMethods()
	{
		Type validatorType = typeof(EmailValidator);

		// Type.GetMethod with a Type array matches only public methods whose parameters are
		// exactly these types, and returns null when none match, so changing a signature leaves
		// the field null.
		ValidateMethod = validatorType.GetMethod("Validate", new Type[] { typeof(string) });
		ValidateTextFileWithDelimitersMethod = validatorType.GetMethod("ValidateTextFile", new Type[] { typeof(string), typeof(char[]) });
		ValidateTextFileMethod = validatorType.GetMethod("ValidateTextFile", new Type[] { typeof(string) });
		// The overloads share a name, so only the type array tells them apart. For example, {
		// typeof(string) } picks the one-argument string form, while adding typeof(char[]) picks
		// the delimiter form.
		ValidateEmailsListMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(IList) });
		ValidateEmailsStringWithDelimitersMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(string), typeof(char[]) });
		ValidateEmailsStringMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(string) });
		ValidateEmailsDataSetWithNamesMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(DataSet), typeof(string), typeof(string) });
		ValidateEmailsDataSetMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(DataSet) });
		ValidateEmailsDataTableWithColumnMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(DataTable), typeof(string) });
		ValidateEmailsDataTableMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(DataTable) });
		ValidateEmailsDataReaderWithFieldMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(IDataReader), typeof(string) });
		ValidateEmailsDataReaderMethod = validatorType.GetMethod("ValidateEmails", new Type[] { typeof(IDataReader) });
		GetMailExchangeRecordsMethod = validatorType.GetMethod("GetMailExchangeRecords", new Type[] { typeof(string) });
	}
}
