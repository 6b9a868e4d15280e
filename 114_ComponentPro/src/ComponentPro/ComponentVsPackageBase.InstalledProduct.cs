using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace ComponentPro
{
	/// <summary>
	/// The product information for the About box, as 057's rendering of this package gives it.
	/// </summary>
	public abstract partial class ComponentVsPackageBase : IVsInstalledProduct
	{
		int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp)
		{
			pIdBmp = 0;
			return VSConstants.S_OK;
		}

		int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
		{
			// This is a resource ID for the About box icon, and the package resources must contain
			// it.
			pIdIco = 400;
			return VSConstants.S_OK;
		}

		int IVsInstalledProduct.OfficialName(out string pbstrName)
		{
			pbstrName = "ComponentPro Controls";
			return VSConstants.S_OK;
		}

		int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = "ComponentPro Controls.\r\nFor more information see http://www.vendor.example";
			return VSConstants.S_OK;
		}

		int IVsInstalledProduct.ProductID(out string pbstrPID)
		{
			// The product ID shown is the build version string.
			pbstrPID = UltimateVersionInfo.Version;
			return VSConstants.S_OK;
		}
	}
}
