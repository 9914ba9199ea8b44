// Stand-in for Unity's Standard Assets image effects: BloomScreenBlendMode, how a bloom is
// blended onto the screen.
public enum BloomScreenBlendMode
{
	Screen = 0,
	Add = 1
}
