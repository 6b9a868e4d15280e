/*
 * Holds the state of one wait-for operation on a terminal console. It checks a user-supplied
 * ScriptEvent expression tree, wraps the tree in a ScriptEventValidator tree and records the
 * outcome in a ScriptMatch. The distinct Delay and TimeExpired millisecond values are gathered
 * into two sorted lists, so a caller can ask how long remains until the next one falls due.
 * MatchEvents evaluates the whole tree and clears prompt, line and position data when it fails.
 * MatchOperation first marks Timeout or Closed leaves as hit and then evaluates the tree.
 * ElapsedDelay and ProcessStartedAt have public setters and are read by the validators when they
 * test Delay and TimeExpired leaves.
 */
using System;
using System.Drawing;
using ComponentPro.Net.Terminal;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ComponentPro.Net
{
    partial class TerminalScript
    {
        /// <summary>
        /// One instance per wait: it owns the root validator, the match result and the timing
        /// lists, and every validator in the tree reaches Console, Prompt, ElapsedDelay,
        /// ProcessStartedAt and Match through its Context reference to this object.
        /// </summary>
        class WaitforScript
        {
            /// <summary>
            /// Client application Console
            /// </summary>
            private Console _Console;

            /// <summary>
            /// Time elapsed form the last delay event match.
            /// </summary>
            public int ElapsedDelay { get; set; }

            /// <summary>
            /// Events passed by user, this object can have inner sub events.
            /// </summary>
            public ScriptEventValidator Events { get; private set; }
           
            /// <summary>
            /// What to return when this operation evaluates.
            /// </summary>
            public ScriptMatch Match { get; private set; }

            /// <summary>
            /// Tick count when this process (for waitfor op) had been started.
            /// </summary>
            public int ProcessStartedAt { get; set; }

            /// <summary>
            /// Prompt that end each received line.
            /// </summary>
            public Regex Prompt { get; private set; }

            /// <summary>
            /// Returns true when a match occured.
            /// </summary>
            public bool Success { get { return Match.Success; } }

            /// <summary>
            /// List of all Delay events (in miliseconds) within the expression.
            /// </summary>
            private List<int> DelayEvents;
            /// <summary>
            /// List of all TimeExpired events (in miliseconds) within the expression.
            /// </summary>
            private List<int> TimeoutEvents;

            /// <summary>
            /// Validation throws a TerminalException before any validator or list is created, so a
            /// bad expression leaves no partly built object behind.
            /// </summary>
            public WaitforScript(ScriptEvent scriptEvent, Regex prompt, Console console)
            {
                // Prompt and Console must be assigned before validation, because validation reads
                // Prompt for Prompt leaves and the console width and height for position and
                // region leaves.
                this.Prompt = prompt;
                this.Console = console;
               
                ValidateExpressionArgs(scriptEvent);
                // Only the root validator is built here; its First and Second children are created
                // lazily the first time they are accessed.
                this.Events = new ScriptEventValidator(scriptEvent, this);
                this.Match = new ScriptMatch();
                DelayEvents = new List<int>();
                TimeoutEvents = new List<int>();
                // The values are collected first and sorted afterwards, so GetNextDelayEvent and
                // GetNextDelayExpiring can stop at the first value above the elapsed time.
                GenerateDelayEvents(scriptEvent);
                DelayEvents.Sort();
                TimeoutEvents.Sort();
            }

            /// <summary>
            /// Match event expression.
            /// </summary>
            public bool MatchEvents()
            {
                // And and Or evaluate both of their branches, so every leaf refreshes its own
                // match report on each call.
                bool success = Events.MatchEvents();
                Match.Success = success;

                // On failure the prompt flag, the line flag and the positions found are cleared,
                // so no data from a partly matched expression remains; IsTimeout and IsClosed are
                // not touched here.
                if (!success)
                {
                    Match.IsPrompt = false;
                    Match.IsLine = false;
                    Match.ResetPositionsFound();
                }

                return success;
            }

            /// <summary>
            /// Marks the given operation as matched and evaluates the expression.
            /// </summary>
            public bool MatchOperation(ScriptEventId operation)
            {
                // Returns false without any evaluation when no node in the tree has this Id;
                // otherwise those nodes are latched as matched first, so an Or containing Timeout
                // succeeds while an And still needs its other side.
                if (!Events.MatchOperation(operation)) return false;

                bool success = MatchEvents();
                // The flag records whether the whole expression succeeded, not merely that the
                // timeout or close happened.
                if (operation == ScriptEventId.Timeout)
                    Match.IsTimeout = success;
                else if (operation == ScriptEventId.Closed)
                    Match.IsClosed = success;

                return success;
            }

            /// <summary>
            /// Return interval time until next delay expires. Returns MaxValue when no events are waiting.
            /// </summary>
            public int GetNextDelayEvent(int elapsed)
            {
                // The list is ascending, so the first value above elapsed is the nearest pending
                // delay: delays 100 and 500 with elapsed 120 give 380, and with elapsed 500 or
                // more every delay has passed and MaxValue is returned.
                if (DelayEvents.Count == 0) return int.MaxValue;
                for (int i = 0; i < DelayEvents.Count; i++)
                {
                    if (elapsed < DelayEvents[i])
                        return DelayEvents[i] - elapsed;
                }
                return int.MaxValue;
            }

            /// <summary>
            /// Return interval time until next time limit expires. Returns MaxValue when there are no time limits.
            /// </summary>
            public int GetNextDelayExpiring(int elapsed)
            {
                // Same search over the TimeExpired limits: limits 200 and 1000 with elapsed 250
                // give 750.
                if (TimeoutEvents.Count == 0) return int.MaxValue;
                for (int i = 0; i < TimeoutEvents.Count; i++)
                {
                    if (elapsed < TimeoutEvents[i])
                        return TimeoutEvents[i] - elapsed;
                }
                // When every limit has passed, this returns the smaller of 50 and the smallest
                // limit instead of MaxValue, e.g. 30 for limits 30 and 90.
                return Math.Min(50, TimeoutEvents[0]);
            }

            internal void ReValidateExpressionArgs()
            {
                // Repeats the argument checks on the root expression against the current Prompt
                // and console size and throws the same exceptions as construction.
                ValidateExpressionArgs(Events.Data);
            }

            private void ValidateExpressionArgs(ScriptEvent scriptEvent)
            {
                // Walks the tree depth first; the first invalid leaf throws a TerminalException
                // with status UnknownError, and that ends the walk.
                switch (scriptEvent.Id)
                {
                    case ScriptEventId.And:
                    case ScriptEventId.Or:
                        ValidateExpressionArgs(scriptEvent.First);
                        ValidateExpressionArgs(scriptEvent.Second);
                        break;
                    // Not has a single operand, which is held in First.
                    case ScriptEventId.Not:
                        ValidateExpressionArgs(scriptEvent.First);
                        break;
                    case ScriptEventId.Prompt:
                        if (Prompt == null)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Cannot perform operation, please specify the Prompt property first.");
                        break;
                    case ScriptEventId.ReceivedLineContains:
                    case ScriptEventId.ConsoleChange:
                    case ScriptEventId.CurrentLineContains:
                        if (scriptEvent.Text == null || scriptEvent.Text.Length == 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
                        break;
                    case ScriptEventId.RegexReceivedLineMatch:
                        if (scriptEvent.Regex == null || scriptEvent.Regex.ToString().Length == 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError, "Regex must not be null or match empty string.");
                        break;
                    case ScriptEventId.PositionHasText:
                        // The position must be an actual cell: columns 0 to Width-1 and rows 0 to
                        // Height-1.
                        if (scriptEvent.Position.Y >= Console.Height || scriptEvent.Position.X >= Console.Width
                            || scriptEvent.Position.Y < 0 || scriptEvent.Position.X < 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError, "Position of the text is outside of bounds of terminal screen.");

                        if (scriptEvent.Text == null || scriptEvent.Text.Length == 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
                        break;
                    case ScriptEventId.Region:
                        if (scriptEvent.Position.Y >= Console.Height || scriptEvent.Position.X >= Console.Width 
                            || scriptEvent.Position.Y < 0 || scriptEvent.Position.X < 0)
                        {
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Position of the text is outside of bounds of terminal screen.");
                        }
                        // A region may end exactly at the right edge: with width 80 and X 70, a
                        // region width of 10 passes and a width of 11 throws.
                        if (scriptEvent.Position.X + scriptEvent.RegionSize.Width > Console.Width)
                        {
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Region exceeds the console width.");
                        }
                        if (scriptEvent.Position.Y + scriptEvent.RegionSize.Height > Console.Height)
                        {
                             throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Region exceeds the console height.");
                        }
                        if (scriptEvent.Text == null || scriptEvent.Text.Length == 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
                        break;
                    // Zero or negative durations are rejected, both for Delay here and for
                    // TimeExpired below.
                    case ScriptEventId.Delay:
                        if (scriptEvent.Miliseconds <= 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Delay must be greater than 0 miliseconds.");
                        break;
                    case ScriptEventId.CursorPosition:
                        if (scriptEvent.Position.Y >= Console.Height || scriptEvent.Position.X >= Console.Width
                            || scriptEvent.Position.Y < 0 || scriptEvent.Position.X < 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Position of the cursor is outside of bounds of terminal screen.");
                        break;
                    // Uses the same bounds and size checks as Region, but needs no text because
                    // only the cursor is tested.
                    case ScriptEventId.CursorInRegion:
                        if (scriptEvent.Position.Y >= Console.Height || scriptEvent.Position.X >= Console.Width
                            || scriptEvent.Position.Y < 0 || scriptEvent.Position.X < 0)
                        {
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Position of the cursor is outside of bounds of terminal screen.");
                        }
                        if (scriptEvent.Position.X + scriptEvent.RegionSize.Width > Console.Width)
                        {
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Region exceeds the console width.");
                        }
                        if (scriptEvent.Position.Y + scriptEvent.RegionSize.Height > Console.Height)
                        {
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Region exceeds the console height.");
                        }
                        break;
                    case ScriptEventId.TimeExpired:
                        if (scriptEvent.Miliseconds <= 0)
                            throw new TerminalException(TerminalExceptionStatus.UnknownError,
                                "Duration time must be greater than 0 miliseconds.");
                        break;
                    // These events take no arguments that need checking.
                    case ScriptEventId.Timeout:
                    case ScriptEventId.Line:
                    case ScriptEventId.WriteChar:
                    case ScriptEventId.Closed:
                    case ScriptEventId.AnyCharWritten:
                        break;
                    // Any Id not listed above throws NotImplementedException, so a new event kind
                    // must be added to this switch.
                    default:
                        throw new NotImplementedException(
                            string.Format("Forgotten implementation of validate for '{0}' ScriptEvent.",
                            scriptEvent.Id));
                }
            }

            /// <summary>
            /// Ids other than the composite nodes and the two timer kinds add nothing.
            /// </summary>
            private void GenerateDelayEvents(ScriptEvent scriptEvent)
            {
                switch (scriptEvent.Id)
                {
                    case ScriptEventId.And:
                    case ScriptEventId.Or:
                        GenerateDelayEvents(scriptEvent.First);
                        GenerateDelayEvents(scriptEvent.Second);
                        break;
                    case ScriptEventId.Not:
                        GenerateDelayEvents(scriptEvent.First);
                        break;
                    case ScriptEventId.Delay:
                        // The Contains check keeps each value only once, so two Delay leaves of
                        // 500 produce a single entry.
                        if (!DelayEvents.Contains(scriptEvent.Miliseconds))
                            DelayEvents.Add(scriptEvent.Miliseconds);
                        break;
                    case ScriptEventId.TimeExpired:
                        if (!TimeoutEvents.Contains(scriptEvent.Miliseconds))
                            TimeoutEvents.Add(scriptEvent.Miliseconds);
                        break;
                }
            }

            /// <summary>
            /// Client application console.
            /// </summary>
            public Console Console { get { return _Console; } private set { _Console = value; } }
        }
    }
}
