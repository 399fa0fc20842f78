/*
 * Declares shared enumerations: tests for action conditions, action variable types and value
 * sources, what follows a level load, and animation layers, flags and status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Members take implicit values from 0 in declaration order, so BooleanEq is 0 and FloatSupEq is
/// 20.
/// </summary>
public enum ActionConditionTest
{
    BooleanEq,
    StateIn,
    StateNotIn,
    IntEq,
    IntNotEq,
    StateNotNull,
    StateNull,
    LevelObjectNotNull,
    LevelObjectNull,
    LevelObjectIn,
    LevelObjectNotIn,
    IntIn,
    IntNotIn,
    IntSup,
    IntInf,
    IntSupEq,
    IntInfEq,
    FloatInf,
    FloatSup,
    FloatInfEq,
    FloatSupEq,
};

public enum ActionVarType
{
    Int,
    Bool,
    Float,
    LevelObject,
    State,
    Trigger,
    String,
}

public enum Action_BaseTypeSource
{
    CustomValue,
    ActionVarSlot,
}

public enum Action_IntSource
{
    CustomValue,
    ActionVarSlot,
    GameDataTree
}

public enum Action_StateSource
{
    CustomValue,
    ActionParams,
    ActionVarSlot
}

public enum Action_StringSource
{
    CustomValue,
    ActionVarSlot,
    MapOccurenceFromMR,
    MapAnimSlotFromMR
}

public enum AfterLevelLoadingCallback
{
    None,
    NewGame,
    GameSave,
    LevelLink,
}


#region Animation
/// <summary>
/// Animation layer.
/// </summary>
public enum AnimLayer
{
    Global,
    Arms,
}

/// <summary>
/// Animation flags.
/// </summary>
public enum AnimFlag
{
    /// <summary>
    /// Each nonzero value is a distinct power of two, so flags combine with bitwise OR (Loop |
    /// Queue gives 5) and are tested with AND.
    /// </summary>
    None = 0,
    Loop = 1,
    NoBlend = 2,
    Queue = 4,
    StopAtEnd = 8,
    ForceRestart = 16,
}

/// <summary>
/// Animation status.
/// </summary>
public enum AnimStatus
{
    /// <summary>
    /// Stopped is 0, so an uninitialized AnimStatus reads as Stopped.
    /// </summary>
    Stopped = 0,
    Playing,
    Looping,
}
#endregion
