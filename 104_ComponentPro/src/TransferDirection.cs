/*
 * Two-way choice of transfer direction; Download is 0, the default.
 */
using ComponentPro;

internal enum TransferDirection
{
    Download,
    Upload
}
