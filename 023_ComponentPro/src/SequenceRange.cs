using System;
using System.Globalization;

/// <summary>
/// Defines a range of IMAP message sequence numbers.
/// </summary>
internal class SequenceRange : IComparable
{
    private uint _start;
    private uint _end;

    #region Public Members
    /// <summary>
    /// int.MaxValue converts to the uint end 2147483647, which ToString renders as "*", so this
    /// range prints as "1:*".
    /// </summary>
    public static readonly SequenceRange All = new SequenceRange(1, int.MaxValue);

    /// <summary>
    /// The bounds may come in either order; (5, 2) gives the range 2..5.
    /// </summary>
    public SequenceRange(uint first, uint second)
    {
        _start = Math.Min(first, second);
        _end = Math.Max(first, second);
    }

    #endregion

    #region Public methods
    public override string ToString()
    {
        // A single number prints alone, for example 7.
        if (_start == _end)
        {
            return _start.ToString(CultureInfo.InvariantCulture);
        }

        // Two adjacent numbers print as a list, for example 3,4.
        if (_start == _end - 1)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0},{1}", _start, _end);
        }

        // Any end at or above Int32.MaxValue prints as the open end "*", for example 3:*.
        if (_end < Int32.MaxValue)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", _start, _end);
        }

        return String.Format(CultureInfo.InvariantCulture, "{0}:*", _start);
    }


    /// <summary>
    /// Determines whether a scalar value is within this range.
    /// </summary>
    /// <param name="value">Scalar value.</param>
    /// <returns>True if value is contained in the range, false otherwise.</returns>
    public bool Contains(uint value)
    {
        // Both bounds are inclusive.
        return (value >= _start && value <= _end);
    }


    /// <summary>
    /// Combines this and the given range when they overlap or are adjacent.
    /// </summary>
    /// <param name="other">Range to be combined.</param>
    /// <returns>Combined range, or null if the ranges cannot be combined.</returns>
    public SequenceRange Combine(SequenceRange other)
    {
        // This expects other to start no earlier than this range, as after sorting by CompareTo;
        // for example 1..3 with 4..6 gives 1..6, and 1..3 with 5..6 gives null.
        if (Contains(other._start) || _end == other._start - 1)
        {
            return new SequenceRange(_start, Math.Max(_end, other._end));
        }

        return null;
    }


    #endregion

    #region Public properties
    /// <summary>
    /// Determines whether the range covers all messages.
    /// </summary>
    public bool IsAll
    {
        get
        {
            // This matches only ranges built with the same bounds as All; 1..uint.MaxValue also
            // prints as "1:*" but is not reported as all.
            return _start == 1 && _end == int.MaxValue;
        }
    }

    #endregion

    #region IComparable implementation
    public int CompareTo(object obj)
    {
        // Ordering uses the start only. A non-SequenceRange argument throws InvalidCastException,
        // and null throws NullReferenceException.
        SequenceRange other = (SequenceRange)obj;
        return _start.CompareTo(other._start);
    }

    #endregion
}
