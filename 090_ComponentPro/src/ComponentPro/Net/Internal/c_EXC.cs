/*
 * Tags a c_CXC event argument with a c_FXC kind. It passes the source's three base values on and,
 * in the internal overload, the whole byte array from offset 0 as the payload.
 */
#pragma warning disable 675
#region Using directives
#endregion


namespace ComponentPro.Net.Internal
{
	internal class c_EXC : c_CXC
	{
		private readonly c_FXC _kind;

		public c_EXC(c_FXC kind, c_CXC source) : base(source.c_EVA, source.c_VUB, source.c_ZYC)
		{
			this._kind = kind;
		}

        internal c_EXC(c_FXC kind, c_CXC source, byte[] data) : base(source.c_EVA, source.c_VUB, source.c_ZYC, data, 0, data.Length)
		{
			this._kind = kind;
		}

		public c_FXC c_DPA
		{
			get { return _kind; }
		}
	}
}
