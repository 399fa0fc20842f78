/// <summary>
/// Eight state variable types, numbered from Boolean at 0 to String at 7 in order.
/// </summary>
public enum StateVariableType
{
	Boolean,
	Int,
	Float,
	LevelObject,
	State,
	Vector3,
	Trigger,
	String
}
