/*
 * Holds the state shared by all transfer threads of one Transferrer: source and destination
 * settings, flags, the thread list, and the statistics object that also carries the options.
 * TransferThreadInfoList passes pause and stop requests to each thread and polls until threads
 * settle. CheckForExceptiones gathers per-thread errors into one exception once work has ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ComponentPro.Diagnostics;
using System.Threading;

namespace ComponentPro.IO
{
    public partial class Transferrer
    {
        internal sealed class TransferGlobalInfo
        {
            public AsyncOperation AsyncOperation;
            public FileSystem SourceFileSystem;
            public string Source;
            public string OriginalSource;
            public string RelativePath;
            public bool AsyncMode;
            public bool Recursive;
            public string SearchPattern;
            public FileSystem DestinationFileSystem;
            public string RelativeDestinationPath;
            public string Destination;
            public bool ReplaceRelativePathSeparator;
            public bool EventOnDirectories;
            public bool RelativeDestinationCreated;
            public int CurrentTransferChunkSize;
            public char[] AcceptedPathSeparators;
            public bool PreserveRelativePath;
            public bool ContinueTransferOnError;
            public TransferThreadInfoList ThreadList;
            public FileSystemTransferStatistics TransferStatistics;

            /// <summary>
            /// The options have no storage of their own. TransferStatistics must be assigned before
            /// use, and replacing it also replaces the options unless they are copied across.
            /// </summary>
            public MultiFileOperationOptions Options
            {
                get
                {
                    return this.TransferStatistics.Options;
                }

                set
                {
                    this.TransferStatistics.Options = value;
                }
            }

            public TransferGlobalInfo(ITraceSource owner)
            {
                ThreadList = new TransferThreadInfoList(owner);
            }

            /// <summary>
            /// Every thread's stored exceptions go into one AggregateException; nothing is thrown
            /// when no thread has any.
            /// </summary>
            public void CheckForExceptiones()
            {
                List<Exception> allExceptions = new List<Exception>();
                for (int i = 0; i < ThreadList.Count; i++)
                {
                    TransferThreadInfo threadInfo = ThreadList[i];
                    if (threadInfo.Exceptions.Count > 0)
                    {
                        allExceptions.AddRange(threadInfo.Exceptions);
                    }
                }

                if (allExceptions.Count > 0)
                {
                    throw new AggregateException("One or more thread has ended with an error.", allExceptions.ToArray());
                }
            }

            /// <summary>
            /// The result is as long as the longer separator array, and its first entry is the
            /// destination's primary separator. With length 2, the second entry is the
            /// destination's second separator, or else the source separator that differs from it.
            /// Example: destination {'/'} and source {'\\','/'} give {'/','\\'}.
            /// </summary>
            public static char[] CalculateAcceptedSeparators(FileSystem sourceFileSystem, FileSystem destinationFileSystem)
            {
                char[] sourceSeparators = sourceFileSystem.DirectorySeparators;
                char[] destinationSeparators = destinationFileSystem.DirectorySeparators;
                int acceptedLength = Math.Max(sourceSeparators.Length, destinationSeparators.Length);
                char[] separators = new char[acceptedLength];
                char defaultSeparator = destinationSeparators[0];
                separators[0] = defaultSeparator;
                if (acceptedLength == 2)
                {
                    if (destinationSeparators.Length == 2)
                    {
                        separators[1] = destinationSeparators[1];
                    }
                    else
                    {
                        for (int i = 0; i < acceptedLength; i++)
                        {
                            if (sourceSeparators[i] != defaultSeparator)
                            {
                                separators[1] = sourceSeparators[i];
                                break;
                            }
                        }
                    }
                }
                return separators;
            }

            /// <summary>
            /// A plain List with no internal locking; RunTransferLogic locks the list itself when a
            /// thread removes itself.
            /// </summary>
            internal sealed class TransferThreadInfoList : List<TransferThreadInfo>, ITransferThreadInfoCollection
            {
                private ITraceSource _owner;
                internal TransferThreadInfoList(ITraceSource owner)
                {
                    _owner = owner;
                }

                /// <summary>
                /// Only asks each thread to enter the given state; the threads notice the request
                /// in their own loops.
                /// </summary>
                public void Suspend(TransferThreadState type)
                {
                    if (Count > 0)
                    {
                        XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", string.Format("{0} {1} thread(s)", type, Count));
                        for (int i = 0; i < Count; i++)
                        {
                            this[i].State_Suspend(type);
                        }
                    }
                }

                public void ResumeAll()
                {
                    for (int i = 0; i < Count; i++)
                    {
                        this[i].Resume();
                    }
                }

                public void PauseAll()
                {
                    Suspend(TransferThreadState.Pausing);
                }

                public void StopAll()
                {
                    Suspend(TransferThreadState.Stopping);
                }

                /// <summary>
                /// Polls every 30 ms until one full pass finds no busy thread. A thread counts as
                /// settled when Stopped or Idle, and also when Paused if waitForCompletion is
                /// false.
                /// </summary>
                public void WaitAll(bool waitForCompletion)
                {
                    XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", "Start waiting for all threads. Wait for completion: " + waitForCompletion);
                    bool waiting;
                    do
                    {
                        waiting = false;
                        for (int i = 0; i < Count; i++)
                        {
                            TransferThreadInfo threadInfo = this[i];
                            if ((threadInfo.State != TransferThreadState.Paused || waitForCompletion) && threadInfo.State != TransferThreadState.Stopped && threadInfo.State != TransferThreadState.Idle)
                            {
                                Thread.Sleep(30);
                                waiting = true;
                                break;
                            }
                        }
                    } while (waiting);

                    XTrace.WriteLine(_owner, TraceEventType.Verbose, "ThreadList", "All threads have finished. Wait for completion: " + waitForCompletion);
                }
            }
        }
    }
}
