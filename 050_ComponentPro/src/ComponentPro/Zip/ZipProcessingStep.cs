/*
 * Names five ordered processing steps, with explicit values from zero to four.
 */
using ComponentPro.Compression;
using ComponentPro.Compression.Zip;

namespace ComponentPro.Zip
{
    internal enum ZipProcessingStep
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Fifth = 4
    }
}
