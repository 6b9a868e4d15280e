namespace ComponentPro.Net
{
	internal enum DnsClass
	{
        /// <summary>
        /// These are DNS CLASS numbers, and 1 is the Internet class, IN.
        /// </summary>
        Internet = 1,
        Csnet = 2,
        Chaos = 3,
        Hesiod = 4,
	}
}
