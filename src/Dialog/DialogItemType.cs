/*
 * Serializable kind of dialog item, DialogKey as 0 or Cutscene as 1; the using supplies the
 * attribute.
 */
using System;

[Serializable]
public enum DialogItemType
{
	DialogKey,
	Cutscene
}
