/// <summary>
/// Four continuous state operation kinds, implicitly numbered 0 through 3 in order.
/// </summary>
public enum ContinuousStateOperationEnum
{
	Timer,
	SineGenerator,
	FloatEnveloppe,
	CustomSineGenerator
}
