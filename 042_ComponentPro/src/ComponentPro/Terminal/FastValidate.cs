using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Terminal {
	internal class FastValidate {

		// references to values that won't change (and if they will we should create new instances
		/// <summary>
		/// Screen that is read for text.
		/// </summary>
		private TerminalScreen screen;

		/// <summary>
		/// Previous number of ticks.
		/// </summary>
		private int previousTicks;

		/// <summary>
		/// Predicate of the first event.
		/// </summary>
		private ScriptPredicate predicate;

		/// <summary>
		/// Match if we already got one.
		/// </summary>
		private ScriptMatch currentMatch;

		/// <summary>
		/// Timer tick of a moment when the channel has been opened. Used to check While events
		/// for expiration.
		/// </summary>
		private int ticksOpenedChannel;

		private Regex prompt;

		/// <summary>
		/// A sorted list of all 'Now' delays that are later checked whether they're due or not.
		/// </summary>
		private List<int> nowDelays;

		/// <summary>
		/// A sorted list of all 'While' delays that are later checked whether they're due or not.
		/// </summary>
		private List<int> whileDelays;


		/// <summary>
		/// Initializes a new instance of the <see cref="ComponentPro.Terminal.FastValidate"/> class.
		/// </summary>
		/// <param name="result">Hosting predicate.</param>
		/// <param name="p">Prompt.</param>
		/// <param name="screen">Terminal screen.</param>
		public FastValidate(ScriptEvent result, Regex p, TerminalScreen screen) {
			Prompt = p;
			Screen = screen;

			// just analyzes the expression (e.g. no actions, no weird stuff)
			Validate(result);

			Predicate = new ScriptPredicate(result, this);

			/* CAREFUL: empty object for atomic refs */
			CurrentMatch = new ScriptMatch();

			nowDelays = new List<int>();
			whileDelays = new List<int>();

			// Delays are collected without duplicates and then sorted, so the scans below can
			// return the first larger value.
			ProcessNowWhile(result);
			nowDelays.Sort();
			whileDelays.Sort();
		}

		/// <summary>
		/// Computes when the next While event is due.
		/// </summary>
		/// <returns>Time in ms until the next evaluation loop is scheduled.</returns>
		public int GetDueTime(int evaluateInMs) {
			/* none to evaluate currently, we'll need to sleep indefinitely */
			if (whileDelays.Count == 0) {
				// int.MaxValue means that no While_Live event needs waking.
				return int.MaxValue;
			}

			for (int i = 0; i < whileDelays.Count; i++) {
				// Returns the time left until the first delay later than evaluateInMs, e.g. delays
				// {100, 500} at 120 give 380.
				if (evaluateInMs < whileDelays[i]) {
					return whileDelays[i] - evaluateInMs;
				}
			}

			/* service while at least every 50ms or less */
			return Math.Min(50, whileDelays[0]);
		}

		/* check whether this FastValidate completes operation then (e.g. notify ScriptMatch's properties that sth has happened like Line == true) */
		// called from Terminal loop
		public bool Evaluate() {
			bool valid = Predicate.Evaluate();

			CurrentMatch.Success = valid;

			/* clean match if terminal didn't evaluate success with IsMatch becuase all properties contain state of last predicate having occurred
			 * and not of the failed one */
			if (valid == false) {
				// On failure the prompt and line flags and operation matches are reset, so they
				// describe only the last successful evaluation.
				CurrentMatch.IsPrompt = false;
				CurrentMatch.IsLine = false;

				CurrentMatch.ClearOperationMatches();
			}

			return valid;
		}

		public bool WakeUpEvent(ScriptEventType type) {
			// When no node in the tree has this type, nothing is evaluated and false is returned.
			if (Predicate.WakeUpEvent(type) == false) {
				return false;
			}

			bool result = Evaluate();

			// whether this was timed-out (or closed)
			switch (type) {
				case ScriptEventType.None: // timeout
					// The timeout and closed flags hold the evaluation result, not just the fact
					// that the wake-up happened.
					CurrentMatch.IsTimeout = result;
					break;

				case ScriptEventType.ConnectionClosed:
					CurrentMatch.IsClosed = result;
					break;
			}

			return result;
		}

		/// <summary>
		/// Returns the time remaining until the nearest 'Now' delay that is greater than 'delay' parameter.
		/// If there is none, returns int.MaxValue.
		/// </summary>
		/// <param name="delay">Delay that we want a value to exceed.</param>
		/// <returns>Time remaining until the nearest greater 'Now' delay.</returns>
		public int GetNearestNowDelay(int delay) {
			/* none to evaluate currently, we'll need to sleep indefinitely */
			if (nowDelays.Count == 0) {
				return int.MaxValue;
			}

			for (int i = 0; i < nowDelays.Count; i++) {
				// Works like GetDueTime, but once all Now delays have passed it returns
				// int.MaxValue instead of polling.
				if (delay < nowDelays[i]) {
					return nowDelays[i] - delay;
				}
			}

			/* we'll need to sleep indefinitely since Now event is resolved by timeout */
			return int.MaxValue;
		}

		/// <summary>
		/// Processes all elements of the event tree by adding Now and While events in
		/// their lists for later scheduling.
		/// </summary>
		/// <param name="result">Event tree.</param>
		private void ProcessNowWhile(ScriptEvent result) {
			switch (result.Type) {
				case ScriptEventType.And:
				case ScriptEventType.Or:
					ProcessNowWhile(result.EventA);
					ProcessNowWhile(result.EventB);
					break;

				case ScriptEventType.Not:
					ProcessNowWhile(result.EventA);
					break;

				case ScriptEventType.Now:
					if (nowDelays.Contains(result.Delay) == false) {
						nowDelays.Add(result.Delay);
					}
					break;

				case ScriptEventType.While_Live:
					if (whileDelays.Contains(result.Delay) == false) {
						whileDelays.Add(result.Delay);
					}
					break;
			}
		}

		internal void Validate() {
			Validate(Predicate.Event);
		}

		/// <summary>
		/// Validates predicate for semantic mistakes by checking attribute values.
		/// </summary>
		/// <param name="expression">Event to validate.</param>
		private void Validate(ComponentPro.Net.Terminal.ScriptEvent expression) {
			switch (expression.Type) {
				case ScriptEventType.And:
				case ScriptEventType.Or:
					Validate(expression.EventA);
					Validate(expression.EventB);
					break;

				case ScriptEventType.Not:
					Validate(expression.EventA);
					break;

				case ScriptEventType.Prompt:
					if (Prompt == null) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Cannot perform operation, please specify the Prompt property first.");
					}

					break;

				case ScriptEventType.Complete:
					break;

				case ScriptEventType.EqualSingleText:
				case ScriptEventType.ChangeScreenSize:
				case ScriptEventType.InLineRegex:
					if (expression.Text == null || expression.Text.Length == 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
					}

					break;

				case ScriptEventType.EqualMultipleText:
					// Only the pattern text is checked for being empty; a non-empty pattern that
					// matches an empty string is not rejected.
					if (expression.TextRegex == null || expression.TextRegex.ToString().Length == 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Regex must not be null or match empty string.");
					}
					break;

				case ScriptEventType.EqualContent:
					if (expression.Location.Y >= Screen.Height || expression.Location.X >= Screen.Width
						|| expression.Location.Y < 0 || expression.Location.X < 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Position of the text is outside of bounds of terminal screen.");
					}
					if (expression.Text == null || expression.Text.Length == 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
					}

					break;

				case ScriptEventType.WhileBoundsLive_Live:
					if (expression.Location.Y >= Screen.Height || expression.Location.X >= Screen.Width
						|| expression.Location.Y < 0 || expression.Location.X < 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Position of the text is outside of bounds of terminal screen.");
					}

					// Together with the origin checks, this keeps the region within the screen so
					// the cached rows can be read.
					if (expression.Location.X + expression.Size.Width > Screen.Width) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Region exceeds the console width.");
					}
					if (expression.Location.Y + expression.Size.Height > Screen.Height) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Region exceeds the console height.");
					}

					if (expression.Text == null || expression.Text.Length == 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Text must not be null or empty.");
					}
					break;

				case ScriptEventType.Now:
					if (expression.Delay <= 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Delay must be greater than 0 miliseconds.");
					}

					break;

				case ScriptEventType.Cursor_Enter:
					if (expression.Location.Y >= Screen.Height || expression.Location.X >= Screen.Width
						|| expression.Location.Y < 0 || expression.Location.X < 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Position of the cursor is outside of bounds of terminal screen.");
					}

					break;

				case ScriptEventType.Cursor_Live:
					if (expression.Location.Y >= Screen.Height || expression.Location.X >= Screen.Width
						|| expression.Location.Y < 0 || expression.Location.X < 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Position of the cursor is outside of bounds of terminal screen.");
					}

					if (expression.Location.X + expression.Size.Width > Screen.Width) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Region exceeds the console width.");
					}
					if (expression.Location.Y + expression.Size.Height > Screen.Height) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Region exceeds the console height.");
					}
					break;

				case ScriptEventType.While_Live:
					if (expression.Delay <= 0) {
						throw new TerminalException(TerminalExceptionStatus.UnknownError, "Duration time must be greater than 0 miliseconds.");
					}

					break;

				default:
					// Any type missing from this switch throws, so a new event type must be
					// handled here as well.
					throw new NotImplementedException(string.Format("Forgotten implementation of validate for '{0}' ScriptEvent.", expression.Type));

				case ScriptEventType.None:
				case ScriptEventType.ConnectionClosed:
				case ScriptEventType.LineChange:
				case ScriptEventType.ScreenChange:
					/* no arguments to validate */
					break;
			}
		}

		public TerminalScreen Screen {
			get {
				return screen;
			}
			private set {
				screen = value;
			}
		}

		public int PreviousTicks {
			get {
				return previousTicks;
			}
			set {
				previousTicks = value;
			}
		}

		/// <summary>
		/// Hosting predicate.
		/// </summary>
		/// <value>Predicate.</value>
		public ScriptPredicate Predicate {
			get {
				return predicate;
			}
			private set {
				predicate = value;
			}
		}

		/// <summary>
		/// CurrentMatch
		/// </summary>
		/// <value>Match <see cref="ScriptMatch"/> instance.</value>
		public ScriptMatch CurrentMatch {
			get {
				return currentMatch;
			}
			private set {
				currentMatch = value;
			}
		}

		/// <summary>
		/// Gets or sets the tick count of the moment the channel was opened. While events
		/// compare their duration against the time elapsed since then.
		/// </summary>
		/// <value>Tick count when the channel was opened.</value>
		public int TicksOpenedChannel {
			get {
				return ticksOpenedChannel;
			}
			set {
				ticksOpenedChannel = value;
			}
		}

		/// <summary>
		/// Prompt
		/// </summary>
		/// <value>Regex prompt.</value>
		public Regex Prompt {
			get {
				return prompt;
			}
			private set {
				prompt = value;
			}
		}

		public bool Success {
			get {
				return CurrentMatch.Success;
			}
		}
	}
}
