using System;
using System.IO;
using System.Reflection;
using System.Threading;
using ComponentPro;
using ComponentPro.I18nCompatible;
using ComponentPro.Resources;
using ComponentPro.Collections;
using ComponentPro.ComponentModel;
using ComponentPro.Net;
using ComponentPro.Diagnostics;
#if MONOTOUCH
using MonoTouch.CoreFoundation;
using MonoTouch.Foundation;
using MonoTouch.CoreAnimation;
using MonoTouch.UIKit;
using MonoTouch.ObjCRuntime;
using MonoTouch.MapKit;
using MonoTouch.CoreLocation;
using MonoTouch.QuickLook;
using ComponentPro.Security.Cryptography;
#else
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using ComponentPro.Security.Cryptography;
using AlertDialog = Android.App.AlertDialog;
using Exception = System.Exception;
using Format = System.Drawing.Text.Format;
using Java.Lang;
using Thread = System.Threading.Thread;
#endif

namespace ComponentPro.Net
{
    #region const

    /// <summary>
    /// This class provides the release information of TraceRouteClient.
    /// </summary>
    internal sealed class LicInfo{
	
	    /// <summary>
	    /// The year of the release date, update along with releasing.
	    /// </summary>
	    public const int Year = 2020;
	
	    /// <summary>
	    /// The month of the release date, update along with releasing.
	    /// </summary>
	    public const int Month = 3;
	
	    /// <summary>
	    /// The day of the release date, update along with releasing.
	    /// </summary>
	    public const int Day = 19;
	
	    /// <summary>
	    /// Platform, e.g. Win, Silverlight, Xamarin.Android, Xamarin.iOS, WinCE, Win8
	    /// </summary>
	    public const string Platform = "Xamarin.iOS";
	
	    /// <summary>
	    /// Version, e.g. 4.0.2010.601
    	/// </summary>
	    public const string Version = "7.2.40.234";
	
	    /// <summary>
	    /// Product, e.g. TraceRoute
	    /// </summary>
	    public const string Product = "TraceRoute";
    }
	#endregion

    #region method====================================================
	/// <summary>
    	/// This class provides helper methods of TraceRouteClient.
    	/// </summary>
	internal class Helper
    {
        /// <summary>
        /// Truncate the value to first 16 bits.
        /// </summary>
        /// <param name="val">Value to be truncated.</param>
        /// <returns>first 16 bits of value.</returns>
        public static int ToUint16(int val)
        {
            return val & 0xFFFF;
        }

        /// <summary>
        /// Puts a 16-bit value as 2 bytes at the end of the stream.
        /// </summary>
        /// <param name="w">The destination stream.</param>
        /// <param name="val">The value to be wrote into stream.</param>
        public static void WriteUint16(BinaryWriter w, int val)
        {
            w.Write((byte)((val >> 8) & 0xFF));
            w.Write((byte)(val & 0xFF));
        }

        /// <summary>
        /// Puts a 32-bit value as 4 bytes at the end of the stream.
        /// </summary>
        /// <param name="w">The destination stream.</param>
        /// <param name="val">The value to be wrote into stream.</param>
        public static void WriteUint32(BinaryWriter w, int val)
        {
            w.Write((byte)((val >> 24) & 0xFF));
            w.Write((byte)((val >> 16) & 0xFF));
            w.Write((byte)((val >> 8) & 0xFF));
            w.Write((byte)(val & 0xFF));
        }

        /// <summary>
        /// Gets a 16-bit value from the source stream.
        /// </summary>
        /// <param name="r">The source stream.</param>
        /// <returns>The value read from stream.</returns>
        public static int ReadUint16(BinaryReader r)
        {
            return (r.ReadByte() << 8) + r.ReadByte();
        }

        /// <summary>
        /// Gets a 32-bit value from the source stream.
        /// </summary>
        /// <param name="r">The source stream.</param>
        /// <returns>The value read from stream.</returns>
        public static int ReadUint32(BinaryReader r)
        {
            return (r.ReadByte() << 24) + (r.ReadByte() << 16) + (r.ReadByte() << 8) + r.ReadByte();
        }
    }
	#endregion

	#region method in shared ref====================================================
	/// <summary>
    /// Reflected methods of IcmpClient.
    /// </summary>
    static class CONSTANT
    {
        /// <summary>
        /// The IcmpClient.Send(IcmpMessage) method.
        /// </summary>
        public static readonly MethodInfo SendInfo = typeof(IcmpClient).GetMethod("Send", new Type[] { typeof(IcmpMessage) });

        /// <summary>
        /// The parameterless IcmpClient.Receive() method.
        /// </summary>
        public static readonly MethodInfo RecieveInfo = typeof(IcmpClient).GetMethod("Receive", new Type[0]);

		/// <summary>
        /// The IcmpClient.Echo(int, EchoMessage) method.
        /// </summary>
        public static readonly MethodInfo EchoVoidInfo = typeof(IcmpClient).GetMethod("Echo", new Type[] { typeof(int), typeof(ComponentPro.Net.EchoMessage) });

        /// <summary>
        /// The IcmpClient.Echo(int) method.
        /// </summary>
        public static readonly MethodInfo EchoIntInfo = typeof(IcmpClient).GetMethod("Echo", new Type[] { typeof(int) });
    }

	/// <summary>
    /// Reflected methods of TraceRouteClient.
    /// </summary>
    static class TraceRouteConstant
    {
		/// <summary>
        /// The TraceRouteClient.Tracert(string) method.
        /// </summary>
        public static readonly MethodInfo TracertInfo = typeof(TraceRouteClient).GetMethod("Tracert", new Type[] { typeof(string) });
    }
	#endregion
}
