/// <summary>
/// Two debug time slot templates, valued 0 and 1 in declaration order.
/// </summary>
public enum DbgTimeSlotTemplate
{
	_22To6,
	_6To22
}
