/*
 * Adds message-level IMAP operations to the client: flag changes, delete and undelete marks,
 * purge, a bool-returning update check, and downloads of whole messages, headers and parts. Each
 * public synchronous method checks its arguments and then calls a matching Core method. Each
 * asynchronous variant repeats those checks on the caller's thread, then hands
 * AsyncHelper.RunAsync an operation code and an argument array, which InvokeAsyncMethod later
 * unpacks. Flag, delete and undelete all share code 17, purge uses 4, and the update check uses 5.
 * Each completion event keeps its subscribers in a private delegate field, and overloads without a
 * callback raise that event through a protected On...Completed method.
 */
using global::ComponentPro;
using global::System;
using global::System.Collections;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.IO;
using global::System.Security.Cryptography.X509Certificates;
using global::System.Text;
using global::System.Threading.Tasks;
using global::System.Threading;
using global::ComponentPro.IO;
using global::ComponentPro.Net;
using global::ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	public partial class Imap
	{
		/// <summary>
		/// Passes OnSendCommandCompleted as the completion callback and a null user state to the
		/// four-argument overload, so a caller using this short form is notified only through that
		/// handler.
		/// </summary>
		public Task SendCommandAsync(string command, object[] parameters)
		{
			return this.SendCommandAsync(command, parameters, new AsyncCompletedEventHandler(this.OnSendCommandCompleted), null);
		}
		/// <summary>
		/// The subscriber list is stored in boolCompletedHandler1. Both accessors change it with a
		/// lock-free compare-and-swap loop instead of a lock, so subscribing and unsubscribing from
		/// several threads at once cannot lose a handler.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous CheckForUpdatesAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<bool> CheckForUpdatesCompleted
		{
			// The loop takes a snapshot of the field and builds the combined delegate.
			// CompareExchange stores the new delegate only if the field still equals the snapshot.
			// If another thread changed the field first, CompareExchange returns the newer value,
			// which differs from handler2, so the loop retries with it.
			add
			{
				ExtendedAsyncCompletedEventHandler<bool> handler2;
				ExtendedAsyncCompletedEventHandler<bool> checkForUpdatesCompleted = this.boolCompletedHandler1;
				do
				{
					handler2 = checkForUpdatesCompleted;
					ExtendedAsyncCompletedEventHandler<bool> handler3 = (ExtendedAsyncCompletedEventHandler<bool>) Delegate.Combine(handler2, value);
					checkForUpdatesCompleted = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<bool>>(ref this.boolCompletedHandler1, handler3, handler2);
				}
				while (checkForUpdatesCompleted != handler2);
			}
			// This is the same retry loop with Delegate.Remove. Removing a handler that was never
			// added leaves the list unchanged, and removing the last handler leaves the field
			// null.
			remove
			{
				ExtendedAsyncCompletedEventHandler<bool> handler2;
				ExtendedAsyncCompletedEventHandler<bool> checkForUpdatesCompleted = this.boolCompletedHandler1;
				do
				{
					handler2 = checkForUpdatesCompleted;
					ExtendedAsyncCompletedEventHandler<bool> handler3 = (ExtendedAsyncCompletedEventHandler<bool>) Delegate.Remove(handler2, value);
					checkForUpdatesCompleted = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<bool>>(ref this.boolCompletedHandler1, handler3, handler2);
				}
				while (checkForUpdatesCompleted != handler2);
			}
		}
		/// <summary>
		/// The field is read once into a local. An unsubscribe on another thread between the null
		/// check and the call therefore cannot make the call hit a null delegate.
		/// </summary>
		protected virtual void OnCheckForUpdatesCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e)
		{
			ExtendedAsyncCompletedEventHandler<bool> checkForUpdatesCompleted = this.boolCompletedHandler1;
			if (checkForUpdatesCompleted != null)
			{
				checkForUpdatesCompleted(sender, e);
			}
		}
		/// <summary>
		/// A duration below 1 throws here, before anything is queued, so for example 0 or -5 fail
		/// synchronously. Operation code 5 and the boxed duration are handed to RunAsync, and the
		/// callback later receives the bool result.
		/// </summary>
		public Task<bool> CheckForUpdatesAsync(int duration, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
		{
			if (duration < 1)
			{
				throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");
			}
			return AsyncHelper.RunAsync<bool>(this, callback, userState, InvokeAsyncMethod, 5, new object[] { duration });
		}
		/// <summary>
		/// Supplying OnCheckForUpdatesCompleted as the callback is what makes these shorter
		/// overloads raise the CheckForUpdatesCompleted event.
		/// </summary>
		public Task<bool> CheckForUpdatesAsync(int duration, object userState)
		{
			return this.CheckForUpdatesAsync(duration, new ExtendedAsyncCompletedEventHandler<bool>(this.OnCheckForUpdatesCompleted), userState);
		}
		public Task<bool> CheckForUpdatesAsync(int duration)
		{
			return this.CheckForUpdatesAsync(duration, new ExtendedAsyncCompletedEventHandler<bool>(this.OnCheckForUpdatesCompleted), null);
		}
		/// <summary>
		/// This overload has no duration parameter and passes 1 straight into the argument array.
		/// That skips the range check, since 1 is the smallest accepted value.
		/// </summary>
		public Task<bool> CheckForUpdatesAsync(ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
		{
			return AsyncHelper.RunAsync<bool>(this, callback, userState, InvokeAsyncMethod, 5, new object[] { 1 });
		}
		public Task<bool> CheckForUpdatesAsync(object userState)
		{
			return this.CheckForUpdatesAsync(new ExtendedAsyncCompletedEventHandler<bool>(this.OnCheckForUpdatesCompleted), userState);
		}
		public Task<bool> CheckForUpdatesAsync()
		{
			return this.CheckForUpdatesAsync(new ExtendedAsyncCompletedEventHandler<bool>(this.OnCheckForUpdatesCompleted), null);
		}
		public void Purge(ImapMessageSet messageSet)
		{
			// A null set or the all-messages set skips both checks and goes straight to
			// DeleteMessageCore. Only a partial set must be UID-based and needs server UIDPLUS
			// support.
			if ((messageSet != null) && !messageSet.IsAllMessages)
			{
				// Once the null and all-messages cases are excluded, a set built from sequence
				// numbers fails here, whatever the server supports.
				if (!messageSet.IsUniqueIdSet)
				{
					throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
				}
				// Both serverFeatures and _enabledFeatures must include UidPlus for this check to pass, so a feature
				// cleared in either one blocks UID-based purging.
				if ((serverFeatures & _enabledFeatures & ImapFeatures.UniqueIdPlus) == 0)
				{
					throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
				}
			}
			// A null messageSet reaches DeleteMessageCore unchanged, because neither check above
			// runs for it.
			this.DeleteMessageCore(messageSet);
		}
		/// <summary>
		/// ImapMessageSet.AllMessages satisfies IsAllMessages, so this call skips both the
		/// unique-ID and the UIDPLUS checks in the overload it calls.
		/// </summary>
		public void Purge()
		{
			this.Purge(ImapMessageSet.AllMessages);
		}
		/// <summary>
		/// The checks run in a fixed order: the null set, then the Recent flag, then keywords. For
		/// example, a call with flags Seen|Recent and a malformed keyword throws about the flags,
		/// and the keywords are never examined.
		/// </summary>
		public void Flag(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			// This is a bitwise test, so Recent is rejected even when it is combined with other
			// flags such as Seen or Deleted.
			if ((flags & ImapMessageFlags.Recent) != 0)
			{
				throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
			}
			// The keyword-free overloads below pass null here. Whatever ValidateKeyword does with
			// null decides whether they succeed.
			ImapUtil.ValidateKeyword(keywords);
			this.FlagMessageCore(messageSet, modifier, flags, keywords);
		}
		public void Flag(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			this.Flag(messageSet, modifier, flags, (string[])null);
		}
		/// <summary>
		/// These convenience overloads wrap a single message sequence index or unique ID in a
		/// one-element set and pass null keywords, so they pass through the same validation as the
		/// set-based overload.
		/// </summary>
		public void Flag(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			this.Flag(ImapMessageSet.FromSingle(messageInboxIndex), modifier, flags, (string[])null);
		}
		public void Flag(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			this.Flag(ImapMessageSet.FromSingle(uniqueId), modifier, flags, (string[])null);
		}
		public void Flag(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords)
		{
			this.Flag(ImapMessageSet.FromSingle(messageInboxIndex), modifier, flags, keywords);
		}
		public void Flag(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, params string[] keywords)
		{
			this.Flag(ImapMessageSet.FromSingle(uniqueId), modifier, flags, keywords);
		}
		public void DeleteMessage(ImapMessageSet messageSet)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			// This calls FlagMessageCore directly, bypassing Flag's Recent and keyword checks, since
			// the flag and keywords are fixed here.
			this.FlagMessageCore(messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
		}
		/// <summary>
		/// There is no null check on a set here because the set comes from FromSingle rather than
		/// from the caller. These single-message overloads also call FlagMessageCore directly, like
		/// the set-based DeleteMessage.
		/// </summary>
		public void DeleteMessage(int messageInboxIndex)
		{
			this.FlagMessageCore(ImapMessageSet.FromSingle(messageInboxIndex), ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
		}
		public void DeleteMessage(string uniqueId)
		{
			this.FlagMessageCore(ImapMessageSet.FromSingle(uniqueId), ImapFlagModifier.Add, ImapMessageFlags.Deleted, null);
		}
		/// <summary>
		/// Undeleting uses the Remove modifier on the same Deleted flag that DeleteMessage adds.
		/// The Recent and keyword checks in Flag are skipped for these fixed values.
		/// </summary>
		public void UndeleteMessage(int messageInboxIndex)
		{
			this.FlagMessageCore(ImapMessageSet.FromSingle(messageInboxIndex), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
		}
		public void UndeleteMessage(string uniqueId)
		{
			this.FlagMessageCore(ImapMessageSet.FromSingle(uniqueId), ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
		}
		/// <summary>
		/// The no-argument form targets ImapMessageSet.All, which is a different member from the
		/// AllMessages used by Purge.
		/// </summary>
		public void UndeleteMessage()
		{
			this.FlagMessageCore(ImapMessageSet.All, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
		}
		public void UndeleteMessage(ImapMessageSet messageSet)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			this.FlagMessageCore(messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null);
		}

		/// <summary>
		/// The handlers are stored in asyncCompletedHandler4 and updated with the same
		/// compare-and-swap loop as CheckForUpdatesCompleted.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous PurgeAsync operation completes.")]
		public event AsyncCompletedEventHandler PurgeCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler purgeCompleted = this.asyncCompletedHandler4;
				do
				{
					handler2 = purgeCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Combine(handler2, value);
					purgeCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler4, handler3, handler2);
				}
				while (purgeCompleted != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler purgeCompleted = this.asyncCompletedHandler4;
				do
				{
					handler2 = purgeCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Remove(handler2, value);
					purgeCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler4, handler3, handler2);
				}
				while (purgeCompleted != handler2);
			}
		}
		/// <summary>
		/// This raises PurgeCompleted from a local copy of the field, for the same thread-safety
		/// reason as OnCheckForUpdatesCompleted.
		/// </summary>
		protected virtual void OnPurgeCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler purgeCompleted = this.asyncCompletedHandler4;
			if (purgeCompleted != null)
			{
				purgeCompleted(sender, e);
			}
		}
		/// <summary>
		/// This repeats Purge's rules so that an invalid set throws on the caller's thread instead
		/// of inside the queued work. Any change to Purge's checks must be mirrored here. A null
		/// set passes both checks and is stored in the argument array as null for operation 4.
		/// </summary>
		public Task PurgeAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, object userState)
		{
			if ((messageSet != null) && !messageSet.IsAllMessages)
			{
				if (!messageSet.IsUniqueIdSet)
				{
					throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
				}
				if ((serverFeatures & _enabledFeatures & ImapFeatures.UniqueIdPlus) == 0)
				{
					throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
				}
			}
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 4, new object[] { messageSet });
		}
		public Task PurgeAsync(ImapMessageSet messageSet, object userState)
		{
			return this.PurgeAsync(messageSet, new AsyncCompletedEventHandler(this.OnPurgeCompleted), userState);
		}
		public Task PurgeAsync(ImapMessageSet messageSet)
		{
			return this.PurgeAsync(messageSet, new AsyncCompletedEventHandler(this.OnPurgeCompleted), null);
		}
		/// <summary>
		/// This overload defaults to AllMessages, so a purge without a message set never needs the
		/// UIDPLUS extension.
		/// </summary>
		public Task PurgeAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return this.PurgeAsync(ImapMessageSet.AllMessages, callback, userState);
		}
		public Task PurgeAsync(object userState)
		{
			return this.PurgeAsync(ImapMessageSet.AllMessages, new AsyncCompletedEventHandler(this.OnPurgeCompleted), userState);
		}
		public Task PurgeAsync()
		{
			return this.PurgeAsync(ImapMessageSet.AllMessages, new AsyncCompletedEventHandler(this.OnPurgeCompleted), null);
		}
		/// <summary>
		/// The handlers are stored in asyncCompletedHandler5, with the same lock-free add and
		/// remove loop.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous FlagAsync operation completes.")]
		public event AsyncCompletedEventHandler FlagCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler flagCompleted = this.asyncCompletedHandler5;
				do
				{
					handler2 = flagCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Combine(handler2, value);
					flagCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler5, handler3, handler2);
				}
				while (flagCompleted != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler flagCompleted = this.asyncCompletedHandler5;
				do
				{
					handler2 = flagCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Remove(handler2, value);
					flagCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler5, handler3, handler2);
				}
				while (flagCompleted != handler2);
			}
		}
		/// <summary>
		/// This raises FlagCompleted. The FlagAsync overloads that take no callback route their
		/// completion through this method.
		/// </summary>
		protected virtual void OnFlagCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler flagCompleted = this.asyncCompletedHandler5;
			if (flagCompleted != null)
			{
				flagCompleted(sender, e);
			}
		}
		/// <summary>
		/// The validation matches the synchronous Flag method, so the same inputs are rejected in
		/// both paths.
		/// </summary>
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, AsyncCompletedEventHandler callback, object userState)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			if ((flags & ImapMessageFlags.Recent) != 0)
			{
				throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
			}
			ImapUtil.ValidateKeyword(keywords);
			// The argument order is messageSet, modifier, flags, keywords. DeleteMessageAsync and
			// UndeleteMessageAsync build arrays for the same code 17 in that order, so all three
			// must change together.
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 17, new object[] { messageSet, modifier, flags, keywords });
		}
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return this.FlagAsync(messageSet, modifier, flags, keywords, new AsyncCompletedEventHandler(this.OnFlagCompleted), userState);
		}
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, string[] keywords)
		{
			return this.FlagAsync(messageSet, modifier, flags, keywords, new AsyncCompletedEventHandler(this.OnFlagCompleted), null);
		}
		/// <summary>
		/// The overloads without a keywords parameter pass null keywords into the full overload,
		/// which still runs ValidateKeyword on that null.
		/// </summary>
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState)
		{
			return this.FlagAsync(messageSet, modifier, flags, null, callback, userState);
		}
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags, object userState)
		{
			return this.FlagAsync(messageSet, modifier, flags, null, new AsyncCompletedEventHandler(this.OnFlagCompleted), userState);
		}
		public Task FlagAsync(ImapMessageSet messageSet, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			return this.FlagAsync(messageSet, modifier, flags, null, new AsyncCompletedEventHandler(this.OnFlagCompleted), null);
		}
		/// <summary>
		/// The index and unique-ID overloads build a one-element set with FromSingle. They then go
		/// through the full overload, so a message with the Recent flag is still rejected.
		/// </summary>
		public Task FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState)
		{
			return this.FlagAsync(ImapMessageSet.FromSingle(messageInboxIndex), modifier, flags, null, callback, userState);
		}
		public Task FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags, object userState)
		{
			return this.FlagAsync(messageInboxIndex, modifier, flags, new AsyncCompletedEventHandler(this.OnFlagCompleted), userState);
		}
		public Task FlagAsync(int messageInboxIndex, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			return this.FlagAsync(messageInboxIndex, modifier, flags, new AsyncCompletedEventHandler(this.OnFlagCompleted), null);
		}
		public Task FlagAsync(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, AsyncCompletedEventHandler callback, object userState)
		{
			return this.FlagAsync(ImapMessageSet.FromSingle(uniqueId), modifier, flags, null, callback, userState);
		}
		public Task FlagAsync(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags, object userState)
		{
			return this.FlagAsync(uniqueId, modifier, flags, new AsyncCompletedEventHandler(this.OnFlagCompleted), userState);
		}
		public Task FlagAsync(string uniqueId, ImapFlagModifier modifier, ImapMessageFlags flags)
		{
			return this.FlagAsync(uniqueId, modifier, flags, new AsyncCompletedEventHandler(this.OnFlagCompleted), null);
		}

		/// <summary>
		/// The handlers are stored in asyncCompletedHandler6. The event is separate from
		/// FlagCompleted even though deletion runs as operation 17.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous DeleteMessageAsync operation completes.")]
		public event AsyncCompletedEventHandler DeleteMessageCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler deleteMessageCompleted = this.asyncCompletedHandler6;
				do
				{
					handler2 = deleteMessageCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Combine(handler2, value);
					deleteMessageCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler6, handler3, handler2);
				}
				while (deleteMessageCompleted != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler deleteMessageCompleted = this.asyncCompletedHandler6;
				do
				{
					handler2 = deleteMessageCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Remove(handler2, value);
					deleteMessageCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler6, handler3, handler2);
				}
				while (deleteMessageCompleted != handler2);
			}
		}
		/// <summary>
		/// This raises DeleteMessageCompleted. The DeleteMessageAsync overloads that take no
		/// callback pass this method, so their completion does not raise FlagCompleted.
		/// </summary>
		protected virtual void OnDeleteMessageCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler deleteMessageCompleted = this.asyncCompletedHandler6;
			if (deleteMessageCompleted != null)
			{
				deleteMessageCompleted(sender, e);
			}
		}
		/// <summary>
		/// This queues operation 17 with Add, Deleted and null keywords, which is equivalent to a
		/// FlagAsync call. It skips the Recent and keyword checks because those values are fixed.
		/// </summary>
		public Task DeleteMessageAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, object userState)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 17, new object[] { messageSet, ImapFlagModifier.Add, ImapMessageFlags.Deleted, null });
		}
		public Task DeleteMessageAsync(ImapMessageSet messageSet, object userState)
		{
			return this.DeleteMessageAsync(messageSet, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), userState);
		}
		public Task DeleteMessageAsync(ImapMessageSet messageSet)
		{
			return this.DeleteMessageAsync(messageSet, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), null);
		}
		/// <summary>
		/// The unique-ID and index forms build a set with FromSingle and then reach the null check
		/// in the set-based overload.
		/// </summary>
		public Task DeleteMessageAsync(string uniqueId, AsyncCompletedEventHandler callback, object userState)
		{
			return this.DeleteMessageAsync(ImapMessageSet.FromSingle(uniqueId), callback, userState);
		}
		public Task DeleteMessageAsync(string uniqueId, object userState)
		{
			return this.DeleteMessageAsync(uniqueId, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), userState);
		}
		public Task DeleteMessageAsync(string uniqueId)
		{
			return this.DeleteMessageAsync(uniqueId, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), null);
		}
		public Task DeleteMessageAsync(int messageInboxIndex, AsyncCompletedEventHandler callback, object userState)
		{
			return this.DeleteMessageAsync(ImapMessageSet.FromSingle(messageInboxIndex), callback, userState);
		}
		public Task DeleteMessageAsync(int messageInboxIndex, object userState)
		{
			return this.DeleteMessageAsync(messageInboxIndex, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), userState);
		}
		public Task DeleteMessageAsync(int messageInboxIndex)
		{
			return this.DeleteMessageAsync(messageInboxIndex, new AsyncCompletedEventHandler(this.OnDeleteMessageCompleted), null);
		}
		/// <summary>
		/// The handlers are stored in asyncCompletedHandler7, with the same compare-and-swap
		/// subscription loop.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous UndeleteMessageAsync operation completes.")]
		public event AsyncCompletedEventHandler UndeleteMessageCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler undeleteMessageCompleted = this.asyncCompletedHandler7;
				do
				{
					handler2 = undeleteMessageCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Combine(handler2, value);
					undeleteMessageCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler7, handler3, handler2);
				}
				while (undeleteMessageCompleted != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				AsyncCompletedEventHandler undeleteMessageCompleted = this.asyncCompletedHandler7;
				do
				{
					handler2 = undeleteMessageCompleted;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler) Delegate.Remove(handler2, value);
					undeleteMessageCompleted = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.asyncCompletedHandler7, handler3, handler2);
				}
				while (undeleteMessageCompleted != handler2);
			}
		}
		protected virtual void OnUndeleteMessageCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler undeleteMessageCompleted = this.asyncCompletedHandler7;
			if (undeleteMessageCompleted != null)
			{
				undeleteMessageCompleted(sender, e);
			}
		}
		/// <summary>
		/// This is the mirror of DeleteMessageAsync. It uses the same operation 17 and the same
		/// array layout, but with Remove instead of Add.
		/// </summary>
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, AsyncCompletedEventHandler callback, object userState)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 17, new object[] { messageSet, ImapFlagModifier.Remove, ImapMessageFlags.Deleted, null });
		}
		public Task UndeleteMessageAsync(ImapMessageSet messageSet, object userState)
		{
			return this.UndeleteMessageAsync(messageSet, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), userState);
		}
		public Task UndeleteMessageAsync(ImapMessageSet messageSet)
		{
			return this.UndeleteMessageAsync(messageSet, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), null);
		}
		public Task UndeleteMessageAsync(string uniqueId, AsyncCompletedEventHandler callback, object userState)
		{
			return this.UndeleteMessageAsync(ImapMessageSet.FromSingle(uniqueId), callback, userState);
		}
		public Task UndeleteMessageAsync(string uniqueId, object userState)
		{
			return this.UndeleteMessageAsync(uniqueId, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), userState);
		}
		public Task UndeleteMessageAsync(string uniqueId)
		{
			return this.UndeleteMessageAsync(uniqueId, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), null);
		}
		public Task UndeleteMessageAsync(int messageInboxIndex, AsyncCompletedEventHandler callback, object userState)
		{
			return this.UndeleteMessageAsync(ImapMessageSet.FromSingle(messageInboxIndex), callback, userState);
		}
		public Task UndeleteMessageAsync(int messageInboxIndex, object userState)
		{
			return this.UndeleteMessageAsync(messageInboxIndex, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), userState);
		}
		public Task UndeleteMessageAsync(int messageInboxIndex)
		{
			return this.UndeleteMessageAsync(messageInboxIndex, new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), null);
		}
		/// <summary>
		/// The overloads without a message set target ImapMessageSet.All, matching the synchronous
		/// UndeleteMessage().
		/// </summary>
		public Task UndeleteMessageAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return this.UndeleteMessageAsync(ImapMessageSet.All, callback, userState);
		}
		public Task UndeleteMessageAsync(object userState)
		{
			return this.UndeleteMessageAsync(new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), userState);
		}
		public Task UndeleteMessageAsync()
		{
			return this.UndeleteMessageAsync(new AsyncCompletedEventHandler(this.OnUndeleteMessageCompleted), null);
		}

		/// <summary>
		/// The checks run in order: a null stream, then a stream that cannot be written, then a
		/// negative remoteOffset. For example, a read-only stream with offset -1 reports the stream
		/// problem first. The long result comes from DownloadMessageCore.
		/// </summary>
		public long DownloadMessage(int messageInboxIndex, Stream output, long remoteOffset, int length)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			// Only a negative offset is rejected. A length of any value is passed through
			// unchecked to DownloadMessageCore.
			if (remoteOffset < 0L)
			{
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			return this.DownloadMessageCore(messageInboxIndex, output, remoteOffset, length);
		}

		public long DownloadMessage(string uniqueId, Stream output, long remoteOffset, int length)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			if (remoteOffset < 0L)
			{
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			return this.DownloadMessageCore(uniqueId, output, remoteOffset, length);
		}
		/// <summary>
		/// The whole-message overloads pass -1 for offset and length. The ranged overloads can
		/// never send that offset, because they reject any negative remoteOffset.
		/// </summary>
		public long DownloadMessage(int messageInboxIndex, Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			return this.DownloadMessageCore(messageInboxIndex, output, -1L, -1);
		}
		public long DownloadMessage(string uniqueId, Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			return this.DownloadMessageCore(uniqueId, output, -1L, -1);
		}
		/// <summary>
		/// A file name that is null or empty is rejected here. Other problems with the path are
		/// left to DownloadMessageCore. The checks run in order: fileName, then remoteOffset, then
		/// the message identifier.
		/// </summary>
		public long DownloadMessage(int messageInboxIndex, string fileName, long remoteOffset, int length)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0L)
			{
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// The file overloads validate the message identifier before DownloadMessageCore
			// runs. The stream overloads do not, and leave that to the internal call.
			ImapMessageSet.Validate(messageInboxIndex);
			return this.DownloadMessageCore(messageInboxIndex, fileName, remoteOffset, length);
		}

		public long DownloadMessage(string uniqueId, string fileName, long remoteOffset, int length)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			if (remoteOffset < 0L)
			{
				throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			ImapMessageSet.Validate(uniqueId);
			return this.DownloadMessageCore(uniqueId, fileName, remoteOffset, length);
		}

		/// <summary>
		/// These whole-message file overloads skip the offset check and pass -1 for both offset and
		/// length, as the stream variants do.
		/// </summary>
		public long DownloadMessage(int messageInboxIndex, string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(messageInboxIndex);
			return this.DownloadMessageCore(messageInboxIndex, fileName, -1L, -1);
		}
		public long DownloadMessage(string uniqueId, string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			}
			ImapMessageSet.Validate(uniqueId);
			return this.DownloadMessageCore(uniqueId, fileName, -1L, -1);
		}

		/// <summary>
		/// These are private helpers with no argument checks. They wrap the result of
		/// FetchMessageData, called with FlagBit29 and -1 for offset and length, in a
		/// MessageDataStream for the whole message.
		/// </summary>
		private MessageDataStream DownloadMessageStream(int message)
		{
			return new MessageDataStream(this.FetchMessageData(message, FlagBit29, -1L, -1));
		}
		private MessageDataStream DownloadMessageStream(string uid)
		{
			return new MessageDataStream(this.FetchMessageData(uid, FlagBit29, -1L, -1));
		}

		/// <summary>
		/// Neither DownloadMailMessage overload checks anything here; the identifier goes straight
		/// to GetMailMessageCore.
		/// </summary>
		public MailMessage DownloadMailMessage(int messageInboxIndex)
		{
			return this.GetMailMessageCore(messageInboxIndex);
		}
		public MailMessage DownloadMailMessage(string uniqueId)
		{
			return this.GetMailMessageCore(uniqueId);
		}

		/// <summary>
		/// The header downloads apply the same null and writability checks as the message
		/// downloads. The identifier is not validated here and is passed on unchanged.
		/// </summary>
		public long DownloadMessageHeaders(int messageInboxIndex, Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			return this.DownloadMessageHeadersCore(messageInboxIndex, output);
		}

		public long DownloadMessageHeaders(string uniqueId, Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (!output.CanWrite)
			{
				throw new IOException("Stream is not writable.");
			}
			return this.DownloadMessageHeadersCore(uniqueId, output);
		}

		public byte[] DownloadMessagePart(int messageInboxIndex, string partId)
		{
			// Null and false are fixed arguments to DownloadMessagePartCore, and the whole
			// part is returned in memory as a byte array.
			return this.DownloadMessagePartCore(ImapMessageSet.FromSingle(messageInboxIndex), partId, null, false);
		}
		/// <summary>
		/// This is the unique-ID counterpart of the overload above. The identifier is turned into a
		/// one-element set, and partId is passed unchecked.
		/// </summary>
		public byte[] DownloadMessagePart(string uniqueId, string partId)
		{
			return this.DownloadMessagePartCore(ImapMessageSet.FromSingle(uniqueId), partId, null, false);
		}
	}
}
