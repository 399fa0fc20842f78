using System;
using UnityEngine;
using Manifest.Serialization;

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/State")]
public class State : LevelObjectComponent
{
    public bool debug_ReinitNow;

    public String description = String.Empty;

    public bool[] initBoolean;
    public int[] initInt;
    public float[] initFloat;
    public LevelObject[] initLO;
    public State[] initState;
    public Vector3[] initVector3;
    public Trigger[] initTrigger;
    public String[] initString;

    public bool[] currentBoolean;
    public int[] currentInt;
    public float[] currentFloat;
    public LevelObject[] currentLO;
    public State[] currentState;
    public Vector3[] currentVector3;
    public Trigger[] currentTrigger;
    public String[] currentString;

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
    public override void AfterLoading(SaveType saveType)
    {
        if (saveType == SaveType.Data)
        {
            reinit();
        }
    }
    public void intArrayCopy(State source)
    {
        int numArray = 0;
        int num1 = 0;
        numArray = Mathf.Min(getIntCount(), source.getIntCount());
        for (num1 = 0; num1 < numArray; num1++)
        {
            setInt(num1, source.getInt(num1));
        }
    }

    public void intArrayCopy(State source, int sourceStartRank, int sourceEltCount, int targetStartRank, int targetEltCount)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = sourceStartRank + sourceEltCount;
        int num5 = source.getIntCount();
        if (num4 > num5)
        {
            source.warningLog_ArrayNotBigEnough("Int", num4, num5);
            return;
        }
        num5 = getIntCount();
        num4 = targetStartRank + targetEltCount;
        if (num4 > num5)
        {
            warningLog_ArrayNotBigEnough("Int", num4, num5);
            return;
        }
        for (num2 = 0; num2 < targetEltCount; num2++)
        {
            num = sourceStartRank + num2 % sourceEltCount;
            num3 = targetStartRank + num2;
            setInt(num3, source.getInt(num));
        }
    }

    public void floatArrayCopy(State source)
    {
        int numArray = 0;
        int num1 = 0;
        numArray = Mathf.Min(getFloatCount(), source.getFloatCount());
        for (num1 = 0; num1 < numArray; num1++)
        {
            setFloat(num1, source.getFloat(num1));
        }
    }

    public void floatArrayCopy(State source, int sourceStartRank, int sourceEltCount, int targetStartRank, int targetEltCount)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = sourceStartRank + sourceEltCount;
        int num5 = source.getFloatCount();
        if (num4 > num5)
        {
            source.warningLog_ArrayNotBigEnough("Float", num4, num5);
            return;
        }
        num5 = getFloatCount();
        num4 = targetStartRank + targetEltCount;
        if (num4 > num5)
        {
            warningLog_ArrayNotBigEnough("Float", num4, num5);
            return;
        }
        for (num2 = 0; num2 < targetEltCount; num2++)
        {
            num = sourceStartRank + num2 % sourceEltCount;
            num3 = targetStartRank + num2;
            setFloat(num3, source.getFloat(num));
        }
    }

    public void stringArrayCopy(State source)
    {
        int numArray = 0;
        int num1 = 0;
        numArray = Mathf.Min(getStringCount(), source.getStringCount());
        for (num1 = 0; num1 < numArray; num1++)
        {
            setString(num1, source.getString(num1));
        }
    }

    public void triggerArrayCopy(State source)
    {
        int numArray = 0;
        int num = 0;
        numArray = Mathf.Min(getTriggerCount(), source.getTriggerCount());
        for (num = 0; num < numArray; num++)
        {
            setTrigger(num, source.getTrigger(num));
        }
    }

    public void copy(State state)
    {
        this.intArrayCopy(state);
        this.floatArrayCopy(state);
        this.stringArrayCopy(state);
        this.triggerArrayCopy(state);

        int numArray = 0;
        int num = 0;
        numArray = Mathf.Min(getVector3Count(), state.getVector3Count());
        for (num = 0; num < numArray; num++)
        {
            setVector3(num, state.getVector3(num));
        }
        numArray = Mathf.Min(getBooleanCount(), state.getBooleanCount());
        for (num = 0; num < numArray; num++)
        {
            setBoolean(num, state.getBoolean(num));
        }
        numArray = Mathf.Min(getLevelObjectCount(), state.getLevelObjectCount());
        for (num = 0; num < numArray; num++)
        {
            setLevelObject(num, state.getLevelObject(num));
        }
        numArray = Mathf.Min(getStateCount(), state.getStateCount());
        for (num = 0; num < numArray; num++)
        {
            setState(num, state.getState(num));
        }
    }

    public int getInt(int rank)
    {
        int num = 0;
        if (this.currentInt != null && rank >= 0 && rank < (int)this.currentInt.Length)
        {
            num = this.currentInt[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Int");
        }
        return num;
    }

    public void setInt(int rank, int i_Value)
    {
        if (this.currentInt != null && rank >= 0 && rank < (int)this.currentInt.Length)
        {
            this.currentInt[rank] = i_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Int");
        }
    }

    public void setInitInt(int rank, int i_Value)
    {
        if (this.initInt != null && rank >= 0 && rank < (int)this.initInt.Length)
        {
            this.initInt[rank] = i_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Init Int");
        }
    }

    public int getIntCount()
    {
        int num = 0;
        if (this.currentInt != null)
        {
            num = (int)this.currentInt.Length;
        }
        return num;
    }

    public void setVector3(int rank, Vector3 v_Value)
    {
        if (this.currentVector3 != null && rank >= 0 && rank < (int)this.currentVector3.Length)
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
        Vector3 vector3 = new Vector3(0f, 0f, 0f);
        if (this.currentVector3 != null && rank >= 0 && rank < (int)this.currentVector3.Length)
        {
            vector3 = this.currentVector3[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Vector3");
        }
        return vector3;
    }

    public int getVector3Count()
    {
        int num = 0;
        if (this.currentVector3 != null)
        {
            num = (int)this.currentVector3.Length;
        }
        return num;
    }

    public bool getBoolean(int rank)
    {
        bool flag = false;
        if (this.currentBoolean != null && rank >= 0 && rank < (int)this.currentBoolean.Length)
        {
            flag = this.currentBoolean[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Boolean");
        }
        return flag;
    }

    public void setBoolean(int rank, bool b_Value)
    {
        if (this.currentBoolean != null && rank >= 0 && rank < (int)this.currentBoolean.Length)
        {
            this.currentBoolean[rank] = b_Value;
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Boolean");
        }
    }

    public void toggleBoolean(int rank)
    {
        if (this.currentBoolean != null && rank >= 0 && rank < (int)this.currentBoolean.Length)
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
        int num = 0;
        if (this.currentBoolean != null)
        {
            num = (int)this.currentBoolean.Length;
        }
        return num;
    }

    public float getFloat(int rank)
    {
        float single = 0f;
        if (this.currentFloat != null && rank >= 0 && rank < (int)this.currentFloat.Length)
        {
            single = this.currentFloat[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "Float");
        }
        return single;
    }

    public void setFloat(int rank, float f_Value)
    {
        if (this.currentFloat != null && rank >= 0 && rank < (int)this.currentFloat.Length)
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
        int num = 0;
        if (this.currentFloat != null)
        {
            num = (int)this.currentFloat.Length;
        }
        return num;
    }

    public Trigger getTrigger(int rank)
    {
        Trigger trigger = null;
        if (this.currentTrigger != null && rank >= 0 && rank < (int)this.currentTrigger.Length)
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
        if (this.currentTrigger != null && rank >= 0 && rank < (int)this.currentTrigger.Length)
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
        int num = 0;
        if (this.currentTrigger != null)
        {
            num = (int)this.currentTrigger.Length;
        }
        return num;
    }

    public string getString(int rank)
    {
        string empty = string.Empty;
        if (this.currentString != null && rank >= 0 && rank < (int)this.currentString.Length)
        {
            empty = this.currentString[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "string");
        }
        return empty;
    }

    public void setString(int rank, string str)
    {
        if (this.currentString != null && rank >= 0 && rank < (int)this.currentString.Length)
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
        int num = 0;
        if (this.currentString != null)
        {
            num = (int)this.currentString.Length;
        }
        return num;
    }

    public void warningLog_SlotDoesNotExist(int rank, string arrayId)
    {
        Debug.Log("WARNING:" + base.gameObject.name + " rank " + rank + " in array " + arrayId + " is out of bounds! Ignored request");
    }

    public void warningLog_ArrayNotBigEnough(string arrayId, int expectedValueCount, int actualValueCount)
    {
        Debug.Log("WARNING:" + base.gameObject.name + " hasn't got enough slots in array " + arrayId + ", expected : " + expectedValueCount + " found : " + actualValueCount);
    }

    public LevelObject getLevelObject(int rank)
    {
        LevelObject component = null;
        if (this.currentLO != null && rank >= 0 && rank < (int)this.currentLO.Length)
        {
            component = this.currentLO[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "LevelObject");
        }
        return component;
    }

    public void setLevelObject(int rank, LevelObject lo)
    {
        if (this.currentLO != null && rank >= 0 && rank < (int)this.currentLO.Length)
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
        int num = 0;
        if (this.currentLO != null)
        {
            num = (int)this.currentLO.Length;
        }
        return num;
    }

    public State getState(int rank)
    {
        State component = null;
        if (this.currentState != null && rank >= 0 && rank < (int)this.currentState.Length)
        {
            component = this.currentState[rank];
        }
        else
        {
            this.warningLog_SlotDoesNotExist(rank, "State");
        }
        return component;
    }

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
        if (this.currentState != null && rank >= 0 && rank < (int)this.currentState.Length)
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
        int num = 0;
        if (this.currentState != null)
        {
            num = (int)this.currentState.Length;
        }
        return num;
    }

    public int GetValueCount(StateVariableType arrayType)
    {
        int num = 0;
        switch (arrayType)
        {
            case StateVariableType.Boolean:
                num = this.getBooleanCount();
                break;
            case StateVariableType.Float:
                num = this.getFloatCount();
                break;
            case StateVariableType.Int:
                num = this.getIntCount();
                break;
            case StateVariableType.LevelObject:
                num = this.getLevelObjectCount();
                break;
            case StateVariableType.State:
                num = this.getStateCount();
                break;
            case StateVariableType.Vector3:
                num = this.getVector3Count();
                break;
            case StateVariableType.Trigger:
                num = this.getTriggerCount();
                break;
            case StateVariableType.String:
                num = this.getStringCount();
                break;
        }
        return num;
    }

    public void reinitBooleanArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initBoolean != null)
        {
            num1 = (int)this.initBoolean.Length;
            this.currentBoolean = new bool[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentBoolean[num] = this.initBoolean[num];
            }
        }
    }

    public void reinitIntArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initInt != null)
        {
            num1 = (int)this.initInt.Length;
            this.currentInt = new int[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentInt[num] = this.initInt[num];
            }
        }
    }

    public void reinitFloatArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initFloat != null)
        {
            num1 = (int)this.initFloat.Length;
            this.currentFloat = new float[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentFloat[num] = this.initFloat[num];
            }
        }
    }

    public void reinitLOArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initLO != null)
        {
            num1 = (int)this.initLO.Length;
            this.currentLO = new LevelObject[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentLO[num] = this.initLO[num];
            }
        }
    }

    public void reinitStateArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initState != null)
        {
            num1 = (int)this.initState.Length;
            this.currentState = new State[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentState[num] = this.initState[num];
            }
        }
    }

    public void reinitVector3Array()
    {
        int num = 0;
        int num1 = 0;
        if (this.initVector3 != null)
        {
            num1 = (int)this.initVector3.Length;
            this.currentVector3 = new Vector3[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentVector3[num] = this.initVector3[num];
            }
        }
    }

    public void reinitTriggerArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initTrigger != null)
        {
            num1 = (int)this.initTrigger.Length;
            this.currentTrigger = new Trigger[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentTrigger[num] = this.initTrigger[num];
            }
        }
        else
        {
            this.currentTrigger = null;
        }
    }

    public void reinitStringArray()
    {
        int num = 0;
        int num1 = 0;
        if (this.initString != null)
        {
            num1 = (int)this.initString.Length;
            this.currentString = new String[num1];
            for (num = 0; num < num1; num++)
            {
                this.currentString[num] = this.initString[num];
            }
        }
        else
        {
            this.currentString = null;
        }
    }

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

    public void Update()
        {
        if (this.debug_ReinitNow)
        {
            this.debug_ReinitNow = false;
            this.reinit();
        }
    }
}
