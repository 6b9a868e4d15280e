namespace ComponentPro.Saml1
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;
    using ComponentPro.Saml;
    using ComponentPro.Saml.Diagnostics;

    #region SignableSamlObject

    /// <summary>
    /// The base class for all the signable SAML 1.x objects.
    /// </summary>
    public abstract class SignableSaml1Object: SignableSamlObject
    {
        #region Protected constructors

        /// <summary>
        /// Initializes a new instance of the SignableSaml1Object class with the specified XmlElement.
        /// </summary>
        /// <param name="element">The XmlElement object used to initialize the properties of the new instance.</param>
        protected SignableSaml1Object(XmlElement element) : base(element)
        {

        }

        #endregion


        #region Protected properties

        /// <summary>
        /// Gets the default list of namespace prefixes used for exclusive XML canonicalization.
        /// </summary>
        protected override string DefaultInclusiveNamespacesPrefixList
        {
            get
            {
                // Must match the default the static Response.Sign overloads use when no prefix
                // list is given.
                return "#default samlp saml ds xs xsi";
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Converts this SAML message to a SOAP message. It returns an XmlElement object containing the generated SOAP message.
        /// </summary>
        /// <param name="soapVersion">Requested SOAP version for output.</param>
        /// <returns>An XmlElement representing the generated SOAP message.</returns>
        public XmlElement ToSoap(SoapVersion soapVersion)
        {
            // The message is serialized afresh on each call.
            return SoapUtil.ToSoap(GetXml(), soapVersion);
        }

        /// <summary>
        /// Converts this SAML message to a SOAP message which is generated in the specified XmlDocument. It returns an XmlElement object containing the generated SOAP message.
        /// </summary>
        /// <param name="xmlDocument">The target XmlDocument to generate the SOAP message in.</param>
        /// <param name="soapVersion">Requested SOAP version for output.</param>
        /// <returns>An XmlElement representing the generated SOAP message.</returns>
        public XmlElement ToSoap(XmlDocument xmlDocument, SoapVersion soapVersion)
        {
            return SoapUtil.ToSoap(GetXml(), xmlDocument, soapVersion);
        }

        /// <summary>
        /// Converts this SAML message to an XmlDocument object containing the generated SOAP message, and sends it to the specified stream.
        /// </summary>
        /// <param name="soapVersion">Requested SOAP version for output.</param>
        /// <param name="output">Stream to which SOAP messages are sent.</param>
        public void SendSoapMessage(SoapVersion soapVersion, Stream output)
        {
            XmlElement soap = ToSoap(soapVersion);
            SamlTrace.Log(LogLevel.Verbose, "Sending SOAP message: {0}", soap.OuterXml);
            // Save writes the whole owner document of the envelope, not just the element. The full
            // message is logged at verbose level before it is written.
            soap.OwnerDocument.Save(output);
        }


        #endregion


        #region Private methods

        /// <summary>
        /// Only the SOAP 1.1 and 1.2 envelope namespaces are supported; any other value throws
        /// SamlException with InvalidSoapVersionNumber. Keep this switch in step with
        /// GetEnvelopePrefix.
        /// </summary>
        internal static string GetEnvelopeNamespace(SoapVersion soapVersion)
        {
            switch (soapVersion)
            {
                case SoapVersion.Soapv11:
                    return "http://schemas.xmlsoap.org/soap/envelope/";
                case SoapVersion.Soapv12:
                    return "http://www.w3.org/2003/05/soap-envelope";
                default:
                    throw new SamlException(SamlExceptionStatus.InvalidSoapVersionNumber);
            }
        }

        /// <summary>
        /// These prefixes pair with the namespaces from GetEnvelopeNamespace. The same two versions
        /// are accepted, and anything else throws.
        /// </summary>
        internal static string GetEnvelopePrefix(SoapVersion soapVersion)
        {
            switch (soapVersion)
            {
                case SoapVersion.Soapv11:
                    return "SOAP-ENV";
                case SoapVersion.Soapv12:
                    return "env";
                default:
                    throw new SamlException(SamlExceptionStatus.InvalidSoapVersionNumber);
            }
        }

        #endregion
    }

    #endregion

    #region Statement

    /// <summary>
    /// Represents the common features of all SAML statements.
    /// </summary>
    public abstract class Statement: SamlObject
    {
        /// <summary>
        /// Base for the statement kinds carried in an assertion. It adds nothing to SamlObject
        /// beyond the shared element constructor.
        /// </summary>
        protected Statement(XmlElement element): base(element)
        {
        }
    }

    #endregion

    #region Status, StatusCodes, StatusCode, StatusMessage and StatusDetail

    /// <summary>
    /// Represents a SAML status.
    /// </summary>
    public class Status: SamlObject
    {
        #region Private fields

        private StatusCode statusCode;
        private StatusDetail statusDetail;
        private StatusMessage statusMessage;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Status class.
        /// </summary>
        public Status(): base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the Status class with the specified status code.
        /// </summary>
        /// <param name="code">A value in StatusCodes which represents the status.</param>
        public Status(String code): base(null)
        {
            // Only the code is set. StatusMessage and StatusDetail stay null and are left out of
            // the output.
            statusCode = new StatusCode(code);
        }

        /// <summary>
        /// Initializes a new instance of the Status class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement representing the status.</param>
        public Status(XmlElement xmlElement): base(xmlElement)
        {
            // A wrong element throws instead of producing an empty status.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatus);
            }

            // Each known child type replaces any earlier one, so with duplicates the last wins.
            // Other children are ignored.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;

                    // statuscode
                    if (StatusCode.IsValid(childElement))
                    {
                        statusCode = new StatusCode(childElement);
                    }
                        // status message
                    else if (StatusMessage.IsValid(childElement))
                    {
                        statusMessage = new StatusMessage(childElement);
                    }
                        // status detail
                    else if (StatusDetail.IsValid(childElement))
                    {
                        statusDetail = new StatusDetail(childElement);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the Status class with the specified status code and message.
        /// </summary>
        /// <param name="code">A value in StatusCodes which represents the status.</param>
        /// <param name="message">A text message for the status.</param>
        public Status(String code, String message): base(null)
        {
            statusCode = new StatusCode(code);
            statusMessage = new StatusMessage(message);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks if the status is definately "Success".
        /// </summary>
        /// <returns>True if this status is "Success", otherwise false.</returns>
        public Boolean IsSuccess()
        {
            // A status with no code is never treated as success. Only the top-level code is
            // checked; a subordinate code does not change the result.
            if (statusCode == null)
            {
                return false;
            }
            // Ordinal string comparison. Parsed codes have their prefix removed, so
            // "samlp:Success" read from XML compares equal. A code set by hand as "samlp:Success"
            // does not.
            return statusCode.Code == StatusCodes.Success;
        }

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML status. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML status; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return (xmlElement.LocalName.Equals("Status") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML status. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the status element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");
            XmlElement statusElement = xmlDocument.CreateElement("samlp", "Status", "urn:oasis:names:tc:SAML:1.0:protocol");

            // create the statuscode element
            if (statusCode != null)
            {
                // Children are written in the order StatusCode, StatusMessage, StatusDetail, each
                // only when set.
                statusElement.AppendChild(statusCode.GetXml(xmlDocument));
            }

            // create the statusmessage element
            if (statusMessage != null)
            {
                statusElement.AppendChild(statusMessage.GetXml(xmlDocument));
            }

            // create the statusdetail element
            if (statusDetail != null)
            {
                statusElement.AppendChild(statusDetail.GetXml(xmlDocument));
            }

            return statusElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the status code for the status.
        /// </summary>
        public StatusCode StatusCode
        {
            set
            {
                statusCode = value;
            }
            get
            {
                return statusCode;
            }
        }

        /// <summary>
        /// Gets or sets the StatusDetail object contained in the status.
        /// </summary>
        public StatusDetail StatusDetail
        {
            set
            {
                statusDetail = value;
            }
            get
            {
                return statusDetail;
            }
        }

        /// <summary>
        /// Gets or sets the StatusMessage object contained in the status.
        /// </summary>
        public StatusMessage StatusMessage
        {
            set
            {
                statusMessage = value;
            }
            get
            {
                return statusMessage;
            }
        }
        #endregion

    }

    /// <summary>
    /// Represents a collection of SAML status codes. All the defined SAML status codes are included in this class.
    /// </summary>
    public class StatusCodes
    {
        /// <summary>
        /// Specifies the SAML status code as RequestDenied.
        /// </summary>
        public const String RequestDenied = "RequestDenied";
        
        /// <summary>
        /// Specifies the SAML status code as Requester.
        /// </summary>
        public const String Requester = "Requester";
        
        /// <summary>
        /// Specifies the SAML status code as RequestVersionDeprecated.
        /// </summary>
        public const String RequestVersionDeprecated = "RequestVersionDeprecated";
        
        /// <summary>
        /// Specifies the SAML status code as RequestVersionTooHigh.
        /// </summary>
        public const String RequestVersionTooHigh = "RequestVersionTooHigh";
        
        /// <summary>
        /// Specifies the SAML status code as RequestVersionTooLow.
        /// </summary>
        public const String RequestVersionTooLow = "RequestVersionTooLow";

        /// <summary>
        /// Specifies the SAML status code as ResourceNotRecognized.
        /// </summary>
        public const String ResourceNotRecognized = "ResourceNotRecognized";
        
        /// <summary>
        /// Specifies the SAML status code as Responder.
        /// </summary>
        public const String Responder = "Responder";

        /// <summary>
        /// Specifies the SAML status code as Success.
        /// </summary>
        public const String Success = "Success";
        
        /// <summary>
        /// Specifies the SAML status code as TooManyResponses.
        /// </summary>
        public const String TooManyResponses = "TooManyResponses";
        
        /// <summary>
        /// Specifies the SAML status code as VersionMismatch.
        /// </summary>
        public const String VersionMismatch = "VersionMismatch";
    }

    /// <summary>
    /// Represents a SAML status code. Status codes provide an indication of the success or failure of the request. 
    /// </summary>
    public class StatusCode: SamlObject
    {
        #region Private fields

        private String statusCodeValue;
        private StatusCode subordinateStatusCode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the StatusCode class.
        /// </summary>
        public StatusCode(): base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the StatusCode class with the specified status code value.
        /// </summary>
        /// <param name="code">A status code value. Valid values are listed in StatusCodes.</param>
        public StatusCode(String code): base(null)
        {
            // The value is stored as given. GetXml adds the samlp prefix only if the value has no
            // colon.
            statusCodeValue = code;
        }

        /// <summary>
        /// Initializes a new instance of the StatusCode class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement object used to initialize the new instance.</param>
        public StatusCode(XmlElement xmlElement): base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusCode);
            }

            if (xmlElement.HasAttribute("Value"))
            {
                // The value is trimmed, and everything up to and including the first colon is
                // dropped, so " samlp:Success " becomes "Success". The prefix is not resolved
                // against a namespace, so any prefix is removed the same way; "a:b:c" becomes
                // "b:c".
                statusCodeValue = xmlElement.GetAttribute("Value").Trim();
                int index = statusCodeValue.IndexOf(':');
                if (index >= 0)
                {
                    statusCodeValue = statusCodeValue.Substring(index + 1);
                }
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;

                    // Nested StatusCode elements are parsed recursively. If several appear, only
                    // the last is kept.
                    if (IsValid(childElement))
                    {
                        subordinateStatusCode = new StatusCode(childElement);
                    }
                }
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML status code. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML status code; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return (xmlElement.LocalName.Equals("StatusCode") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML status code. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the status code element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");
            XmlElement statusCodeElement = xmlDocument.CreateElement("samlp", "StatusCode", "urn:oasis:names:tc:SAML:1.0:protocol");

            // the Value attribute
            String value = statusCodeValue;
            // A bare code gets the samlp prefix, which the element itself declares through
            // CreateElement. So "Success" is written as "samlp:Success" and the QName resolves. A
            // value that already contains a colon is written unchanged. Code must not be null
            // here, since IndexOf is called on it. Because parsing drops the prefix, a code read
            // under another prefix is written back under samlp.
            if (value.IndexOf(":") == -1)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("samlp:");
                sb.Append(statusCodeValue);
                value = sb.ToString();
            }
            statusCodeElement.SetAttribute("Value", value);

            // any statuscode
            if (subordinateStatusCode != null)
            {
                // The subordinate code is written recursively, to whatever depth it nests.
                statusCodeElement.AppendChild(subordinateStatusCode.GetXml(xmlDocument));
            }
            return statusCodeElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the status code value. Valid values are listed in StatusCodes.
        /// </summary>
        public String Code
        {
            set
            {
                statusCodeValue = value;
            }
            get
            {
                return statusCodeValue;
            }
        }

        /// <summary>
        /// Gets or sets a subordinate StatusCode contained in this object.
        /// </summary>
        public StatusCode SubordinateStatusCode
        {
            set
            {
                subordinateStatusCode = value;
            }
            get
            {
                return subordinateStatusCode;
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents the SAML status detail. The detail element may be extended with elements from arbitrary namespaces.
    /// </summary>
    public class StatusDetail : SamlObject
    {
        #region Private fields

        private System.Collections.Generic.IList<XmlElement> details = new System.Collections.Generic.List<XmlElement>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the StatusDetail class.
        /// </summary>
        public StatusDetail(): base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the StatusDetail class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement object used to initialize the new instance.</param>
        public StatusDetail(XmlElement xmlElement): base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusDetail);
            }

            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    // Child elements are kept by reference to the source document. Text and other
                    // non-element content is dropped.
                    details.Add((XmlElement)childNode);
                }
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML status detail. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML status detail; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return (xmlElement.LocalName.Equals("StatusDetail") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML status detail. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the status detail element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            XmlElement statusDetailElement = xmlDocument.CreateElement("samlp", "StatusDetail", "urn:oasis:names:tc:SAML:1.0:protocol");

            // create the status detail
            foreach (XmlElement xmlElement in details)
            {
                // Each detail is deep-imported, so the stored elements stay in their own documents
                // and can be written again.
                statusDetailElement.AppendChild(xmlDocument.ImportNode(xmlElement, true));
            }

            return statusDetailElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the detail data contained in the status detail.
        /// The objects which are included in the collection shall be XmlElement objects.
        /// </summary>
        public System.Collections.Generic.IList<XmlElement> Details
        {
            set
            {
                details = value;
            }
            get
            {
                return details;
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents the text message of the SAML status.
    /// </summary>
    public class StatusMessage: SamlObject
    {
        #region Private fields

        private String statusMessageValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the StatusMessage class.
        /// </summary>
        public StatusMessage(): base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the StatusMessage class with the specified status message.
        /// </summary>
        /// <param name="message">The status message contained in the StatusMessage.</param>
        public StatusMessage(String message): base(null)
        {
            statusMessageValue = message;
        }

        /// <summary>
        /// Initializes a new instance of the StatusMessage class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement object used to initialize the new instance.</param>
        public StatusMessage(XmlElement xmlElement): base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusMessage);
            }

            // InnerText joins the text of all descendants and the result is trimmed. Markup inside
            // the message is flattened and surrounding whitespace is lost.
            statusMessageValue = xmlElement.InnerText.Trim();
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML status message. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML status message; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return (xmlElement.LocalName.Equals("StatusMessage") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:protocol"));
        }

        /// <summary>
        /// Returns the string representation of the status message. 
        /// </summary>
        /// <returns>The string representation of the status message.</returns>
        public override String ToString()
        {
            // Returns null when no message is set.
            return statusMessageValue;
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML status message. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the status message.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");
            XmlElement statusMessageElement = xmlDocument.CreateElement("samlp", "StatusMessage", "urn:oasis:names:tc:SAML:1.0:protocol");
            
            statusMessageElement.AppendChild(xmlDocument.CreateTextNode(statusMessageValue));

            return statusMessageElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        public String Message
        {
            set
            {
                statusMessageValue = value;
            }
            get
            {
                return statusMessageValue;
            }
        }

        #endregion
    }

    #endregion

    #region Subject, NameIdentifier, SubjectConfirmation, ConfirmationMethods and SubjectConfirmationData

    /// <summary>
    /// Represents a SAML subject. A subject may contain a name identifier and/or a set of subject confirmation methods.
    /// </summary>
    public class Subject: SamlObject
    {
        #region Private fields

        private NameIdentifier nameIdentifier;
        private SubjectConfirmation subjectConfirmation;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Subject class.
        /// </summary>
        public Subject(): base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the Subject class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement object used to initialize the new instance.</param>
        public Subject(XmlElement xmlElement): base(xmlElement)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubject);
            }

            // The last NameIdentifier and the last SubjectConfirmation win. Other children are
            // ignored.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;

                    // name identifier
                    if (NameIdentifier.IsValid(childElement))
                    {
                        nameIdentifier = new NameIdentifier(childElement);
                    }
                        // subject confirmation
                    else if (SubjectConfirmation.IsValid(childElement))
                    {
                        subjectConfirmation = new SubjectConfirmation(childElement);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the Subject class with the specified name identifier and subject confirmation.
        /// </summary>
        /// <param name="nameIdentifier">The name identifier of the subject.</param>
        /// <param name="subjectConfirmation">The subject confirmation of the subject.</param>
        public Subject(NameIdentifier nameIdentifier, SubjectConfirmation subjectConfirmation): base(null)
        {
            this.nameIdentifier = nameIdentifier;
            this.subjectConfirmation = subjectConfirmation;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML subject. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML subject; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            // Subject belongs to the assertion namespace, unlike the Status types, which use the
            // protocol namespace.
            return (xmlElement.LocalName.Equals("Subject") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion"));
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML subject. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the subject element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");
            XmlElement subjectElement = xmlDocument.CreateElement("saml", "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");

            // add the name identifier element
            if (nameIdentifier != null)
            {
                // Written in the order NameIdentifier, then SubjectConfirmation, each only when
                // set.
                subjectElement.AppendChild(nameIdentifier.GetXml(xmlDocument));
            }

            // add the subject confirmation element
            if (subjectConfirmation != null)
            {
                subjectElement.AppendChild(subjectConfirmation.GetXml(xmlDocument));
            }

            return subjectElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the NameIdentifier object of the subject.
        /// </summary>
        public NameIdentifier NameIdentifier
        {
            set
            {
                nameIdentifier = value;
            }
            get
            {
                return nameIdentifier;
            }
        }
        
        /// <summary>
        /// Gets or sets the SubjectConfirmation object of the subject.
        /// </summary>
        public SubjectConfirmation SubjectConfirmation
        {
            set
            {
                subjectConfirmation = value;
            }
            get
            {
                return subjectConfirmation;
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a subject confirmation. A subject confirmation consists of one or more confirmation methods.
    /// </summary>
    public class SubjectConfirmation: SamlObject
    {
        #region Private fields

        private System.Collections.Generic.IList<ConfirmationMethod> confirmationMethods = new System.Collections.Generic.List<ConfirmationMethod>();
        private XmlElement keyInfo;
        private SubjectConfirmationData subjectConfirmationData;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SubjectConfirmation class.
        /// </summary>
        public SubjectConfirmation() : base(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the SubjectConfirmation class with the specified confirmation method.
        /// </summary>
        /// <param name="confirmationMethod">The specified confirmation method needs to be added into the subject confirmation.</param>
        public SubjectConfirmation(String confirmationMethod) : base(null)
        {
            confirmationMethods.Add(new ConfirmationMethod(confirmationMethod));
        }

        /// <summary>
        /// Initializes a new instance of the SubjectConfirmation class with the specified XmlElement.
        /// </summary>
        /// <param name="xmlElement">The XmlElement object used to initialize the new instance.</param>
        public SubjectConfirmation(XmlElement xmlElement): base(null)
        {
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmation);
            }

            // ConfirmationMethod elements accumulate in document order. For
            // SubjectConfirmationData and KeyInfo the last one wins. The checks run in that order,
            // and anything unrecognised is ignored.
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = (XmlElement)childNode;

                    if (ConfirmationMethod.IsValid(childElement))
                    {
                        confirmationMethods.Add(new ConfirmationMethod(childElement));
                    }
                    else if (SubjectConfirmationData.IsValid(childElement))
                    {
                        subjectConfirmationData = new SubjectConfirmationData(childElement);
                    }
                    else if (IsValidKeyInfo(childElement))
                    {
                        // KeyInfo is kept as the raw element, still owned by the source document.
                        // It is not parsed into a KeyInfo object.
                        keyInfo = childElement;
                    }
                }
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Checks if a given XmlElement is an XML-Signature KeyInfo element.
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a KeyInfo element; otherwise <b>false</b>.</returns>
        private static Boolean IsValidKeyInfo(XmlElement xmlElement)
        {
            // This method is private and is reached only from the parsing loop with a non-null
            // element, so there is no null check. The namespace is XML-Signature, not SAML.
            return xmlElement.LocalName.Equals("KeyInfo") && xmlElement.NamespaceURI.Equals("http://www.w3.org/2000/09/xmldsig#");
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Checks if a given XmlElement is a valid SAML subject confirmation. 
        /// </summary>
        /// <param name="xmlElement">The XmlElement to be checked.</param>
        /// <returns><b>true</b> if the XmlElement is a valid SAML subject confirmation; otherwise <b>false</b>.</returns>
        public static Boolean IsValid(XmlElement xmlElement)
        {
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");
            return xmlElement.LocalName.Equals("SubjectConfirmation") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
        }

        /// <summary>
        /// Gets an XmlElement which represents the SAML subject confirmation. 
        /// </summary>
        /// <param name="xmlDocument">The XmlDocument which is used to generate the XmlElement.</param>
        /// <returns>An XmlElement which represents the subject confirmation element.</returns>
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) throw new ArgumentNullException("xmlDocument");
            XmlElement subjectConfirmationElement = xmlDocument.CreateElement("saml", "SubjectConfirmation", "urn:oasis:names:tc:SAML:1.0:assertion");

            // add the confirmation methods
            foreach (ConfirmationMethod confirmationMethodObject in confirmationMethods)
            {
                // Output order is confirmation methods, then SubjectConfirmationData, then
                // KeyInfo, whatever order they were parsed in.
                subjectConfirmationElement.AppendChild(confirmationMethodObject.GetXml(xmlDocument));
            }

            // add the subject confirmation data element
            if (subjectConfirmationData != null)
            {
                subjectConfirmationElement.AppendChild(subjectConfirmationData.GetXml(xmlDocument));
            }

            // add the key info element
            if (keyInfo != null)
            {
                // Deep import, so the stored element stays in its source document.
                subjectConfirmationElement.AppendChild(xmlDocument.ImportNode(keyInfo, true));
            }
            return subjectConfirmationElement;
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Gets or sets the collection of confirmation methods. The objects contained in the collection shall be ConfirmationMethod objects.
        /// </summary>
        public System.Collections.Generic.IList<ConfirmationMethod> ConfirmationMethods
        {
            set
            {
                // Null is accepted here, but GetXml iterates the list directly and needs it
                // non-null.
                confirmationMethods = value;
            }
            get
            {
                return confirmationMethods;
            }
        }

        /// <summary>
        /// Gets or sets the key information of the SubjectConfirmation. The KeyInfo element is specified by the XML-Signature specification.
        /// </summary>
        public XmlElement KeyInfo
        {
            set
            {
                keyInfo = value;
            }
            get
            {
                return keyInfo;
            }
        }

        /// <summary>
        /// Gets or sets the subject confirmation data of the subject.
        /// </summary>
        public SubjectConfirmationData SubjectConfirmationData
        {
            set
            {
                subjectConfirmationData = value;
            }
            get
            {
                return subjectConfirmationData;
            }
        }

        #endregion
    }

    #endregion
}
