/// <summary>
/// Cutscene event kinds; Count has value 9, which equals the number of kinds declared before it.
/// </summary>
public enum CutsceneEventType
{
	CamSet,
	FPSLookAt,
	CharAnimSet,
	MapOccurenceFaceAnimSet,
	CharMove,
	TriggerValidate,
	WaitTimer,
	Spectacular,
	RenderEnable,
	Count
}
