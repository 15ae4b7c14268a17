/// <summary>
/// Region codes: eu 0 through jp 3 by position, then none 4 and au 5.
/// </summary>
public enum CloudRegionCode
{
	eu,
	us,
	asia,
	jp,
	au = 5,
	none = 4
}
