/// <summary>
/// 進化パーツのマスターID (partsparam の id)。1 から 14
/// </summary>
public enum PartsId : int
{
	ID1		= 1,
	ID2		= 2,
	ID3		= 3,
	ID4		= 4,
	ID5		= 5,
	ID6		= 6,
	ID7		= 7,
	ID8		= 8,
	ID9		= 9,
	ID10	= 10,
	ID11	= 11,
	ID12	= 12,
	ID13	= 13,
	ID14	= 14,

	// 品物の名前
	PIERCE		= 1,
	RING		= 2,
	NECKLACE	= 3,
	TANRAN_1	= 4,	// 短ラン 属性1-5
	TANRAN_2	= 5,
	TANRAN_3	= 6,
	TANRAN_4	= 7,
	TANRAN_5	= 8,
	BONTAN_1	= 9,	// ボンタン 属性1-5
	BONTAN_2	= 10,
	BONTAN_3	= 11,
	BONTAN_4	= 12,
	BONTAN_5	= 13,
	TOKKOFUKU	= 14,	// 特攻服

	// 進化に要る6つの枠 (evolveparam の parts1-6)
	Parts1	= 1,
	Parts2	= 2,
	Parts3	= 3,
	Parts4	= 4,
	Parts5	= 5,
	Parts6	= 6,

	P0001	= 1,
	P0002	= 2,
	P0003	= 3,
	P0004	= 4,
	P0005	= 5,
	P0006	= 6,
}
