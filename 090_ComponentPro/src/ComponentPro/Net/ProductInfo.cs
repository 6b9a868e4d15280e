/*
 * Holds the library's version number as a compile-time string constant.
 */
using System;


namespace ComponentPro.Net
{
    sealed class ProductInfo
    {
        public const string Version = "6.3.20.60129";
    }
} //ComponentPro.Net
