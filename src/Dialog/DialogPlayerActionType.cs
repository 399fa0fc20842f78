/*
 * Serializable kind of player action in a dialog: Dialog is 0 and Cutscene is 1.
 */
using System;

[Serializable]
public enum DialogPlayerActionType
{
	Dialog,
	Cutscene
}
