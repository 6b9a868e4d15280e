using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SD = System.Drawing;

using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	static class BounceInspectorMethods
	{
		public static readonly MethodInfo ProcessMessage = typeof(BounceInspector).GetMethod("Process", new Type[] { typeof(MailMessage) });
		public static readonly MethodInfo ProcessFile = typeof(BounceInspector).GetMethod("Process", new Type[] { typeof(string) });
		public static readonly MethodInfo ProcessMessageArray = typeof(BounceInspector).GetMethod("ProcessMessages", new Type[] { typeof(MailMessage[]) });
		public static readonly MethodInfo ProcessFiles = typeof(BounceInspector).GetMethod("ProcessMessages", new Type[] { typeof(string[]) });
		public static readonly MethodInfo ProcessDirectory = typeof(BounceInspector).GetMethod("ProcessMessages", new Type[] { typeof(string) });
		public static readonly MethodInfo ProcessImapMessages = typeof(BounceInspector).GetMethod("ProcessMessages", new Type[] { typeof(Imap), typeof(string), typeof(ImapMessageCollection), typeof(string) });
		public static readonly MethodInfo ProcessPop3Messages = typeof(BounceInspector).GetMethod("ProcessMessages", new Type[] { typeof(Pop3), typeof(Pop3MessageCollection), typeof(string) });
	}

	class BounceSignature
	{
		public Regex Signature;				// Bounce signature
		public BounceCategory CategoryCode;	// Category code
		public BounceType TypeCode;			// Type code
		public bool BounceOnly;
		public BounceSignaturePart Part;	// Part of the message that the signature must apply to
		public bool IsSet;

		// Create a new bounce signature.
		public BounceSignature(string signature, BounceCategory categoryCode, BounceType typeCode, bool bounceOnly, BounceSignaturePart part)
		{
            Signature = new Regex(signature, RegexOptions.Compiled);
			CategoryCode = categoryCode;
			TypeCode = typeCode;
			BounceOnly = bounceOnly;
			Part = part;
			IsSet = true;
		}
	}

    #region Resources
    #region Exceptions
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    class Exception_R
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Exception_R()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ComponentPro.Net.Mail.Resources", typeof(Exception_R).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string InvalidCategoryCode
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidCategoryCode", resourceCulture);
            }
        }

        internal static string InvalidTypeCode
        {
            get
            {
                return ResourceManager.GetString("Exception_InvalidTypeCode", resourceCulture);
            }
        }

        internal static string ParameterCannotBeEmpty
        {
            get
            {
                return ResourceManager.GetString("Exception_ParameterCannotBeEmpty", resourceCulture);
            }
        }
    }
    #endregion
    #endregion
}
