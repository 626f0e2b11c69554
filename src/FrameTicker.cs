/// <summary>Frame settings: high-quality mode, and how many full update frames are asked for.</summary>
public class FrameTicker
{
	public static bool HQMode;
	public static int fullUpdateFrames;
}
