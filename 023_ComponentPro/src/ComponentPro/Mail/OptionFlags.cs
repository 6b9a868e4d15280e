/*
 * Holds four independent boolean flags in a mutable class, each starting false and freely readable
 * and settable; Fourth's property is internal while the other three are public.
 */
namespace ComponentPro.Mail
{
	internal class OptionFlags
	{
		private bool _first = false;
		public bool First
		{
			get
			{
				return _first;
			}
			set
			{
				_first = value;
			}
		}
		private bool _second = false;
		public bool Second
		{
			get
			{
				return _second;
			}
			set
			{
				_second = value;
			}
		}
		private bool _third = false;
		public bool Third
		{
			get
			{
				return _third;
			}
			set
			{
				_third = value;
			}
		}
		private bool _fourth = false;
		internal bool Fourth
		{
			get
			{
				return _fourth;
			}
			set
			{
				_fourth = value;
			}
		}

		/// <summary>
		/// After construction every flag reads false.
		/// </summary>
		internal OptionFlags()
		{
			this.First = false;
			this.Second = false;
			this.Third = false;
			this.Fourth = false;
		}	
	}

	
}
