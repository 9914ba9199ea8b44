// Stand-in for Unity's Standard Assets image effects: CameraMotionBlur, the camera's motion blur.
// Nothing is rendered; it keeps its settings.
public class CameraMotionBlur : PostEffectsBase
{
	public float velocityScale = 0.375f;
}
