/*
 * Declares shared pieces for the components: an interface with one read-only flag, a delegate
 * shape for calling a method by numeric id through an AsyncOperation, and a set of fixed error
 * message texts.
 */
using System;

namespace ComponentCommon {
    interface IThreadInvoker {
        bool InvokeFromCurrentThreads {
          get;
        }
    }
}
namespace ComponentCommon {
    /// <summary>
    /// Because the return type is object, callers must cast the result; params lets the call's
    /// arguments be passed inline after the method id.
    /// </summary>
    delegate object AsyncMethodInvoker(object target, System.ComponentModel.AsyncOperation asyncOperation, int methodId, params object[] args);
}
namespace ComponentCommon {
    /// <summary>
    /// These are const, so their text is copied into each calling assembly at compile time, and
    /// changing a message needs those callers rebuilt.
    /// </summary>
    static class ErrorMessages {
        public const string ArgumentOutOfRange = @"Argument is out of range of valid values.";
        /// <summary>
        /// A composite format string: string.Format(ArgumentOutOfRangeBounds, 1, 10) ends with
        /// "from 1 to 10."
        /// </summary>
        public const string ArgumentOutOfRangeBounds = @"Argument is out of range of valid values. It must be in a range from {0} to {1}.";
        public const string ArgumentEmpty = @"Argument cannot be empty.";
        public const string ObjectDisposed = @"Object was disposed.";
        public const string TimeoutExceeded = @"Timeout exceeded.";
        public const string CompactFrameworkNotSupported = @"This component does not support .NET Compact Framework. Please use assemblies compiled for .NET Compact Framework.";
        public const string XamarinIosNotSupported = @"This component does not support Xamarin iOS. Please use assemblies compiled for Xamarin iOS.";
        public const string XamarinAndroidNotSupported = @"This component does not support Xamarin Android. Please use assemblies compiled for Xamarin Android.";
        public const string CompiledForXamarinIos = @"This component has been compiled for Xamarin iOS. It can be used on non-Windows systems only.";
        public const string CompiledForXamarinAndroid = @"This component has been compiled for Xamarin Android. It can be used on non-Windows systems only.";
        public const string LocalPathNoPermission = @"Local path is not a file path or you do not have permission to access it.";
        public const string LocalPathNotExists = @"Local path is not a file path or a part of the path doesn't exists.";
        public const string LocalPathIsDirectory = @"Local path is not a file but a directory.";
    }
}
