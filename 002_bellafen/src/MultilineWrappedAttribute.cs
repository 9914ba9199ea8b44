/*
 * Editor-only property attribute that sets a text field's row count and word wrapping. The
 * defaults are 3 lines with wrapping on.
 */
using UnityEngine;
using System;
using System.Diagnostics;

[Conditional("UNITY_EDITOR")]
public class MultilineWrappedAttribute :  PropertyAttribute
{
    public readonly int lines;	// How many rows to allow?
    public readonly bool wordWrap;	// Word wrap?
    
    // Attribute defaults
    public MultilineWrappedAttribute()
    {
        lines = 3;
        wordWrap = true;
    }
    
    /// <summary>
    /// Sets only the row count and keeps wrapping on.
    /// </summary>
    public MultilineWrappedAttribute(int lines)
    {
        this.lines = lines;
        wordWrap = true;
    }

    public MultilineWrappedAttribute(int lines, bool wordWrap)
    {
        this.lines = lines;
        this.wordWrap = wordWrap;
    }
}
