/// <summary>
/// Bounce data that adds a settable EnemyBean property to BounceBean.
/// </summary>
public interface EnemyBounceBean : BounceBean
{
	EnemyBean EnemyBean { get; set; }

}
