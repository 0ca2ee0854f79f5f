/* Globals.cs */

#region Using Directives
using System;
using orvis;
#endregion

/// <summary>Two doubles, scaled together by MultiplyDoublePair.</summary>
internal struct DoublePair
{
    internal double first;
    internal double second;
}

namespace orvis
{
    /// <summary>The comparator PartitionPairs takes; it holds no state and is never consulted.</summary>
    internal struct Pair_greater { }

    /// <summary>A measure as ReleaseMeasureHolder frees it; it owns no further storage.</summary>
    internal struct Measure { }
}

internal partial class Module1
{
    internal static int DefaultRightPadding;
    internal static int DefaultLeftPadding;

    /// <summary>Runs the globals' initializers once, as the C++ start-up does.</summary>
    static Module1()
    {
      ResetPaddingRight();
      ResetPaddingLeft();
    }
    /// <summary>
    /// orvis.Measure's destructor. A Measure owns nothing beyond its own block, which the caller
    /// deletes afterwards, so there is nothing to release here.
    /// </summary>
    internal static unsafe void DestroyMeasure(Measure* measure)
    {
      return;
    }
}
