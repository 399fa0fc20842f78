/*
 * Serializable journal actions: SetValue is 0 and Toggle is 1.
 */
using System;

[Serializable]
public enum JournalActionType
{
	SetValue,
	Toggle
}
