using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パーツのリソース: a part's name, type, picture area and its keys per attribute. The getters read an attribute at a
/// frame: before the first key the first key's value, after the last the last's, between two keys the blend
/// SsInterpolation gives; with no keys the attribute's neutral value.
/// </summary>
[System.Serializable]
public class SsPartRes
{
	public string		Name;
	public SsPartType	Type = SsPartType.Normal;
	/// <summary>
	/// Index into the animation's image list, -1 for a part without a picture.
	/// </summary>
	public int			ImageIndex = -1;
	/// <summary>
	/// 画像上の切り抜き範囲.
	/// </summary>
	public SsRect		PicArea = new SsRect();
	/// <summary>
	/// Size in pixels of the image the picture area is cut from; UVs are worked out against it.
	/// </summary>
	public int			ImageWidth;
	public int			ImageHeight;
	/// <summary>
	/// UVs of the four corners (top left, top right, bottom left, bottom right), set by CalcUVs.
	/// </summary>
	public Vector2[]	UVs = new Vector2[4];

	public List<SsFloatKeyFrame>		PosXKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame>		PosYKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame>		AngleKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame>		ScaleXKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame>		ScaleYKeys = new List<SsFloatKeyFrame>();
	public List<SsFloatKeyFrame>		TransKeys = new List<SsFloatKeyFrame>();
	public List<SsIntKeyFrame>			PrioKeys = new List<SsIntKeyFrame>();
	public List<SsBoolKeyFrame>			HideKeys = new List<SsBoolKeyFrame>();
	public List<SsColorBlendKeyFrame>	PartsColKeys = new List<SsColorBlendKeyFrame>();
	public List<SsUserDataKeyFrame>		UserKeys = new List<SsUserDataKeyFrame>();

	public float PosX( int frame )		{ return ValueAt( PosXKeys, frame, 0f ); }
	public float PosY( int frame )		{ return ValueAt( PosYKeys, frame, 0f ); }
	public float Angle( int frame )		{ return ValueAt( AngleKeys, frame, 0f ); }
	public float ScaleX( int frame )	{ return ValueAt( ScaleXKeys, frame, 1f ); }
	public float ScaleY( int frame )	{ return ValueAt( ScaleYKeys, frame, 1f ); }
	public float Trans( int frame )		{ return ValueAt( TransKeys, frame, 1f ); }
	public int Prio( int frame )		{ return ValueAt( PrioKeys, frame, 0 ); }
	public bool Hide( int frame )		{ return ValueAt( HideKeys, frame, false ); }

	public SsColorBlendKeyValue PartsCol( int frame )
	{
		return ValueAt( PartsColKeys, frame, new SsColorBlendKeyValue() );
	}

	/// <summary>
	/// UVをピクセル範囲から計算する. The four edge values widen (positive) or narrow the picture area, flipH mirrors it,
	/// and shiftX, shiftY move it, all in pixels. Without an image size the UVs are left as they are.
	/// </summary>
	public void CalcUVs( int addLeft, int addTop, int addRight, int addBottom, bool flipH, int shiftX, int shiftY )
	{
		if( ImageWidth <= 0 || ImageHeight <= 0 )
		{
			return;
		}
		float l = (float)( PicArea.Left - addLeft + shiftX ) / ImageWidth;
		float r = (float)( PicArea.Right + addRight + shiftX ) / ImageWidth;
		// V runs upward, so the top edge of the picture has the larger V.
		float t = 1f - (float)( PicArea.Top - addTop + shiftY ) / ImageHeight;
		float b = 1f - (float)( PicArea.Bottom + addBottom + shiftY ) / ImageHeight;
		if( flipH )
		{
			float tmp = l;
			l = r;
			r = tmp;
		}
		UVs[0] = new Vector2( l, t );
		UVs[1] = new Vector2( r, t );
		UVs[2] = new Vector2( l, b );
		UVs[3] = new Vector2( r, b );
	}

	static T ValueAt<T, K>( List<K> keys, int frame, T neutral ) where K : SsKeyFrameBase<T>
	{
		if( keys == null || keys.Count == 0 )
		{
			return neutral;
		}
		if( frame <= keys[0].Time )
		{
			return keys[0].Value;
		}
		for( int i = keys.Count - 1 ; i >= 0 ; i-- )
		{
			if( keys[i].Time <= frame )
			{
				if( i == keys.Count - 1 )
				{
					return keys[i].Value;
				}
				object v = SsInterpolation.InterpolateKeyValue( keys[i], keys[i + 1], frame );
				// Plain numbers come back as a boxed float, whatever the key type.
				return v is T ? (T)v : (T)System.Convert.ChangeType( v, typeof(T) );
			}
		}
		return neutral;
	}
}
