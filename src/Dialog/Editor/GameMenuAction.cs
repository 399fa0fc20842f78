/*
 * Declares a parameterless, void-returning callback type marked as serializable.
 */
using System;

[Serializable]
public delegate void GameMenuAction();
