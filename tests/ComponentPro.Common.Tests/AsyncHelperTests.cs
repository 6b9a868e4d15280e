using System;
using System.ComponentModel;
using System.Threading;
using Xunit;

namespace ComponentPro.Common.Tests
{
    public class AsyncHelperTests
    {
        sealed class Owner : IAsyncOperationOwner
        {
            public AsyncOperation CurrentOperation { get; set; }
        }

        [Fact]
        public void CompletedEventCarriesResultAndOwnerSeesItsOperation()
        {
            var owner = new Owner();
            ExtendedAsyncCompletedEventArgs<int> args = null;
            object sender = null;
            AsyncOperation seen = null;
            var done = new ManualResetEvent(false);

            var task = AsyncHelper.RunAsync<int>(owner, (s, e) => { sender = s; args = e; done.Set(); }, "state",
                (o, operation, id, a) => { seen = ((Owner)o).CurrentOperation; return id + (int)a[0]; }, 40, 2);

            Assert.True(done.WaitOne(10000));
            Assert.Equal(42, task.Result);
            Assert.Same(owner, sender);
            Assert.Equal(42, args.Result);
            Assert.Null(args.Error);
            Assert.Equal("state", args.UserState);
            Assert.NotNull(seen);
            // The handler is posted before the owner's operation is put back, so wait for that.
            Assert.True(SpinWait.SpinUntil(() => owner.CurrentOperation == null, 10000));
        }

        sealed class CountingContext : SynchronizationContext
        {
            public int Pending;
            public readonly ManualResetEvent Idle = new ManualResetEvent(false);
            public override void OperationStarted() { Interlocked.Increment(ref Pending); }
            public override void OperationCompleted() { if (Interlocked.Decrement(ref Pending) == 0) Idle.Set(); }
        }

        [Fact]
        public void RunWithoutCompletedHandlerCompletesItsOperation()
        {
            var context = new CountingContext();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                AsyncHelper.RunAsync(null, null, null, (o, operation, id, a) => null, 1);
                AsyncHelper.RunAsync<int>(null, null, null, (o, operation, id, a) => 2, 2);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            Assert.True(context.Idle.WaitOne(10000));
        }

        [Fact]
        public void CompletedEventCarriesErrorAndCancellation()
        {
            ExtendedAsyncCompletedEventArgs<string> failed = null, cancelled = null;
            var done = new CountdownEvent(2);

            var failing = AsyncHelper.RunAsync<string>(null, (s, e) => { failed = e; done.Signal(); }, null,
                (o, operation, id, a) => { throw new InvalidOperationException("boom"); }, 1);
            var cancelling = AsyncHelper.RunAsync<string>(null, (s, e) => { cancelled = e; done.Signal(); }, null,
                (o, operation, id, a) => { throw new OperationCanceledException(); }, 2);

            Assert.True(done.Wait(10000));
            Assert.Equal("boom", failed.Error.Message);
            Assert.False(failed.Cancelled);
            Assert.Null(failed.Result);
            Assert.True(failing.IsFaulted);
            Assert.True(cancelled.Cancelled);
            Assert.True(cancelling.IsCanceled);
        }
    }
}
