using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.IO
{
    public abstract partial class FileSystem
    {
        private AsyncOperation currentOperation;

        AsyncOperation IAsyncOperationOwner.CurrentOperation
        {
            get { return currentOperation; }
            set { currentOperation = value; }
        }

        /// <summary>
        /// Creates a symbolic link. File systems without symbolic links keep this default, which throws.
        /// </summary>
        protected internal virtual void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("{0} does not support symbolic links.", GetType().Name));
        }

        /// <summary>
        /// Resolves a symbolic link. File systems without symbolic links keep this default, which throws.
        /// </summary>
        protected internal virtual string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("{0} does not support symbolic links.", GetType().Name));
        }

        /// <summary>
        /// Creates a symbolic link at <paramref name="path"/> that points to <paramref name="target"/>.
        /// </summary>
        public void CreateSymlink(string path, string target)
        {
            ValidatePath(path, "path");
            CreateSymlinkSync(path, target, null);
        }

        /// <summary>
        /// Returns the target of the symbolic link at <paramref name="path"/>.
        /// </summary>
        public string ResolveSymlink(string path)
        {
            ValidatePath(path, "path");
            return ResolveSymlinkSync(path, null);
        }

        /// <summary>Occurs when an asynchronous CreateSymlink operation completes.</summary>
        public event AsyncCompletedEventHandler CreateSymlinkCompleted;

        /// <summary>Occurs when an asynchronous ResolveSymlink operation completes.</summary>
        public event ExtendedAsyncCompletedEventHandler<string> ResolveSymlinkCompleted;

        private void OnCreateSymlinkCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var handler = CreateSymlinkCompleted;
            if (handler != null)
                handler(sender, e);
        }

        private void OnResolveSymlinkCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            var handler = ResolveSymlinkCompleted;
            if (handler != null)
                handler(sender, e);
        }

        private static object InvokeSymlinkMethod(object owner, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            FileSystem fileSystem = (FileSystem)owner;
            if (methodId == 0)
            {
                fileSystem.CreateSymlinkSync((string)args[0], (string)args[1], asyncOp);
                return null;
            }
            return fileSystem.ResolveSymlinkSync((string)args[0], asyncOp);
        }

        /// <summary>Starts an asynchronous CreateSymlink operation.</summary>
        public Task CreateSymlinkAsync(string path, string target, AsyncCompletedEventHandler callback, object userState = null)
        {
            ValidatePath(path, "path");
            return AsyncHelper.RunAsync(this, callback, userState, InvokeSymlinkMethod, 0, path, target);
        }

        /// <summary>Starts an asynchronous CreateSymlink operation.</summary>
        public Task CreateSymlinkAsync(string path, string target, object userState = null)
        {
            return CreateSymlinkAsync(path, target, OnCreateSymlinkCompleted, userState);
        }

        /// <summary>Starts an asynchronous ResolveSymlink operation.</summary>
        public Task<string> ResolveSymlinkAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            ValidatePath(path, "path");
            return AsyncHelper.RunAsync<string>(this, callback, userState, InvokeSymlinkMethod, 1, path);
        }

        /// <summary>Starts an asynchronous ResolveSymlink operation.</summary>
        public Task<string> ResolveSymlinkAsync(string path, object userState = null)
        {
            return ResolveSymlinkAsync(path, OnResolveSymlinkCompleted, userState);
        }
    }
}
