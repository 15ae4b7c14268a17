/// <summary>
/// Drives a model's Body and Head animations together, mapping one logical animation name to a body
/// clip and a head clip. Each public method resolves the two clip names through GetAnimationName,
/// then calls the same legacy Animation operation on both parts, or queries one or both. The clip
/// names come from the model's own data (BasicCharacterData for players, MonsterData for enemies),
/// so the same logical name can play different clips on different models. Enemy-name overloads work
/// only when the bean is an EnemyModelBean, and player-name overloads only when it is a
/// CharacterModelBean, because GetAnimationName casts the bean.
/// </summary>
public class AnimationPlayer
{
	/// <summary>
	/// Set once in the constructor. Its Body and Head must carry legacy Animation components,
	/// reached through the .animation property.
	/// </summary>
	private ModelBean bean;
	public AnimationPlayer(ModelBean bean)
	{
		this.bean = bean;
	}
	public void Play(AnimationNameEnemy name)
	{
		// Both names start empty. If GetAnimationName has no case for the value, they stay empty
		// and are passed to Play as is.
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		// The body call comes before the head call within the same frame, so both clips start
		// together.
		this.bean.Body.animation.Play(bodyname);
		this.bean.Head.animation.Play(headname);
	}
	public void Play(AnimationNamePlayer name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		this.bean.Body.animation.Play(bodyname);
		this.bean.Head.animation.Play(headname);
	}
	public void CrossFade(AnimationNameEnemy name, float fade)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		// The same fade length is used for both parts, so body and head blend in step.
		this.bean.Body.animation.CrossFade(bodyname, fade);
		this.bean.Head.animation.CrossFade(headname, fade);
	}
	public void CrossFade(AnimationNamePlayer name, float fade)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		this.bean.Body.animation.CrossFade(bodyname, fade);
		this.bean.Head.animation.CrossFade(headname, fade);
	}
	public void Stop(AnimationNameEnemy name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		// Only the named clips stop; other clips on either part keep playing.
		this.bean.Body.animation.Stop(bodyname);
		this.bean.Head.animation.Stop(headname);
	}
	public void Stop(AnimationNamePlayer name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		this.bean.Body.animation.Stop(bodyname);
		this.bean.Head.animation.Stop(headname);
	}
	public bool IsPlaying(AnimationNameEnemy name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		// True only while both parts play their clips. If either has finished, this returns false;
		// IsBodyPlaying and IsHeadPlaying check one part each.
		return this.bean.Body.animation.IsPlaying(bodyname)
			&& this.bean.Head.animation.IsPlaying(headname);
	}
	public bool IsPlaying(AnimationNamePlayer name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		return this.bean.Body.animation.IsPlaying(bodyname)
			&& this.bean.Head.animation.IsPlaying(headname);
	}
	/// <summary>
	/// Resolves both names but checks only the body clip.
	/// </summary>
	public bool IsBodyPlaying(AnimationNameEnemy name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		return this.bean.Body.animation.IsPlaying(bodyname);
	}
	public bool IsBodyPlaying(AnimationNamePlayer name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		return this.bean.Body.animation.IsPlaying(bodyname);
	}
	/// <summary>
	/// Resolves both names but checks only the head clip.
	/// </summary>
	public bool IsHeadPlaying(AnimationNameEnemy name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		return this.bean.Head.animation.IsPlaying(headname);
	}
	public bool IsHeadPlaying(AnimationNamePlayer name)
	{
		string bodyname = string.Empty;
		string headname = string.Empty;
		GetAnimationName(name, ref bodyname, ref headname);
		return this.bean.Head.animation.IsPlaying(headname);
	}

	/// <summary>
	/// The cast throws InvalidCastException if the bean is not a CharacterModelBean, so player-name
	/// calls fail on enemy models.
	/// </summary>
	public void GetAnimationName(AnimationNamePlayer name, ref string bodyName, ref string headName)
	{
		CharacterModelBean characterBean = (CharacterModelBean)this.bean;
		BasicCharacterData data = characterBean.CharacterData;
		// Each case looks up the same-named member of the body and head enums. An enum value with
		// no case here leaves both ref strings unchanged.
		switch (name)
		{
		case AnimationNamePlayer.Idle:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Idle);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Idle);
			break;
		case AnimationNamePlayer.Pull:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Pull);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Pull);
			break;
		case AnimationNamePlayer.Damage:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Damage);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Damage);
			break;
		case AnimationNamePlayer.Attack1:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Attack1);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Attack1);
			break;
		case AnimationNamePlayer.Special:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Special);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Special);
			break;
		case AnimationNamePlayer.Run:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Run);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Run);
			break;
		case AnimationNamePlayer.Win:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Win);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Win);
			break;
		case AnimationNamePlayer.WinIdle:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.WinIdle);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.WinIdle);
			break;
		case AnimationNamePlayer.Lose:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Lose);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Lose);
			break;
		case AnimationNamePlayer.LoseIdle:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.LoseIdle);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.LoseIdle);
			break;
		case AnimationNamePlayer.Menchi:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Menchi);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Menchi);
			break;
		case AnimationNamePlayer.Dead:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Dead);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Dead);
			break;
		case AnimationNamePlayer.Reversal:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Reversal);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Reversal);
			break;
		case AnimationNamePlayer.Bonds:
			bodyName = data.GetBodyAnimationName(AnimationNamePlayerBody.Bonds);
			headName = data.GetHeadAnimationName(AnimationNamePlayerHead.Bonds);
			break;
		}
	}
	public void GetAnimationName(AnimationNameEnemy name, ref string bodyName, ref string headName)
	{
		// The cast throws InvalidCastException if the bean is not an EnemyModelBean.
		EnemyModelBean monsterBean = (EnemyModelBean)this.bean;
		MonsterData data = monsterBean.MonsterData;
		switch (name)
		{
		case AnimationNameEnemy.Idle:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Idle);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Idle);
			break;
		case AnimationNameEnemy.Damage:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Damage);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Damage);
			break;
		case AnimationNameEnemy.Attack4:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Attack4);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Attack4);
			break;
		case AnimationNameEnemy.Dead:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Dead);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Dead);
			break;
		case AnimationNameEnemy.Reversal:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Reversal);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Reversal);
			break;
		case AnimationNameEnemy.Run:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Run);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Run);
			break;
		case AnimationNameEnemy.BossIdle:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.BossIdle);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.BossIdle);
			break;
		case AnimationNameEnemy.Anger:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Anger);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Anger);
			break;
		case AnimationNameEnemy.Explosion:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Explosion);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Explosion);
			break;
		case AnimationNameEnemy.Menchi:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Menchi);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Menchi);
			break;
		case AnimationNameEnemy.Throw:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Throw);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Throw);
			break;
		// ThrowWarp resolves to the Throw clips, so both names play the same animation, and
		// IsPlaying(ThrowWarp) is true while Throw plays.
		case AnimationNameEnemy.ThrowWarp:
			bodyName = data.GetBodyAnimationName(AnimationNameEnemyBody.Throw);
			headName = data.GetHeadAnimationName(AnimationNameEnemyHead.Throw);
			break;
		}
	}
}
