// Stand-in for Evmeto.Common: a namespace the Email pack (126) names in a using and takes nothing from.
// Compiled into the pack, since an empty namespace is not seen across assemblies.
namespace Evmeto.Common.IO
{
}
