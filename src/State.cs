/*
 * Holds typed slot arrays for a level object, with each type kept twice. The init arrays are the
 * authored values saved with level data, and the current arrays are the runtime values saved with
 * player progress. Loading level data, or setting the debug flag, rebuilds every current array
 * from its init counterpart through reinit. Runtime reads and writes go through rank-based get and
 * set methods that check bounds and log a message instead of throwing, so a bad rank yields a
 * default value or an ignored write. Copy helpers move values between two State components slot by
 * slot, up to the shorter array's length.
 */
using System;
using UnityEngine;
using Manifest.Serialization;

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/State")]
public class State : LevelObjectComponent
{
    /// <summary>
    /// Inspector switch polled by Update: setting it true rebuilds the current arrays from the init
    /// arrays once, and then it is cleared again.
    /// </summary>
    public bool debug_ReinitNow;

    public String description = String.Empty;

    /// <summary>
    /// Authored starting values, one array per slot type; reinit copies each into the matching
    /// current array, and only these are listed for the level data save.
    /// </summary>
    public bool[] initBoolean;
    public int[] initInt;
    public float[] initFloat;
    public LevelObject[] initLO;
    public State[] initState;
    public Vector3[] initVector3;
    public Trigger[] initTrigger;
    public String[] initString;

    /// <summary>
    /// Runtime values that actions read and change by rank; these are the arrays stored in the
    /// player save, so they persist apart from the authored init arrays.
    /// </summary>
    public bool[] currentBoolean;
    public int[] currentInt;
    public float[] currentFloat;
    public LevelObject[] currentLO;
    public State[] currentState;
    public Vector3[] currentVector3;
    public Trigger[] currentTrigger;
    public String[] currentString;

    /// <summary>
    /// Field names written with the level data save: the description and the eight init arrays, and
    /// none of the current arrays.
    /// </summary>
    public override string[] ComponentDataSaveMembers()
    {
        return new string[]
        {
             "description" ,
             "initBoolean" ,
             "initInt" ,
             "initFloat" ,
             "initLO" ,
             "initState" ,
             "initVector3",
             "initTrigger",
             "initString"
        };
    }

    /// <summary>
    /// Field names written with the player save: the eight current arrays only, so runtime changes
    /// survive without touching the authored values.
    /// </summary>
    public override string[] ComponentPlayerSaveMembers()
    {
        return new string[]
        {
             "currentBoolean" ,
             "currentInt" ,
             "currentFloat" ,
             "currentLO" ,
             "currentState" ,
             "currentVector3",
             "currentTrigger",
             "currentString"
        };
    }
    /// <summary>
    /// After a level data load the current arrays are rebuilt from the freshly loaded init arrays;
    /// after any other save type the loaded current values are kept as they are.
    /// </summary>
    public override void AfterLoading(SaveType saveType)
    {
        if (saveType == SaveType.Data)
        {
            reinit();
        }
    }
    /// <summary>
    /// Copies ints rank by rank up to the shorter of the two arrays and leaves extra slots on
    /// either side untouched; with 5 target slots and 3 source slots, ranks 0 to 2 are copied.
    /// </summary>
    public void intArrayCopy(State source)
    {
        int count = Mathf.Min(getIntCount(), source.getIntCount());
        for (int rank = 0; rank < count; rank++)
        {
            setInt(rank, source.getInt(rank));
        }
    }

