/*
 * Editor-only property attribute that carries an optional title, and the Conditional attribute
 * keeps its uses only when UNITY_EDITOR is defined.
 */
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class CategoryAttribute : PropertyAttribute
{
    public readonly string title;

    public CategoryAttribute()
    {
    }

    public CategoryAttribute(string title)
    {
        this.title = title;
    }
}
