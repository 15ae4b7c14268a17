/// <summary>
/// Parts item codes numbered 0 to 13; Max, value 14, is their count.
/// </summary>
public enum PartsItemType : int
{
	p010	= 0,
	p020	= 1,
	p030	= 2,
	p041	= 3,
	p042	= 4,
	p043	= 5,
	p044	= 6,
	p045	= 7,
	p051	= 8,
	p052	= 9,
	p053	= 10,
	p054	= 11,
	p055	= 12,
	p060	= 13,
	Max		= 14,
}
