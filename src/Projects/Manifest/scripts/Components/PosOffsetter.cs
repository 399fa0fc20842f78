using System;
using UnityEngine;

[Serializable]
public class PosOffsetterItem : ManifestSerializable
{
    public State offsetState;
    public int offsetVectorRank;
    public PosOffsetterSystem offsetSystem;
    public State optional_multiplierState;
    public int optional_multiplierFloatRank;

    public override string[] DataSaveMembers()
    {
        return new string[] {
            "offsetState",
            "offsetVectorRank",
            "offsetSystem",

            "optional_multiplierState",
            "optional_multiplierFloatRank",
        };
    }
}

[AddComponentMenu("Manifest/LO Component/PosOffsetter")]
[RequireComponent(typeof(LevelObject))]
public class PosOffsetter : LevelObjectComponent
{
    public PosOffsetterItem[] a_posOffsetterItem;

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
            "a_posOffsetterItem",
        };
    }

    public void Update()
    {
        Transform parenttr = transform.parent;

        Vector3 finalOffset = Vector3.zero;
        // With a parent but an empty array, or only null items, the object snaps exactly onto the
        // parent position.
        if (parenttr != null && a_posOffsetterItem != null)
        {
            foreach (PosOffsetterItem poi in a_posOffsetterItem)
            {
                if (poi != null && poi.offsetState)
                {
                    Vector3 opOff = poi.offsetState.getVector3(poi.offsetVectorRank);
                    switch (poi.offsetSystem)
                    {
                        case PosOffsetterSystem.Global:
                            break;
                        case PosOffsetterSystem.Local:
                            // TransformDirection applies rotation only, so scale never stretches
                            // the offset.
                            opOff = this.transform.TransformDirection(opOff);
                            break;
                        case PosOffsetterSystem.FatherLocal:
                            opOff = parenttr.TransformDirection(opOff);
                            break;
                    }

                    if (poi.optional_multiplierState)
                    {
                        float mlt = poi.optional_multiplierState.getFloat(poi.optional_multiplierFloatRank);
                        opOff *= mlt;
                    }

                    finalOffset += opOff;
                }
            }

            transform.position = parenttr.position + finalOffset;
        }
    }
}
