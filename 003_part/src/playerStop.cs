/*
 * Empty component that adds no behaviour of its own.
 */
using UnityEngine;
using System;

[System.Serializable]
public class playerStop : MonoBehaviour
	{
	}
