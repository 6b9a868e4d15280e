/*
 * Base class for per-server behaviour: each profile binds an Ftp client and an FtpServerType and
 * answers capability queries and an Initialize step. The shorter constructor leaves Description
 * null and Version 0. The virtual GetUniqueSuffix and HandleException default to null and false,
 * so subclasses opt in by overriding.
 */
using System;
using ComponentPro;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    abstract class FtpServerProfile
    {
        public string Description;
        /// <summary>
        /// Stays 0 unless a constructor sets it.
        /// </summary>
        public int Version;

        public FtpServerType ServerType;

        protected Ftp Client;

        public abstract bool Supports(c_HHC feature);
        public abstract bool SpecialOption { get; }

        public abstract bool SupportsFeature { get; }
        public abstract bool IsNonUnix { get; }
        public abstract bool HasSpecialBehavior { get; }

        public abstract string CustomArgument { get; }

        public abstract bool Initialize(ref bool option, AsyncOperation asyncOp);

        public FtpServerProfile(Ftp client, FtpServerType serverType)
            : this(client, serverType, null, 0)
        {
        }

        public FtpServerProfile(Ftp client, FtpServerType serverType, string description, int version)
        {
            Client = client;
            ServerType = serverType;
            Description = description;
            Version = version;
        }

        public virtual string GetUniqueSuffix()
        {
            return null;
        }

        public virtual bool HandleException(Exception exception)
        {
            return false;
        }
    }
}
