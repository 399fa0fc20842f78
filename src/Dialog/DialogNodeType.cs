/*
 * Serializable dialog node kind: Text is 0 and Empty is 1.
 */
using System;

[Serializable]
public enum DialogNodeType
{
	Text,
	Empty
}
