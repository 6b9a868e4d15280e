/*
 * Wraps a file system for one user and session so that each call into the inner file system runs
 * with the session attached to the current thread. The constructor copies the server's hidden-item
 * and info-permission settings once, so later configuration changes do not affect an existing
 * wrapper. When hidden items are off, directory listings skip entries with the hidden attribute,
 * and file handles keep counts of bytes read and written.
 */
using System;
using ComponentPro.Net.Servers;

internal partial class UserFileSystem : c_cr
{
    private readonly bool m_ShowHiddenItems;
    private readonly FileSystemOperation m_InfoOperation;
    private readonly c_bm m_OutputPipeline;
    private readonly c_gu m_FileSystem;
    private readonly SftpSshServer m_Server;
    private readonly ServerSession m_Session;
    private readonly FileServerUser m_User;

    public UserFileSystem(SftpSshServer server, ServerSession session, c_cr fileSystem,
        string physicalRootPath, FileServerUser user, c_bm outputPipeline)
    {
        m_Server = server;
        m_Session = session;
        m_User = user;
        m_OutputPipeline = outputPipeline;
        m_ShowHiddenItems = server.Config.ShowHiddenItems;
        // When GetItemInfoRequiresListPermission is set, item information needs List permission;
        // otherwise Read is enough.
        m_InfoOperation = server.Config.GetItemInfoRequiresListPermission
            ? FileSystemOperation.List : FileSystemOperation.Read;
        // The inner object is built with the session attached, so code it runs can reach the
        // session through ServerSession.Current. Attach returns null when this session is already
        // attached, and using on null does nothing.
        using (m_Session.Attach())
        {
            m_FileSystem = new c_gu(physicalRootPath, fileSystem);
        }
    }

    private IDisposable AttachSession()
    {
        return m_Session.Attach();
    }

    c_i c_cr.c_76c07223()
    {
        return m_FileSystem.c_76c07223();
    }

    internal static string GetResultText(bool success)
    {
        return success ? "success" : "failure";
    }

    private partial class DirectoryListing : c_fx, c_b
    {
        private const int HiddenAttribute = 2;

        private readonly string m_Path;
        private readonly c_fx m_Inner;
        private readonly UserFileSystem m_Owner;

        public DirectoryListing(UserFileSystem owner, c_fx inner, string path)
        {
            m_Owner = owner;
            m_Inner = inner;
            m_Path = path;
        }

        public c_j c_bf850f7f()
        {
            bool showHidden = m_Owner.m_ShowHiddenItems;
            c_j entry;
            using (m_Owner.AttachSession())
            {
                // Entries are pulled until a non-hidden entry or null arrives, and with hidden
                // items shown the first entry is returned as is. For example, an attribute value
                // of 3 has bit 2 set and is skipped, while 1 is returned.
                do
                {
                    entry = m_Inner.c_bf850f7f();
                }
                while (entry != null && !showHidden && ((int)entry.Enum48_0 & HiddenAttribute) != 0);
            }
            return entry;
        }

        public string SeldaniaString
        {
            get { return m_Path; }
        }
    }

    private partial class FileHandle : c_fy, c_b
    {
        private readonly bool m_Flag;
        private long? m_BytesRead;
        private readonly c_fy m_Inner;
        private UserFileSystem m_Owner;
        private readonly string m_Path;
        private long m_BytesWritten;

        public FileHandle(UserFileSystem owner, c_fy inner, string path, bool flag)
        {
            m_Owner = owner;
            m_Inner = inner;
            m_Path = path;
            m_Flag = flag;
        }

        public int c_19bbef13(byte[] buffer, int offset, int count)
        {
            using (m_Owner.AttachSession())
            {
                count = m_Inner.c_19bbef13(buffer, offset, count);
                // m_BytesRead stays null until the first read. After that it adds the count the
                // inner read returns, which can be smaller than the count requested.
                m_BytesRead = m_BytesRead.GetValueOrDefault() + count;
                return count;
            }
        }

        public long c_8ae6c17e(c_q origin, long offset)
        {
            using (m_Owner.AttachSession())
            {
                return m_Inner.c_8ae6c17e(origin, offset);
            }
        }

        public void c_759a07c9(byte[] buffer, int offset, int count)
        {
            using (m_Owner.AttachSession())
            {
                m_Inner.c_759a07c9(buffer, offset, count);
                // Written bytes are counted as requested, because the inner write returns no
                // count.
                m_BytesWritten += count;
            }
        }

        public c_fy SeldaniaIFile
        {
            get { return m_Inner; }
        }

        public string SeldaniaString
        {
            get { return m_Path; }
        }
    }
}
