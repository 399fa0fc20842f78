/*
 * Two serializable map identifiers; LevelObject has value 0, LevelObjectNoSave 1.
 */
using System;

[Serializable]
public enum SystemMapId
{
	LevelObject,
	LevelObjectNoSave
}
