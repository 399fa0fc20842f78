/*
 * Spins a level object about its local axes each frame while no menu is active, at a speed and
 * per-axis coefficients read from State objects.
 */
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/Spinner")]
public class Spinner : LevelObjectComponent
{
    public State state;
    public int speedFloatInStateRank;
    public int spinAxisCoeffVector3InStateRank;
    public State optional_ReadSpinAxisCoeffDifferentState = null;
    
    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
            "state",
            "speedFloatInStateRank",
            "spinAxisCoeffVector3InStateRank",
            "optional_ReadSpinAxisCoeffDifferentState",
        };
    }

    public void Awake()
    {
        // Records the level object's initial pose, unless it is already set, before any rotation
        // from Update can alter it.
        LevelObject parentLO = this.GetComponent<LevelObject>();
        
        if (!parentLO.mb_hasInitPose)
            parentLO.setupInitPose();
    }
    
    // Update is called once per frame
    public void Update()
    {
        Game g_inst = Game.getInstance();
        bool g_isGmp = g_inst.MenuIsActive();

        if (!g_isGmp && state)
        {
            float speed = state.getFloat(speedFloatInStateRank);
            Vector3 spinCoef = Vector3.zero;

            // Coefficients come from the optional state when it is set, using the same rank, and
            // otherwise from the main state.
            if (optional_ReadSpinAxisCoeffDifferentState)
                spinCoef = optional_ReadSpinAxisCoeffDifferentState.getVector3(spinAxisCoeffVector3InStateRank);
            else
                spinCoef = state.getVector3(spinAxisCoeffVector3InStateRank);

            // Each nonzero axis rotates by speed*deltaTime*coef degrees, applied x, then y, then
            // z. E.g. speed 90, coef (0,1,0) and delta 0.02 give 1.8 degrees about local up.
            if (spinCoef.x != 0f)
            {
                gameObject.transform.Rotate(Vector3.right, speed * Time.deltaTime * spinCoef.x, Space.Self);
            }

            if (spinCoef.y != 0f)
            {
                gameObject.transform.Rotate(Vector3.up, speed * Time.deltaTime * spinCoef.y, Space.Self);
            }

            if (spinCoef.z != 0f)
            {
                gameObject.transform.Rotate(Vector3.forward, speed * Time.deltaTime * spinCoef.z, Space.Self);
            }
        }
    }
}
