using UnityEngine;

/// <summary>
/// 再生中のパーツ: one part of a playing SsSprite, refreshed from its resource at the sprite's current frame. _pos is
/// in Unity's axes (Y up), relative to the sprite.
/// </summary>
public class SsPart
{
	public SsSprite		_mgr;
	public SsPartRes	_res;
	public Vector3		_pos;
	public Vector3		_scale = Vector3.one;
	public int			_priority;
	public Material		_material;
	/// <summary>
	/// True while hidden, whether by its keys or by SetPartsFixedHide.
	/// </summary>
	public bool			_hidden;

	bool	_fixedHide;

	public SsPart( SsSprite mgr, SsPartRes res, Material material )
	{
		_mgr = mgr;
		_res = res;
		_material = material;
	}

	/// <summary>
	/// A part reads as true while it exists, as Unity objects do in conditions.
	/// </summary>
	public static implicit operator bool( SsPart part )
	{
		return (object)part != null;
	}

	public void Update( int frame )
	{
		_pos = new Vector3( _res.PosX( frame ), -_res.PosY( frame ), 0f );
		_scale = new Vector3( _res.ScaleX( frame ), _res.ScaleY( frame ), 1f );
		_priority = _res.Prio( frame );
		_hidden = _fixedHide || _res.Hide( frame );
	}

	/// <summary>
	/// 強制非表示. While set, the part stays hidden whatever its keys say.
	/// </summary>
	public void SetPartsFixedHide( bool hide )
	{
		_fixedHide = hide;
		_hidden = hide || _res.Hide( (int)_mgr._animeFrame );
	}

	public Material GetMaterial()
	{
		return _material;
	}

	public void ChangeMaterial( Material material )
	{
		_material = material;
	}

	public void SetImageSize( int width, int height )
	{
		_res.ImageWidth = width;
		_res.ImageHeight = height;
	}

	/// <summary>
	/// 切り抜き範囲を直接指定する (pixels). With autoUpdate the UVs are worked out at once.
	/// </summary>
	public void SetUVDirectly( int x, int y, int width, int height, bool autoUpdate )
	{
		_res.PicArea.Left = x;
		_res.PicArea.Top = y;
		_res.PicArea.Right = x + width;
		_res.PicArea.Bottom = y + height;
		if( autoUpdate )
		{
			_res.CalcUVs( 0, 0, 0, 0, false, 0, 0 );
		}
	}
}
