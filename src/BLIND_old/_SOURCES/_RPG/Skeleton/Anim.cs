/*
 * Describes a keyframe animation as a starting pose held for a set time, followed by an ordered
 * array of steps that each blend into a pose and then hold it. getDuration sums these times, and
 * getComputedPose walks the same sequence to find which segment a timer falls in, returning either
 * a stored pose or a fresh blend made by blendPose. Steps are sized with setStepCount before being
 * filled by rank through setStep.
 */
using UnityEngine;

public class Anim
{
    /// <summary>
    /// Anims built with the parameterless constructor keep this placeholder key; only the
    /// four-argument constructor replaces it.
    /// </summary>
    string m_Key = "animThatWasNotLoadedThroughFilesDummyKey";

    public Pose initPose;
    public float initPoseDuration;
    /// <summary>
    /// Null when the anim has no steps; individual slots may also be null, and getDuration and
    /// getComputedPose skip such slots.
    /// </summary>
    public AnimStep[] a_AnimStep;

    public Anim()
    {
    }

    /// <summary>
    /// Every step slot starts null, so each must be filled through setStep afterwards.
    /// </summary>
    public Anim(Pose _initPose, float _initPoseDuration, int poseCount, string key)
    {
        m_Key = key;
        setInitPose(_initPose, _initPoseDuration);
        setStepCount(poseCount);
    }

    public string getKey()
    {
        return m_Key;
    }

    public void setInitPose(Pose _initPose, float _initPoseDuration)
    {
        initPose = _initPose;
        initPoseDuration = _initPoseDuration;
    }

    public Pose getInitPose()
    {
        return initPose;
    }

    public int getStepCount()
    {
        int stepCount = 0;
        if (a_AnimStep != null)
        {
            stepCount = a_AnimStep.Length;
        }
        
        return stepCount;
    }

    /// <summary>
    /// Grows or shrinks the array while keeping the first entries: resizing 3 steps to 5 keeps
    /// steps 0 to 2 and leaves 3 and 4 null, and a count of zero or less drops the array entirely.
    /// </summary>
    public void setStepCount(int count)
    {
        if (count > 0)
        {
            int oldStepCount = getStepCount();
            AnimStep[] oldStepArray = a_AnimStep;
            a_AnimStep = new AnimStep[count];
            for (int i = 0; i < count && i < oldStepCount; ++i)
            {
                a_AnimStep[i] = oldStepArray[i];
            }
        }
        else
        {
            a_AnimStep = null;
        }
    }

    /// <summary>
    /// Returns false and stores nothing when rank is negative, past the last slot, or the array is
    /// null.
    /// </summary>
    public bool setStep(int rank, AnimStep step)
    {
        int stepCount = getStepCount();
        if (rank < stepCount && rank >= 0)
        {
            a_AnimStep[rank] = step;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: an init pose of 1s and one step blending for 0.5s then holding 2s gives 3.5s.
    /// </summary>
    public float getDuration()
    {
        float duration = initPoseDuration;
        int stepCount = getStepCount();
        for (int i = 0; i < stepCount; ++i)
        {
            AnimStep step = a_AnimStep[i];
            if (step != null)
            {
                duration += step.blendToPoseDuration;
                duration += step.poseDuration;
            }
        }

        return duration;
    }

    // Pose Accessors

    public static Pose blendPose(Pose startPose, Pose endPose, float ratio)
    {
        // Returns null if either pose is null. A ratio at or below 0 or at or above 1 returns a
        // copy of the matching endpoint; in between, each start node is paired by bone id with an
        // end node and interpolated, and nodes with no match keep their start values. The result
        // is always a new Pose, so callers may modify it.
        Pose blendPose = null;
        if (startPose != null && endPose != null)
        {
            {
                if (ratio <= 0)
                {
                    blendPose = startPose.clone();
                }
                else if (ratio >= 1)
                {
                    blendPose = endPose.clone();
                }
                else
                {
                    blendPose = startPose.clone();
                    int nodeCount = startPose.getNodeCount();
                    for (int r = 0; r < nodeCount; ++r)
                    {
                        PoseNode blendNode = blendPose.getNode(r);
                        PoseNode endNode = (blendNode != null) ? endPose.getNode(blendNode.boneId) : null;
                        if (blendNode != null && endNode != null)
                        {
                            blendNode.Slerp(endNode, ratio);
                        }
                    }
                }
            }
        }

        return blendPose;
    }

    /// <summary>
    /// In hold phases the stored Pose objects themselves are returned, not copies, so altering them
    /// alters the animation; only blend phases yield a new Pose. Returns null with a log message
    /// when timer reaches or passes the total duration.
    /// </summary>
    public Pose getComputedPose(float timer)
    {
        float duration = getDuration();
        
        Pose computedPose = null;
        if (timer < duration)
        {
            float stepTimer = initPoseDuration;
            if (stepTimer > timer)
            {
                computedPose = initPose;
            }
            else
            {
                bool isComputed = false;
                Pose previousPose = initPose; // Duplicated to handle multiple loops...
                Pose currentPose = initPose;
                int stepCount = getStepCount();
                // stepTimer is the time at which the current step starts; it only advances past a
                // step once timer is known to lie beyond it, so it never exceeds timer.
                for (int i = 0; i < stepCount && !isComputed; ++i)
                {
                    AnimStep animStep = a_AnimStep[i];
                    // Steps without a pose are skipped and their times are not added to stepTimer.
                    if (animStep != null && animStep.pose != null)
                    {
                        previousPose = currentPose;
                        currentPose = animStep.pose;
                        float blendDuration = animStep.blendToPoseDuration;
                        // Because stepTimer is at most timer, this test can only pass with a
                        // positive blendDuration, so the division below never divides by zero and
                        // the ratio stays in [0, 1).
                        if (stepTimer + blendDuration > timer)
                        {
                            // Example with the 3.5s anim: timer 1.25 gives (1.25 - 1) / 0.5 = 0.5,
                            // halfway between the init pose and the step pose.
                            float blendStepRatio = (timer - stepTimer) / blendDuration;
                            computedPose = blendPose(previousPose, currentPose, blendStepRatio);
                            isComputed = true;
                        }
                        else
                        {
                            stepTimer += blendDuration;
                            stepTimer += animStep.poseDuration;
                            // Example: timer 2 misses the blend (1 + 0.5 is not above 2) but lies
                            // before 3.5, so the step pose is held.
                            if (stepTimer > timer)
                            {
                                computedPose = currentPose;
                                isComputed = true;
                            }
                        }
                    }
                }

                // Reached when the remaining steps all lack a pose, leaving computedPose null.
                if (!isComputed)
                {
                    Debug.Log("Compute Pose: correct pose was not found");
                }
            }
        }
        else
        {
            Debug.Log("Compute Pose: timer is after anim end");
        }
        return computedPose;
    }
}
