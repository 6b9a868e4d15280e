/*
 * Declares one Visual Studio package per product, each a ComponentVsPackageBase built for Net_4
 * that only supplies its list of assemblies and toolbox types. Single-product packages expose
 * their AssemblyToolboxItems as internal static fields. The suite packages (MailExpert, Studio,
 * NetworkExpert, DocExpert, FtpExpert) build their lists from those same fields, so editing one
 * product's entry changes every suite that includes it. The attributes give each package its GUID
 * from VsPackageIds, a product version and a toolbox item version of 2. The base class derives its
 * registry key from the class name, so renaming a class changes where its files are looked up.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace ComponentPro
{
	/// <summary>
	/// This class name gives the registry product name UltimateBounceInspector.
	/// </summary>
	[Guid(VsPackageIds.BounceInspectorPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class BounceInspectorPackage : ComponentVsPackageBase
	{
		public BounceInspectorPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// One type, placed on the ComponentPro Mail tab.
		/// </summary>
		internal static AssemblyToolboxItems BounceInspectorToolboxItems = new AssemblyToolboxItems("ComponentPro.BounceInspector",
			new Dictionary<string, string> { { "ComponentPro Mail", "ComponentPro.Net.Mail.BounceInspector" } });

		/// <summary>
		/// Also installs the mail assembly's items, so Imap, Pop3 and Smtp end up on the same
		/// ComponentPro Mail tab next to BounceInspector. The bounce inspector entry is installed
		/// first.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					BounceInspectorToolboxItems,
					MailPackage.MailToolboxItems
				};
			}
		}
	}

	/// <summary>Excel package.</summary>
	[Guid(VsPackageIds.ExcelPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class ExcelPackage : ComponentVsPackageBase
	{
		public ExcelPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Shared with the DocExpert and Studio suites; the control goes on the ComponentPro
		/// Document tab.
		/// </summary>
		internal static AssemblyToolboxItems ExcelToolboxItems = new AssemblyToolboxItems("ComponentPro.Excel",
			new Dictionary<string, string> { { "ComponentPro Document", "ComponentPro.Excel.ExcelControl" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get { return new List<AssemblyToolboxItems> { ExcelToolboxItems }; }
        }
}

	[Guid(VsPackageIds.EmailValidatorPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class EmailValidatorPackage : ComponentVsPackageBase
	{
		public EmailValidatorPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Shared with the MailExpert, Studio and NetworkExpert suites; it shares the Mail tab with
		/// the mail and bounce inspector items.
		/// </summary>
		internal static AssemblyToolboxItems EmailValidatorToolboxItems = new AssemblyToolboxItems("ComponentPro.EmailValidator", 
            new Dictionary<string, string> { { "ComponentPro Mail", "ComponentPro.Net.EmailValidator" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { EmailValidatorToolboxItems }; }
		}
	}

	/// <summary>Sftp Server package.</summary>
	[Guid(VsPackageIds.SftpServerPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class SftpServerPackage : ComponentVsPackageBase
	{
		public SftpServerPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// The type map is empty, so nothing is added. ComponentPro.SftpServer.dll is still loaded
		/// first, however, and if the file is missing the run fails and the failure is logged.
		/// </summary>
		internal static AssemblyToolboxItems SftpServerToolboxItems = new AssemblyToolboxItems("ComponentPro.SftpServer", 
            new Dictionary<string, string>());

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { SftpServerToolboxItems }; }
		}
	}

	#region NetKit
	[Guid(VsPackageIds.NetkitPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class NetkitPackage : ComponentVsPackageBase
	{
		public NetkitPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// All six Netkit assemblies put their items on the one ComponentPro Network tab.
		/// </summary>
		internal static AssemblyToolboxItems DnsToolboxItems = new AssemblyToolboxItems("ComponentPro.Dns",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.DnsClient" } });
		/// <summary>
		/// The joined string splits into two types, TraceRouteClient and IcmpClient, both loaded
		/// from ComponentPro.TraceRoute.dll.
		/// </summary>
		internal static AssemblyToolboxItems TraceRouteToolboxItems = new AssemblyToolboxItems("ComponentPro.TraceRoute",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.TraceRouteClient" + "," + "ComponentPro.Net.IcmpClient" } });
		internal static AssemblyToolboxItems WhoIsToolboxItems = new AssemblyToolboxItems("ComponentPro.WhoIs",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.WhoIsClient" } });
		internal static AssemblyToolboxItems IPLookupToolboxItems = new AssemblyToolboxItems("ComponentPro.IPLookup",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.IPLookup" } });
		/// <summary>
		/// Three types from one assembly: NtpTimeClient, DaytimeClient and TimeClient.
		/// </summary>
		internal static AssemblyToolboxItems TimeToolboxItems = new AssemblyToolboxItems("ComponentPro.Time",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.NtpTimeClient" + "," + "ComponentPro.Net.DaytimeClient" + "," + "ComponentPro.Net.TimeClient" } });
		/// <summary>
		/// The proxy client is loaded from ComponentPro.Network.dll, whose assembly name differs
		/// from the type's namespace.
		/// </summary>
		internal static AssemblyToolboxItems ProxyToolboxItems = new AssemblyToolboxItems("ComponentPro.Network",
			new Dictionary<string, string> { { "ComponentPro Network", "ComponentPro.Net.ProxyClient" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
        {
            // Items are installed in this order, and one missing DLL stops every item in the list
            // from being added.
            get { return new List<AssemblyToolboxItems> { DnsToolboxItems, TraceRouteToolboxItems, WhoIsToolboxItems, IPLookupToolboxItems, TimeToolboxItems, ProxyToolboxItems }; }
		}
	}
	#endregion

	#region Terminal
	[Guid(VsPackageIds.TerminalPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class TerminalPackage : ComponentVsPackageBase
	{
		public TerminalPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Both terminal controls are placed on the ComponentPro Terminal tab.
		/// </summary>
		internal static AssemblyToolboxItems TerminalToolboxItems = new AssemblyToolboxItems("ComponentPro.Terminal",
			new Dictionary<string, string> { { "ComponentPro Terminal", "ComponentPro.Net.Terminal.SshTerminalControl" + "," + "ComponentPro.Net.Terminal.TelnetTerminalControl" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { TerminalToolboxItems }; }
		}
	}
	#endregion

	/// <summary>Zip package.</summary>
	[Guid(VsPackageIds.ZipPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class ZipPackage : ComponentVsPackageBase
	{
		public ZipPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Five types split out of one string: Zip, Gzip, Tar, Tgz and RealTimeZip.
		/// </summary>
		internal static AssemblyToolboxItems ZipToolboxItems = new AssemblyToolboxItems("ComponentPro.Zip",
			new Dictionary<string, string> { { "ComponentPro Compression", "ComponentPro.Compression.Zip" + "," +
                "ComponentPro.Compression.Gzip" + "," + "ComponentPro.Compression.Tar" + "," + "ComponentPro.Compression.Tgz" + "," + "ComponentPro.Compression.RealTimeZip"} });

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { ZipToolboxItems }; }
		}
	}

	/// <summary>Pdf package.</summary>
	[Guid(VsPackageIds.PdfViewerPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class PdfViewerPackage : ComponentVsPackageBase
	{
		public PdfViewerPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// The viewer and its navigator both come from ComponentPro.PdfViewer.dll and go on the
		/// Document tab.
		/// </summary>
		internal static AssemblyToolboxItems PdfViewerToolboxItems = new AssemblyToolboxItems("ComponentPro.PdfViewer",
			new Dictionary<string, string> { { "ComponentPro Document", "ComponentPro.Windows.UI.PdfViewer" + "," + "ComponentPro.Windows.UI.PdfViewerNavigator" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get { return new List<AssemblyToolboxItems> { PdfViewerToolboxItems }; }
        }
}

	/// <summary>Word package.</summary>
	[Guid(VsPackageIds.WordPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class WordPackage : ComponentVsPackageBase
	{
		public WordPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Shared with the DocExpert and Studio suites.
		/// </summary>
		internal static AssemblyToolboxItems WordToolboxItems = new AssemblyToolboxItems("ComponentPro.Word",
			new Dictionary<string, string> { { "ComponentPro Document", "ComponentPro.Word.WordControl" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get { return new List<AssemblyToolboxItems> { WordToolboxItems }; }
        }
    }

    [Guid(VsPackageIds.PdfPackage)]
    [InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolboxItems(2)]
    public sealed class PdfPackage : ComponentVsPackageBase
    {
        public PdfPackage()
            : base(TargetFramework.Net_4)
        {
        }

        /// <summary>
        /// Shared with the DocExpert and Studio suites.
        /// </summary>
        internal static AssemblyToolboxItems PdfToolboxItems = new AssemblyToolboxItems("ComponentPro.Pdf",
            new Dictionary<string, string> { { "ComponentPro Document", "ComponentPro.Pdf.PdfControl" } });

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get { return new List<AssemblyToolboxItems> { PdfToolboxItems }; }
        }
    }


    #region Mail
    [Guid(VsPackageIds.MailPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class MailPackage : ComponentVsPackageBase
	{
		public MailPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Reused by the BounceInspector, MailExpert, Studio and NetworkExpert packages, so all of
		/// them install these three types.
		/// </summary>
		internal static AssemblyToolboxItems MailToolboxItems = new AssemblyToolboxItems("ComponentPro.Mail",
			new Dictionary<string, string> { { "ComponentPro Mail", "ComponentPro.Net.Mail.Imap" + "," + "ComponentPro.Net.Mail.Pop3" + "," + "ComponentPro.Net.Mail.Smtp" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { MailToolboxItems }; }
		}
	}
	#endregion

	/// <summary>Sftp package.</summary>
	[Guid(VsPackageIds.SftpPackage)]
	[InstalledProductRegistration("#110", "#112", UltimateVersionInfo.Version)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class SftpPackage : ComponentVsPackageBase
	{
		public SftpPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// SCP and SFTP share one assembly and the ComponentPro File Transfer tab; this entry is
		/// reused by the FtpExpert, Studio and NetworkExpert suites.
		/// </summary>
		internal  static AssemblyToolboxItems SftpToolboxItems = new AssemblyToolboxItems("ComponentPro.Sftp",
			new Dictionary<string, string> { { "ComponentPro File Transfer", "ComponentPro.Net.Sftp" + "," + "ComponentPro.Net.Scp" } });

		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get { return new List<AssemblyToolboxItems> { SftpToolboxItems }; }
		}
	}

	/// <summary>
	/// This suite gives the registry product name UltimateMailExpert and registers version 1.0.
	/// </summary>
	[Guid(VsPackageIds.MailExpertPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class MailExpertPackage : ComponentVsPackageBase
	{
		public MailExpertPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// The mail entry comes first here, unlike in BounceInspectorPackage, so the mail items are
		/// installed before the other three assemblies.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					MailPackage.MailToolboxItems,
					BounceInspectorPackage.BounceInspectorToolboxItems,
					EmailValidatorPackage.EmailValidatorToolboxItems,
					TemplateEnginePackage.TemplateEngineToolboxItems
				};
			}
		}
	}

	/// <summary>Studio package.</summary>
	[Guid(VsPackageIds.StudioPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class StudioPackage : ComponentVsPackageBase
	{
		public StudioPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Eighteen shared entries, covering every product field in this file except the SftpServer
		/// entry. The assemblies are loaded before anything is added, so a single missing DLL under
		/// bin\Net stops the whole suite from installing.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					BounceInspectorPackage.BounceInspectorToolboxItems,
					EmailValidatorPackage.EmailValidatorToolboxItems,
					FtpPackage.FtpToolboxItems,
					MailPackage.MailToolboxItems,
					NetkitPackage.DnsToolboxItems,
					NetkitPackage.IPLookupToolboxItems,
					NetkitPackage.ProxyToolboxItems,
					NetkitPackage.TimeToolboxItems,
					NetkitPackage.TraceRouteToolboxItems,
					NetkitPackage.WhoIsToolboxItems,
					SftpPackage.SftpToolboxItems,
					TemplateEnginePackage.TemplateEngineToolboxItems,
					TerminalPackage.TerminalToolboxItems,
					ZipPackage.ZipToolboxItems,
					ExcelPackage.ExcelToolboxItems,
					PdfPackage.PdfToolboxItems,
                    PdfViewerPackage.PdfViewerToolboxItems,
					WordPackage.WordToolboxItems,
				};
			}
		}
	}

	[Guid(VsPackageIds.NetworkExpertPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class NetworkExpertPackage : ComponentVsPackageBase
	{
		public NetworkExpertPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// The same first fourteen entries as StudioPackage, leaving out the Excel, Pdf, PdfViewer
		/// and Word entries.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					BounceInspectorPackage.BounceInspectorToolboxItems,
					EmailValidatorPackage.EmailValidatorToolboxItems,
					FtpPackage.FtpToolboxItems,
					MailPackage.MailToolboxItems,
					NetkitPackage.DnsToolboxItems,
					NetkitPackage.IPLookupToolboxItems,
					NetkitPackage.ProxyToolboxItems,
					NetkitPackage.TimeToolboxItems,
					NetkitPackage.TraceRouteToolboxItems,
					NetkitPackage.WhoIsToolboxItems,
					SftpPackage.SftpToolboxItems,
					TemplateEnginePackage.TemplateEngineToolboxItems,
					TerminalPackage.TerminalToolboxItems,
					ZipPackage.ZipToolboxItems,
				};
			}
		}
	}

	[Guid(VsPackageIds.DocExpertPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class DocExpertPackage : ComponentVsPackageBase
	{
		public DocExpertPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Only the four document products, installed in this order.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					ExcelPackage.ExcelToolboxItems,
					PdfPackage.PdfToolboxItems,
                    PdfViewerPackage.PdfViewerToolboxItems,
					WordPackage.WordToolboxItems,
				};
			}
		}
	}

	[Guid(VsPackageIds.FtpExpertPackage)]
	[InstalledProductRegistration("#110", "#112", "1.0")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolboxItems(2)]
	public sealed class FtpExpertPackage : ComponentVsPackageBase
	{
		public FtpExpertPackage()
			: base(TargetFramework.Net_4)
		{
		}

		/// <summary>
		/// Only the FTP, SFTP and terminal entries; SftpServer is not included.
		/// </summary>
		protected override List<AssemblyToolboxItems> ToolboxItems
		{
			get
			{
				return new List<AssemblyToolboxItems>
				{
					FtpPackage.FtpToolboxItems,
					SftpPackage.SftpToolboxItems,
					TerminalPackage.TerminalToolboxItems,
				};
			}
		}
	}
}
