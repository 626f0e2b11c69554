/// <summary>A race and the state it is in.</summary>
public class RaceHandler
{
	public enum RaceState { INTRO, BEGIN, RACING, FINISHED }

	public RaceState myState = RaceState.INTRO;
}
