/// <summary>
/// Settable data for one monster: stats such as attack, maximum and current HP, turn and speed,
/// body and head model ids, color textures and scales, attribute, ability, attach and attack-turn
/// settings, plus two flags that force instant revival or death. It also turns body and head
/// animation enum values into name strings and reports how many of each there are.
/// </summary>
public interface MonsterData
{
	int Id { get; set; }
	AdvanceType AdvanceType { get; set; }
	string Name { get; set; }
	int Attack { get; set; }
	int MaxHp { get; set; }
	int CurrentHp { get; set; }
	int Turn { get; set; }
	int BodyId { get; set; }
	int HeadId { get; set; }
	string BodyColorTexture { get; set; }
	string HeadColorTexture { get; set; }
	int VoiceType { get; set; }
	int BodyType { get; set; }
	int ModelSp { get; set; }
	int ModelAccessory { get; set; }
	string GetBodyAnimationName(AnimationNameEnemyBody name);
	string GetHeadAnimationName(AnimationNameEnemyHead name);
	int GetBodyAnimationNameNum();
	int GetHeadAnimationNameNum();
	float BodyScale { get; set; }
	float HeadScale { get; set; }
	double Speed { get; set; }
	float GravityRadius { get; set; }
	int Attribute { get; set; }
	AttributeId AttributeId { get; set; }
	Ability Ability { get; set; }
	int Attach { get; set; }
	EnemyAttackTurn EnemyAttackTurn { get; set; }
	bool ForceRevived { get; set; }	// 即時復活フラグ
	bool ForceDead { get; set; }	// 即時死亡フラグ
}
