/*
 * Simulates power transfer between level objects: emitters give power that falls off with
 * distance, and receivers sum what nearby emitters give them through trigger overlaps. The sphere
 * collider is forced into a trigger sized to emitterRange. OnTriggerStay adds into a pending
 * total. FixedUpdate publishes that total as receivedPower and adds any float read from a State.
 */
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
[RequireComponent(typeof(SphereCollider))]
[AddComponentMenu("Manifest/LO Component/Power Device")]
public class PowerDevice : LevelObjectComponent
{
    public bool isEmitter = false;
    public bool isReceiver = false;

    public State receiveFromState;
    public int receiveFromStateFloatRank;

    public float nativePower = 0f;
    public float emitterRange = 15f;
    public float emitterFullPowerRangeRatio = 0.8f; // from this range, power is supposed to be nativePower

    public float receivedPower = 0f;
    float nextFrameReceivedPower = 0f; // trick to avoid order dependency... it seems that the order is the same anytime, but it's not safe to count on it i think.

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
        "isEmitter",
        "isReceiver",
        "nativePower",
        "receiveFromState",
        "receiveFromStateFloatRank",
        "emitterRange",
        "emitterFullPowerRangeRatio",
        };
    }

    /// <summary>
    /// Gives full nativePower up to emitterRange*emitterFullPowerRangeRatio, then drops linearly to
    /// zero at emitterRange. E.g. range 15, ratio 0.8 and distance 13.5 give coef 0.9, then
    /// 1-(0.1/0.2)=0.5, so half power. Non-emitters return 0.
    /// </summary>
    public float getPower(Vector3 receiverPos)
    {
        float power = 0f;
        if (isEmitter && emitterRange > 0f)
        {
            float dist = (receiverPos - transform.position).magnitude;
            float coef = dist / emitterRange;

            if (coef <= emitterFullPowerRangeRatio)
            {
                power = nativePower;
            }
            else
            {
                coef = 1f - (coef - emitterFullPowerRangeRatio) / (1f - emitterFullPowerRangeRatio);
                power = coef * nativePower;
            }
        }

        // Clamps the result into zero..nativePower, which cuts off the negative values the falloff
        // yields beyond emitterRange.
        if (power < 0f)
        {
            power = 0f;
        }
        else if (power > nativePower)
        {
            power = nativePower;
        }

        return power;
    }

    public float getReceivedPower()
    {
        return receivedPower;
    }

    public float getPowerFromState()
    {
        float power = 0f;
        if (receiveFromState)
        {
            power = receiveFromState.getFloat(receiveFromStateFloatRank);
        }

        return power;
    }

    public void FixedUpdate()
    {
        SphereCollider scol = GetComponent<SphereCollider>();
        if (scol)
        {
            if (!scol.isTrigger)
            {
                scol.isTrigger = true;
            }
            scol.radius = emitterRange;
        }

        // Keeps the ratio within 0..1, as getPower's falloff formula assumes.
        if (emitterFullPowerRangeRatio < 0f)
        {
            emitterFullPowerRangeRatio = 0f;
        }
        else if (emitterFullPowerRangeRatio > 1f)
        {
            emitterFullPowerRangeRatio = 1f;
        }

        // Trigger callbacks run after FixedUpdate in a physics step, so this publishes the sum
        // gathered during the previous step and restarts accumulation.
        receivedPower = nextFrameReceivedPower;
        nextFrameReceivedPower = 0f;

        if (receiveFromState)
        {
            receivedPower += getPowerFromState();
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (isReceiver)
        {
            PowerDevice other_device = other.GetComponent<PowerDevice>();
            if (other_device && other_device.isEmitter)
            {
                nextFrameReceivedPower += other_device.getPower(transform.position);
            }
        }
    }
}
