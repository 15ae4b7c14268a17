/*
 * Holds a named material with an eight-slot shader array; Count starts at 8 and is set separately
 * from the array.
 */
using UnityEngine;

public class MaterialShaderSet
{
	public string mName;
	public Material mMat;
	
	public Shader[] mShader;
	
	private int mCount;
	
	public MaterialShaderSet()
	{
		mCount = 8;
		mShader = new Shader[8];
	}
	
	public int Count
	{
		get{ return mCount; }
		set{ mCount = value; }
	}
}
