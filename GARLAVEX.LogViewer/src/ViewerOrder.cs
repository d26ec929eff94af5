/*
 * Grouping keys for the viewer; Max counts them and bounds loops.
 */
using System;

namespace GARLAVEX.LogViewer
{
    public enum ViewerOrder
    {
        Type = 0,
        Time = 1,
        Category = 2,
        Max = 3
    }
}
