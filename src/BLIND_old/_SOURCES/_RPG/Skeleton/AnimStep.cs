/// <summary>
/// One animation segment: blendToPoseDuration to reach pose from the previous one, then
/// poseDuration holding it.
/// </summary>
public class AnimStep
{
	public AnimStep()
	{
	}

    public AnimStep(Pose _pose, float _blendToPoseDuration, float _poseDuration)
    {
        pose = _pose;
        blendToPoseDuration = _blendToPoseDuration;
        poseDuration = _poseDuration;
    }

    public Pose pose;
    public float blendToPoseDuration;
    public float poseDuration;
}
