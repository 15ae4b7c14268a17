/// <summary>
/// Plain holder of a position, a start and end coordinate pair, and an integer password, with no
/// logic of its own.
/// </summary>
public class MultiLobbySearch
{
	public MultiLobbySearch()
	{
	}

	public float	Longitude{ get; set; }
	public float	Latitude{ get; set; }
	public float	StartLongitude{ get; set; }
	public float	StartLatitude{ get; set; }
	public float	EndLongitude{ get; set; }
	public float	EndLatitude{ get; set; }
	public int Password{ get; set; }
}
