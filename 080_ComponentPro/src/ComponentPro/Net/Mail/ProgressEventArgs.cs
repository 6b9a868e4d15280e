using System;
using ComponentPro;
using ComponentPro.Net.Mail;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{

	/// <summary>
	/// Provides data for the <see cref="BounceInspector.Progress"/> event.
	/// </summary>
	/// <seealso cref="BounceInspector.Progress"/>
	public class ProgressEventArgs : AsyncEventArgs
	{
		private readonly BounceResult _bounceResult;
		private readonly int _current;
		private readonly int _total;

		internal ProgressEventArgs(AsyncOperation operation, int current, int total, BounceResult result)
			: base(operation)
		{
			_current = current;
			_total = total;
			_bounceResult = result;
		} // constructor

		/// <summary>
		/// Gets the number of messages that have been processed so far.
		/// </summary>
		public int Current
		{
			get { return _current; }
		} // Current

		/// <summary>
		/// Gets the total number of messages to be processed.
		/// </summary>
		public int Total
		{
			get { return _total; }
		} // Total

		/// <summary>
		/// Gets the current bounce result.
		/// </summary>
		public BounceResult Result
		{
			get { return _bounceResult; }
		} // Result

		/// <summary>
		/// Gets the progress percentage.
		/// </summary>
		public float Percentage
		{
			// Guards against division by zero when Total is 0; for example, 3 of 12 gives 25.0.
			get { return (_total > 0) ? _current * 100F / _total : 0; }
		} // Percentage
	} // class ProgressEventArgs

} // namespace ComponentPro.Net.Mail
