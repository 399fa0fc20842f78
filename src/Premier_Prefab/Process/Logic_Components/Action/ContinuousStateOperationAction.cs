/*
 * Writes a changing float into a selected State every frame while active. The value can be elapsed
 * time, a sine, a sine rescaled between two bounds, or a piecewise-linear envelope read from
 * another State's floats. OnValidation starts the action and keeps the stimulus whose params act
 * as the parent for resolving the state selections. Update then scales and offsets the activity
 * timer, applies the chosen operation, writes the result at the selected float rank and advances
 * the timer. The action stops after an auto-stop time or, optionally, when the envelope ends.
 */
using UnityEngine;

//=================================================================================================================
[RequireComponent (typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/Action/Continuous State Operation")]
public class ContinuousStateOperationAction : Action
{
public ContinuousStateOperationEnum operation = new ContinuousStateOperationEnum();
public Action_StateSelection stateSelection = new Action_StateSelection();
public Action_IntSelection valueRankSelection = new Action_IntSelection();
public bool useTimerMultiplier = false;
public Action_FloatSelection floatParamSelection = new Action_FloatSelection();
public bool useTimerOffset = false;
public Action_FloatSelection floatParamSelection_2 = new Action_FloatSelection();
public Action_FloatSelection customSine_Min = new Action_FloatSelection();
public Action_FloatSelection customSine_Max = new Action_FloatSelection();
public Action_FloatSelection autoStopTimeSelection = new Action_FloatSelection();

/// <summary>
/// Gates all work in Update; cleared by auto-stop or by reaching the envelope's end when
/// enveloppe_StopAtTheEnd is set.
/// </summary>
public bool    isActive = false;
/// <summary>
/// Seconds since OnValidation, advanced after the write, so the first active frame uses zero (plus
/// any offset).
/// </summary>
public float   activityTimer = 0f;

// Float Enveloppe
bool                enveloppe_endReached = false;
/// <summary>
/// The envelope data State holds consecutive (duration, target value) float pairs starting at the
/// first data rank.
/// </summary>
public Action_StateSelection    enveloppe_stateSelection = new Action_StateSelection();
public Action_FloatSelection    enveloppe_startValueFloatSelection = new Action_FloatSelection();
public Action_IntSelection		enveloppe_firstFloatDataRankSelection = new Action_IntSelection();
public Action_IntSelection		enveloppe_numberOfValuePairSelection = new Action_IntSelection();
public bool						enveloppe_StopAtTheEnd = true;

/// <summary>
/// Kept so its params State can be passed as parent each time the selections are resolved.
/// </summary>
public Stimulus					m_actionStimulus = null;
//---------------------------------------------------------------------------
public override string[] ActionDataSaveMembers()
{
	return new string[]{"stateSelection", 
						"operation", 
						"valueRankSelection",
						"useTimerMultiplier",
						"useTimerOffset", 
						"floatParamSelection",
						"floatParamSelection_2",  
						"autoStopTimeSelection",
						"enveloppe_stateSelection", 
						"enveloppe_startValueFloatSelection",
						"enveloppe_firstFloatDataRankSelection", 
						"enveloppe_numberOfValuePairSelection",
						"enveloppe_StopAtTheEnd",
						"customSine_Min",
						"customSine_Max"
						};
}
//---------------------------------------------------------------------------
public override string[] ComponentPlayerSaveMembers()
{
	return new string[]{"isActive",
						"activityTimer",
						"enveloppe_endReached",
						"m_actionStimulus"
						};
}

//---------------------------------------------------------------------------
public override void OnValidation( Stimulus _stimulus ) {
	// Re-validating while running restarts the timer from zero.
	isActive = true;
	activityTimer = 0f;
	
	m_actionStimulus = _stimulus;
}	
	
//---------------------------------------------------------------------------
public bool EnveloppeCheckForData( State state, int firstFloatDataRank, int numberOfValuePair )
{
	bool res = false;
	// Example: first rank 3 with 2 pairs reads ranks 3 to 6, so the state needs at least 7 floats.
	int maxFloatRank = firstFloatDataRank + numberOfValuePair*2; // first float rank + 1st Duration + 1st float value (same as rank) + 2nd duration etc...
	if(state != null && state.getFloatCount() >= maxFloatRank)
		res = true;

	return res;
}

//---------------------------------------------------------------------------
public float EnveloppeGetValue(float timer)
{
	float res = 0f;
	
	float _startValue = enveloppe_startValueFloatSelection.getValue(this);
	int _firstFloatRank = enveloppe_firstFloatDataRankSelection.getValue(this);
	int _numberOfValue = enveloppe_numberOfValuePairSelection.getValue(this);
	
	State parentState = null;
	if (m_actionStimulus != null ) {
		parentState = m_actionStimulus.getParams();
	}

	State writeState = stateSelection.getValue(this, parentState);
	State state_valueData = enveloppe_stateSelection.getValue(this, parentState);

	if (state_valueData != null && writeState != null) {
		bool dataCheck = EnveloppeCheckForData( state_valueData, _firstFloatRank, _numberOfValue );
		if (dataCheck)
		{	// Proceed to calculation
			int i = 0;

			float start_val = _startValue;
			bool stepFound = false;
			// Walks the segments, subtracting each finished duration from timer. Example: start 0
			// with pairs (1, 10) and (2, 20) at timer 2: the first segment leaves timer 1, the
			// second gives ratio 0.5 and 10 + 0.5*10 = 15. A duration of zero or less is skipped
			// but its value still becomes the next start, so the output jumps.
			for (i = 0; i < _numberOfValue && !stepFound; i++)
			{
				int dataRank = _firstFloatRank + 2*i;
				float end_val = state_valueData.getFloat(dataRank+ 1);	// next FLoatValue
				float duration = state_valueData.getFloat(dataRank);	// next duration
				if (duration > 0f) {
					if (timer <= duration) {
						stepFound = true;
						float tRatio = timer/duration;
						res = start_val + tRatio*(end_val-start_val);
					} else {
						timer -= duration;
					}
				}
				start_val = end_val;
			}
			
			
			// Past every segment the last target value is held, and the flag is raised for Update
			// to read.
			if (!stepFound) {
				float endValue = state_valueData.getFloat(_firstFloatRank + (_numberOfValue-1)*2+ 1);
				res = endValue;
				enveloppe_endReached = true;
			}
			
		} else
			Debug.Log( gameObject.name + " Continuous State Op Act Error : " + state_valueData.gameObject.name + "'s selected state does not have expected float enveloppe data. Operation aborted." );
	} else
		Debug.Log( gameObject.name + " Continuous State Op Act Error : State Read Or Write is null. Operation Aborted" );
	
	
	// Stays 0 when either state is missing or the data is too short.
	return res;
}

//---------------------------------------------------------------------------
public void Update()
{
	if (isActive) {
		State parentState = null;
		if (m_actionStimulus != null ) {
			parentState = m_actionStimulus.getParams();
		}
	
		State writeState = stateSelection.getValue(this, parentState);
		if ( writeState != null) {
		
			int valueRank = 	valueRankSelection.getValue( this );
			float multiplier = 	floatParamSelection.getValue( this );
			float offset = 		floatParamSelection_2.getValue( this );
			
			// Yields timer*multiplier + offset, with the multiplier applied before the offset.
			float res = activityTimer;
			
			if (useTimerMultiplier)
				res *= multiplier;
			if (useTimerOffset)
				res += offset;
			
			switch (operation) {
			case ContinuousStateOperationEnum.Timer:
				writeState.setFloat(valueRank, res);
				break;
			case ContinuousStateOperationEnum.SineGenerator:
				res = Mathf.Sin(res);
				writeState.setFloat(valueRank, res);
				break;
			case ContinuousStateOperationEnum.FloatEnveloppe:
				// Cleared before the call so the flag only reports this frame's evaluation.
				enveloppe_endReached = false;
				res = EnveloppeGetValue(res);
				
				// The final value is still written on the frame the envelope ends.
				if (enveloppe_endReached && enveloppe_StopAtTheEnd)
					isActive = false;
				
				writeState.setFloat(valueRank, res);
				break;
				
			case ContinuousStateOperationEnum.CustomSineGenerator:
				res = Mathf.Sin(res);
				float min = customSine_Min.getValue(this);
				float max = customSine_Max.getValue(this);
				
				// Maps the sine's -1..1 to 0..1. For example, with min 2 and max 6, a sine of 0
				// becomes 0.5 and then 4.
				res = res/2f + 0.5f; // res is between 0 and 1 now
				
				res = min + (max-min)*res;
				
				writeState.setFloat(valueRank, res);
				break;
			}
			
			float autoStopTime = autoStopTimeSelection.getValue( this );
			// Compared with the unscaled timer. Zero or negative disables auto-stop, and the
			// stopping frame still wrote its value.
			if (autoStopTime > 0f &&
				activityTimer > autoStopTime) 
					isActive = false;

			
			// Only advanced when the write state resolves, so the timer pauses while it is null.
			activityTimer += Time.deltaTime;
		}
	}
}
//===============================================================================
}
