/// <summary>
/// Region bit flags, one bit each from eu 1 to au 16, combinable.
/// </summary>
[System.FlagsAttribute]
public enum CloudRegionFlag
{
	eu=1,
	us=2,
	asia=4,
	jp=8,
	au=16
}
