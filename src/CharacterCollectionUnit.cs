/// <summary>
/// Pairs a CharaId with its collection status, which is one of none, look or have from
/// CharacterCollection.nStatus.
/// </summary>
public class CharacterCollectionUnit
{
	public CharacterCollectionUnit()
	{
	}

	//--------------------------------------------------
	public CharaId CharaId{ get; set; }
	public Mirabex.CharacterCollection.nStatus Status{ get; set; }
}