    /// <summary>
    /// Fills targetEltCount slots from targetStartRank by cycling through the sourceEltCount values
    /// that begin at sourceStartRank. Both ranges are checked first, and the whole copy is skipped
    /// with a message if either array is too short. sourceEltCount must be positive whenever
    /// targetEltCount is, because it is the modulo divisor.
    /// </summary>
    public void intArrayCopy(State source, int sourceStartRank, int sourceEltCount, int targetStartRank, int targetEltCount)
    {
        int expectedCount = sourceStartRank + sourceEltCount;
        int actualCount = source.getIntCount();
        if (expectedCount > actualCount)
        {
            source.warningLog_ArrayNotBigEnough("Int", expectedCount, actualCount);
            return;
        }
        actualCount = getIntCount();
        expectedCount = targetStartRank + targetEltCount;
        if (expectedCount > actualCount)
        {
            warningLog_ArrayNotBigEnough("Int", expectedCount, actualCount);
            return;
        }
        for (int eltRank = 0; eltRank < targetEltCount; eltRank++)
        {
            // Modulo binds tighter than addition, so the source index wraps inside its own range:
            // with sourceStartRank 2, sourceEltCount 3 and targetEltCount 7, the source ranks read
            // are 2, 3, 4, 2, 3, 4, 2.
            int sourceRank = sourceStartRank + eltRank % sourceEltCount;
            int targetRank = targetStartRank + eltRank;
            setInt(targetRank, source.getInt(sourceRank));
        }
    }

    public void floatArrayCopy(State source)
    {
        int count = Mathf.Min(getFloatCount(), source.getFloatCount());
        for (int rank = 0; rank < count; rank++)
        {
            setFloat(rank, source.getFloat(rank));
        }
    }

    /// <summary>
    /// Float version of the ranged copy above, with the same range checks, the same skip-on-failure
    /// and the same wrap rule for the source index.
    /// </summary>
    public void floatArrayCopy(State source, int sourceStartRank, int sourceEltCount, int targetStartRank, int targetEltCount)
    {
        int expectedCount = sourceStartRank + sourceEltCount;
        int actualCount = source.getFloatCount();
        if (expectedCount > actualCount)
        {
            source.warningLog_ArrayNotBigEnough("Float", expectedCount, actualCount);
            return;
        }
        actualCount = getFloatCount();
        expectedCount = targetStartRank + targetEltCount;
        if (expectedCount > actualCount)
        {
            warningLog_ArrayNotBigEnough("Float", expectedCount, actualCount);
            return;
        }
        for (int eltRank = 0; eltRank < targetEltCount; eltRank++)
        {
            int sourceRank = sourceStartRank + eltRank % sourceEltCount;
            int targetRank = targetStartRank + eltRank;
            setFloat(targetRank, source.getFloat(sourceRank));
        }
    }

    public void stringArrayCopy(State source)
    {
        int count = Mathf.Min(getStringCount(), source.getStringCount());
        for (int rank = 0; rank < count; rank++)
        {
            setString(rank, source.getString(rank));
        }
    }

    /// <summary>
    /// Uses the same shorter-length rule as the string copy; trigger references are copied, so both
    /// States then point at the same Trigger objects.
    /// </summary>
    public void triggerArrayCopy(State source)
    {
        int count = Mathf.Min(getTriggerCount(), source.getTriggerCount());
        for (int rank = 0; rank < count; rank++)
        {
            setTrigger(rank, source.getTrigger(rank));
        }
    }

    /// <summary>
    /// Copies every current array from state into this one, each limited to the shorter of the two
    /// lengths, so arrays of different sizes never go out of range. LevelObject, State and Trigger
    /// slots end up sharing the same objects. The init arrays and the description are not copied.
    /// </summary>
    public void copy(State state)
    {
        this.intArrayCopy(state);
        this.floatArrayCopy(state);
        this.stringArrayCopy(state);
        this.triggerArrayCopy(state);

        int count = Mathf.Min(getVector3Count(), state.getVector3Count());
        for (int rank = 0; rank < count; rank++)
        {
            setVector3(rank, state.getVector3(rank));
        }
        count = Mathf.Min(getBooleanCount(), state.getBooleanCount());
        for (int rank = 0; rank < count; rank++)
        {
            setBoolean(rank, state.getBoolean(rank));
        }
        count = Mathf.Min(getLevelObjectCount(), state.getLevelObjectCount());
        for (int rank = 0; rank < count; rank++)
        {
            setLevelObject(rank, state.getLevelObject(rank));
        }
        count = Mathf.Min(getStateCount(), state.getStateCount());
        for (int rank = 0; rank < count; rank++)
        {
            setState(rank, state.getState(rank));
        }
    }

