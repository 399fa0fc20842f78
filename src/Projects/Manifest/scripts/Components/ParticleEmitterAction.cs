/*
 * Pins a level object to its parent each frame, placing it at the parent's world position plus the
 * sum of offset vectors read from State objects. Each item reads a vector from a State by rank. It
 * can rotate that vector into the object's or the parent's frame, and it can scale it by a float
 * from a second State. The result is added to the total. Nothing moves when there is no parent or
 * no item array.
 */
using System;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Particle Action")]
[RequireComponent(typeof(LevelObject))]
public class ParticleEmitterAction : Action
{
    public ParticleEmitterActionType m_Type;

    public Action_LevelObjectSelection m_ParticleEmitterLO = new Action_LevelObjectSelection();
    public Action_BooleanSelection m_BoolParam = new Action_BooleanSelection();
    public Action_FloatSelection m_FloatParam = new Action_FloatSelection();

    public override string[] ActionDataSaveMembers()
    {
        return new string[] {
            "m_ParticleEmitterLO",
            "m_Type",
            "m_BoolParam",
            "m_FloatParam"
        };
    }

    public override void OnValidation(Stimulus _stimulus)
    {
        LevelObject particleLO = m_ParticleEmitterLO.getValue(this);
        ParticleLOComponent particleLOc = particleLO.GetComponent<ParticleLOComponent>();

        switch (m_Type)
        {
            case ParticleEmitterActionType.Enable:
                particleLOc.Action_Enable(m_BoolParam.getValue(this));
                break;
            case ParticleEmitterActionType.SetEmissionRate:
                particleLOc.Action_SetEmissionRate(m_FloatParam.getValue(this));
                break;
        }

    }
}
