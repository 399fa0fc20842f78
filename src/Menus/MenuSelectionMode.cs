/*
 * Serializable menu selection mode: Mouse is 0 and Pad is 1.
 */
using System;

[Serializable]
public enum MenuSelectionMode
{
	Mouse,
	Pad
}
