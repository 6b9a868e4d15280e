/*
 * Adds convenience overloads that start a raw-name listing asynchronously and report through the
 * ListRawNameCompleted event unless a callback is given. It also holds client settings: search
 * conditions for files treated as ASCII, the reconnection retry limit and delay that control the
 * retrying operations elsewhere in this class, the time of the last login, and a switch for path
 * normalization that lives in the shared m_features flags.
 */
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Globalization;
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net 
{
	public partial class Ftp
	{
		#region ListRawName

		#region Add AsnycCompleteEvent
		public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted;
		protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
		{
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a null reference.
			ExtendedAsyncCompletedEventHandler<string[]> eh = ListRawNameCompleted;
			if (eh != null)
			{
				eh(sender, e);
			}
		}

		public ExtendedAsyncResult<string[]> ListRawNameAsync(string path,
			SearchCondition searchCondition, object userState)
		{
			// Overloads without a callback route completion to OnListRawNameCompleted, which
			// raises the ListRawNameCompleted event.
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, userState);
		}

		public ExtendedAsyncResult<string[]> ListRawNameAsync(string path,
			SearchCondition searchCondition)
		{
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, null);
		}

		public ExtendedAsyncResult<string[]> ListRawNameAsync(
			ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
		{
			// Null path and null search condition are passed on to the full overload.
			return ListRawNameAsync(null, null, callback, userState);
		}

		public ExtendedAsyncResult<string[]> ListRawNameAsync(object userState)
		{
			return ListRawNameAsync(OnListRawNameCompleted, userState);
		}

		public ExtendedAsyncResult<string[]> ListRawNameAsync()
		{
			return ListRawNameAsync(OnListRawNameCompleted, null);
		}
		#endregion
		#endregion

		#region General
		private SearchCondition[] asciiSearchConds;

		public SearchCondition[] AsciiFileSearchConditions
		{
			get
			{
				// The array is stored and returned as given; null is accepted.
				return asciiSearchConds;
			}
			set
			{
				asciiSearchConds = value;
			}
		}

		public int ReconnectionMaxRetries
		{
			get
			{
				return reconnectionMaxRetries;
			}
			set
			{
				// Valid values are 0 to 100; 0 makes each retrying Sync operation in this class
				// call its core method once, with no reconnect attempt.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value",
						"Argument is out of range of valid values.");
				}
				reconnectionMaxRetries = value;
			}
		}

		public int ReconnectionFailureDelay
		{
			get
			{
				return reconnectionFailureDelay;
			}
			set
			{
				if (value < 0 || value > Int32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("value",
						"Argument is out of range of valid values.");
				}
				reconnectionFailureDelay = value;
			}
		}

		internal void UpdateLoginTime()
		{
			// Environment.TickCount counts milliseconds since system start and wraps to negative
			// after about 24.9 days, so time spans taken from it need wrap-aware subtraction.
			loggedTime = Environment.TickCount;
		}

		#region PathNormalization
		public bool PathNormalization
		{
			get
			{
				// True when the PathNormalization bit is set in m_features, which the constructors
				// set by default.
				return ((m_features & FileSystemFeatures.PathNormalization) != 0);
			}

			set
			{
				if (value)
				{
					m_features |= FileSystemFeatures.PathNormalization;
				}
				else
				{
					// Clearing uses the complement mask so no other feature bit is affected.
					m_features &= ~FileSystemFeatures.PathNormalization;
				}
			}
		}
		#endregion
		#endregion
	}
}
