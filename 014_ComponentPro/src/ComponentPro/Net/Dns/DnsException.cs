/*
 * Carries a resolver failure as an exception that holds a DnsExceptionStatus code next to the
 * message. The status-based constructors turn the code into fixed text through GetMessage. The
 * message-only constructors leave the code at the enum's default value. The code survives
 * serialization because GetObjectData stores it as an integer under the key "Status" and the
 * protected constructor reads the same key back, so both sides must keep the same name and type.
 */
using System;
using System.Runtime.Serialization;

namespace ComponentPro.Net.Dns {

    /// <summary>
    /// Represents the exceptions thrown by local resolver when attempting to resolve a FQDN to an IP address or an IP Address to an FQDN. 
    /// </summary>
    [Serializable]
    public class DnsException : Exception, ISerializable {
        /// <summary>
        /// Only the status-based constructors, deserialization and the Status setter assign this.
        /// </summary>
        private DnsExceptionStatus _status;

        /// <devdoc>
        /// Construct an Exception with empty message and GeneralFailure status code.
        /// </devdoc>
        public DnsException() : this(DnsExceptionStatus.GeneralFailure, new object[] {}) {
        }

        /// <devdoc>
        /// Construct an Exception with an exception status code
        /// </devdoc>
        public DnsException(DnsExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters)) {
            this._status = status;
        }

        /// <devdoc>
        /// Construct an Exception with specialized message.
        /// </devdoc>
        public DnsException(string message) : base(message) {
        }

        /// <devdoc>
        /// Construct an Exception from SerializationInfo and StreamingContext
        /// </devdoc>
        protected DnsException(SerializationInfo info, StreamingContext context) : base(info, context) {
            if (info == null) {
                throw new ArgumentNullException("info");
            }
            // Reads back the integer that GetObjectData stored; if the key is missing, GetInt32
            // throws, so data serialized without it cannot be restored.
            _status = (DnsExceptionStatus)info.GetInt32("Status");
        }

        /// <devdoc>
        /// Construct an Exception with specialized message and inner Exception.
        /// </devdoc>
        public DnsException(string message, Exception innerException) : base(message, innerException) {
        }

        /// <devdoc>
        /// Construct an Exception with inner Exception and an exception status code
        /// </devdoc>
        public DnsException(Exception innerException, DnsExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters), innerException) {
            this._status = status;
        }

        private static string GetMessage(DnsExceptionStatus status, params object[] parameters) {

			// The format strings have no placeholders, so the parameters never appear in the text.
			// Only the default branch inserts a value, the numeric status: a status of 7 gives
			// "Unrecognized Exception Status ('7').".
			switch (status)
			{
				case DnsExceptionStatus.NoAvailableDnsServers:
					return String.Format(null, "No DNS servers available.", parameters);

				case DnsExceptionStatus.UnableToConnectToDnsServers:
					return String.Format(null, "Unable to connect to all the DNS servers.", parameters);

				case DnsExceptionStatus.GeneralFailure:
					return String.Format(null, "GeneralFailure", parameters);
				default:
                    return String.Format(null, "Unrecognized Exception Status ('{0}').", (int)status);
            }
        }

        /// <devdoc>
        /// Implementation of the ISerializable interface. This method can only be called by
        /// someone with the SecurityPermissionFlag.SerializationFormatter permission. 
        /// </devdoc>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null) {
                throw new ArgumentNullException("info");
            }            
            base.GetObjectData(info, context);
            // Stored as an int so the serialization constructor can read it with GetInt32 and cast
            // it back to the enum.
            info.AddValue("Status", (int)this._status, typeof(int));
        }

        /// <devdoc>
        /// This method is necessary to make sure the Serializable Attribute of the derived 
        /// classes are checked, otherwise the SerializableAttribute is not inheritable.
        /// </devdoc>
        [System.Security.SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            // Forwards to the virtual override, so a derived class's GetObjectData also runs when
            // the call comes through the interface.
            GetObjectData(info, context);
        }

        /// <devdoc>
        /// Gets and Sets the status code
        /// </devdoc>
        public DnsExceptionStatus Status {
            get {
                return _status;
            }
            set {
                _status = value;
            }
        }
    }
}
