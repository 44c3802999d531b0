// The rectangle over the Play button in a pre-level tutorial: as the circle, reported as a "box".
public class TutorialBoxesManager : TutorialCircleManager
{
	protected override string TargetType()
	{
		return "box";
	}
}
