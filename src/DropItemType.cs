/// <summary>
/// Drop kinds numbered 0 to 3, with non as zero and character last.
/// </summary>
public enum DropItemType
{
	non = 0,
	money = 1,
	parts = 2,
	character = 3,
}
