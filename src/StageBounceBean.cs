/// <summary>
/// Bounce data for a hit on the stage's walls; it adds nothing to BounceBean.
/// </summary>
public interface StageBounceBean : BounceBean
{
}
