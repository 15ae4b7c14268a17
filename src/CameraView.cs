/// <summary>
/// Camera contract: switch to Normal, Overlook, Hold or Begin, and report current state.
/// </summary>
public interface CameraView
{
	void SetNormal();
	void SetOverlook();
	void SetHold();
	void SetBegin();
	CameraState GetCurrentStatus();
}
