/// <summary>
/// Two particle emitter actions; Enable is the default zero value.
/// </summary>
public enum ParticleEmitterActionType
{
	Enable,
	SetEmissionRate
}
