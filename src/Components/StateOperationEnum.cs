/// <summary>
/// Thirteen state operation kinds, numbered 0 to 12 in declaration order.
/// </summary>
public enum StateOperationEnum
{
	ToggleBool,
	AddInt,
	AddFloat,
	SetInt,
	SetFloat,
	CycleInt,
	ArrayCursorCycleInt,
	WaveInt,
	SetState,
	SetLevelObject,
	IntArrayCopy,
	FloatArrayCopy,
	StateCopy
}
