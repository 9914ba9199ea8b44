/*
 * Serializable direction enum; None sits between Left and Right.
 */
using UnityEngine;


[System.Serializable]
public enum BlockDirection
{
    Left,
    None,
    Right,

}