    /// <summary>
    /// Returns 0 and logs a message when the array is null or rank is outside 0 to Length-1. The
    /// other typed getters follow the same pattern, falling back to false, a zero vector, null or
    /// an empty string.
    /// </summary>
    public int getInt(int rank)
    {
        int value = 0;
        if (this.currentInt != null && rank >= 0 && rank < this.currentInt.Length)
        {
            value = this.currentInt[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Int");
        }
        return value;
    }

    /// <summary>
    /// Writes only when rank lies inside the current array, and otherwise drops the value with a
    /// message; the other typed setters behave the same way.
    /// </summary>
    public void setInt(int rank, int i_Value)
    {
        if (this.currentInt != null && rank >= 0 && rank < this.currentInt.Length)
        {
            this.currentInt[rank] = i_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Int");
        }
    }

    /// <summary>
    /// Changes the authored starting value rather than the runtime one, so it reaches the current
    /// array only at the next reinit.
    /// </summary>
    public void setInitInt(int rank, int i_Value)
    {
        if (this.initInt != null && rank >= 0 && rank < this.initInt.Length)
        {
            this.initInt[rank] = i_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Init Int");
        }
    }

    /// <summary>
    /// A null array counts as zero slots, which lets the copy loops and cursor wraps run zero times
    /// instead of failing.
    /// </summary>
    public int getIntCount()
    {
        int count = 0;
        if (this.currentInt != null)
        {
            count = this.currentInt.Length;
        }
        return count;
    }

    public void setVector3(int rank, Vector3 v_Value)
    {
        if (this.currentVector3 != null && rank >= 0 && rank < this.currentVector3.Length)
        {
            this.currentVector3[rank] = v_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Vector3");
        }
    }

    public Vector3 getVector3(int rank)
    {
        Vector3 value = new Vector3(0f, 0f, 0f);
        if (this.currentVector3 != null && rank >= 0 && rank < this.currentVector3.Length)
        {
            value = this.currentVector3[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Vector3");
        }
        return value;
    }

    public int getVector3Count()
    {
        int count = 0;
        if (this.currentVector3 != null)
        {
            count = this.currentVector3.Length;
        }
        return count;
    }

    public bool getBoolean(int rank)
    {
        bool value = false;
        if (this.currentBoolean != null && rank >= 0 && rank < this.currentBoolean.Length)
        {
            value = this.currentBoolean[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Boolean");
        }
        return value;
    }

    public void setBoolean(int rank, bool b_Value)
    {
        if (this.currentBoolean != null && rank >= 0 && rank < this.currentBoolean.Length)
        {
            this.currentBoolean[rank] = b_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Boolean");
        }
    }

    /// <summary>
    /// Flips the value in place under a single bounds check, rather than a get followed by a set.
    /// </summary>
    public void toggleBoolean(int rank)
    {
        if (this.currentBoolean != null && rank >= 0 && rank < this.currentBoolean.Length)
        {
            this.currentBoolean[rank] = !this.currentBoolean[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Boolean");
        }
    }

    public int getBooleanCount()
    {
        int count = 0;
        if (this.currentBoolean != null)
        {
            count = this.currentBoolean.Length;
        }
        return count;
    }

    public float getFloat(int rank)
    {
        float value = 0f;
        if (this.currentFloat != null && rank >= 0 && rank < this.currentFloat.Length)
        {
            value = this.currentFloat[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Float");
        }
        return value;
    }

    public void setFloat(int rank, float f_Value)
    {
        if (this.currentFloat != null && rank >= 0 && rank < this.currentFloat.Length)
        {
            this.currentFloat[rank] = f_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Float");
        }
    }

    public int getFloatCount()
    {
        int count = 0;
        if (this.currentFloat != null)
        {
            count = this.currentFloat.Length;
        }
        return count;
    }

    public Trigger getTrigger(int rank)
    {
        Trigger trigger = null;
        if (this.currentTrigger != null && rank >= 0 && rank < this.currentTrigger.Length)
        {
            trigger = this.currentTrigger[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Trigger");
        }
        return trigger;
    }

    public void setTrigger(int rank, Trigger trigger)
    {
        if (this.currentTrigger != null && rank >= 0 && rank < this.currentTrigger.Length)
        {
            this.currentTrigger[rank] = trigger;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Trigger");
        }
    }

    public int getTriggerCount()
    {
        int count = 0;
        if (this.currentTrigger != null)
        {
            count = this.currentTrigger.Length;
        }
        return count;
    }

    public string getString(int rank)
    {
        string value = string.Empty;
        if (this.currentString != null && rank >= 0 && rank < this.currentString.Length)
        {
            value = this.currentString[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "string");
        }
        return value;
    }

    public void setString(int rank, string str)
    {
        if (this.currentString != null && rank >= 0 && rank < this.currentString.Length)
        {
            this.currentString[rank] = str;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "string");
        }
    }

    public int getStringCount()
    {
        int count = 0;
        if (this.currentString != null)
        {
            count = this.currentString.Length;
        }
        return count;
    }

    /// <summary>
    /// Logged with Debug.Log rather than as a Unity warning, prefixed with the game object's name
    /// so the State involved can be found in the console.
    /// </summary>
    public void warningLog_SlotDoesNotExist(int rank, string arrayId)
    {
        Debug.Log("WARNING:" + base.gameObject.name + " rank " + rank + " in array " + arrayId + " is out of bounds! Ignored request");
    }

    /// <summary>
    /// Reported by the ranged copies with the end rank the copy needed against the slots found; for
    /// example, a start of 2 plus a count of 3 expects 5.
    /// </summary>
    public void warningLog_ArrayNotBigEnough(string arrayId, int expectedValueCount, int actualValueCount)
    {
        Debug.Log("WARNING:" + base.gameObject.name + " hasn't got enough slots in array " + arrayId + ", expected : " + expectedValueCount + " found : " + actualValueCount);
    }

    public LevelObject getLevelObject(int rank)
    {
        LevelObject levelObject = null;
        if (this.currentLO != null && rank >= 0 && rank < this.currentLO.Length)
        {
            levelObject = this.currentLO[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "LevelObject");
        }
        return levelObject;
    }

    public void setLevelObject(int rank, LevelObject lo)
    {
        if (this.currentLO != null && rank >= 0 && rank < this.currentLO.Length)
        {
            this.currentLO[rank] = lo;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "LevelObject");
        }
    }

    public int getLevelObjectCount()
    {
        int count = 0;
        if (this.currentLO != null)
        {
            count = this.currentLO.Length;
        }
        return count;
    }

    public State getState(int rank)
    {
        State state = null;
        if (this.currentState != null && rank >= 0 && rank < this.currentState.Length)
        {
            state = this.currentState[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "State");
        }
        return state;
    }

    /// <summary>
    /// hasState, hasInt and hasLevelObject each scan their current array linearly and return true
    /// at the first equal entry, or false when the array is null or has no match.
    /// </summary>
    public bool hasState(State state)
    {
        if (currentState != null)
        {
            foreach (State actState in currentState)
            {
                if (actState == state)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool hasInt(int intValue)
    {
        if (currentInt != null)
        {
            foreach (int actInt in currentInt)
            {
                if (actInt == intValue)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool hasLevelObject(LevelObject lo)
    {
        if (currentLO != null)
        {
            foreach (LevelObject actLO in currentLO)
            {
                if (actLO == lo)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void setState(int rank, State state)
    {
        if (this.currentState != null && rank >= 0 && rank < this.currentState.Length)
        {
            this.currentState[rank] = state;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "State");
        }
    }

    public int getStateCount()
    {
        int count = 0;
        if (this.currentState != null)
        {
            count = this.currentState.Length;
        }
        return count;
    }

    /// <summary>
    /// Maps a slot type to the length of its current array; a value not covered by the switch gives
    /// 0.
    /// </summary>
    public int GetValueCount(StateVariableType arrayType)
    {
        int count = 0;
        switch (arrayType)
        {
            case StateVariableType.Boolean:
                count = this.getBooleanCount();
                break;
            case StateVariableType.Float:
                count = this.getFloatCount();
                break;
            case StateVariableType.Int:
                count = this.getIntCount();
                break;
            case StateVariableType.LevelObject:
                count = this.getLevelObjectCount();
                break;
            case StateVariableType.State:
                count = this.getStateCount();
                break;
            case StateVariableType.Vector3:
                count = this.getVector3Count();
                break;
            case StateVariableType.Trigger:
                count = this.getTriggerCount();
                break;
            case StateVariableType.String:
                count = this.getStringCount();
                break;
        }
        return count;
    }

    /// <summary>
    /// Allocates a fresh current array the size of the init array and copies each element, so later
    /// runtime writes never alter the authored values; a null initBoolean leaves the current array
    /// as it was.
    /// </summary>
    public void reinitBooleanArray()
    {
        if (this.initBoolean != null)
        {
            int count = this.initBoolean.Length;
            this.currentBoolean = new bool[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentBoolean[rank] = this.initBoolean[rank];
            }
        }
    }

    public void reinitIntArray()
    {
        if (this.initInt != null)
        {
            int count = this.initInt.Length;
            this.currentInt = new int[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentInt[rank] = this.initInt[rank];
            }
        }
    }

    public void reinitFloatArray()
    {
        if (this.initFloat != null)
        {
            int count = this.initFloat.Length;
            this.currentFloat = new float[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentFloat[rank] = this.initFloat[rank];
            }
        }
    }

    /// <summary>
    /// The current array is new, but its entries are the same LevelObject references held by the
    /// init array.
    /// </summary>
    public void reinitLOArray()
    {
        if (this.initLO != null)
        {
            int count = this.initLO.Length;
            this.currentLO = new LevelObject[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentLO[rank] = this.initLO[rank];
            }
        }
    }

    public void reinitStateArray()
    {
        if (this.initState != null)
        {
            int count = this.initState.Length;
            this.currentState = new State[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentState[rank] = this.initState[rank];
            }
        }
    }

    public void reinitVector3Array()
    {
        if (this.initVector3 != null)
        {
            int count = this.initVector3.Length;
            this.currentVector3 = new Vector3[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentVector3[rank] = this.initVector3[rank];
            }
        }
    }

    public void reinitTriggerArray()
    {
        if (this.initTrigger != null)
        {
            int count = this.initTrigger.Length;
            this.currentTrigger = new Trigger[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentTrigger[rank] = this.initTrigger[rank];
            }
        }
        else
        {
            // A null init array clears currentTrigger to null, whereas the boolean, int, float,
            // LevelObject, State and Vector3 reinit methods leave their current array untouched in
            // that case.
            this.currentTrigger = null;
        }
    }

    public void reinitStringArray()
    {
        if (this.initString != null)
        {
            int count = this.initString.Length;
            this.currentString = new String[count];
            for (int rank = 0; rank < count; rank++)
            {
                this.currentString[rank] = this.initString[rank];
            }
        }
        else
        {
            // As with triggers, having no init strings leaves no current strings.
            this.currentString = null;
        }
    }

    /// <summary>
    /// Rebuilds all eight current arrays from their init arrays; each step touches only its own
    /// pair, so their order does not change the result.
    /// </summary>
    public void reinit()
    {
        this.reinitBooleanArray();
        this.reinitIntArray();
        this.reinitFloatArray();
        this.reinitLOArray();
        this.reinitStateArray();
        this.reinitVector3Array();
        this.reinitTriggerArray();
        this.reinitStringArray();
    }

    /// <summary>
    /// Polls the debug flag each frame and clears it, so that one toggle gives exactly one rebuild.
    /// </summary>
    public void Update()
        {
        if (this.debug_ReinitNow)
        {
            this.debug_ReinitNow = false;
            this.reinit();
        }
    }
}
