using UnityEngine;

/// <summary>
/// シェーダー管理: maps the blend operations to a shader type and finds the shader for it.
/// </summary>
public static class SsShaderManager
{
	/// <summary>
	/// For example Non, Mix, Mul gives MixAlpha | MulMatColor (0x110).
	/// </summary>
	public static SsShaderType EnumToType( SsColorBlendOperation colorOp, SsAlphaBlendOperation alphaOp, SsMaterialColorBlendOperation matColOp )
	{
		int type = (int)colorOp
				| ( (int)alphaOp << (int)SsShaderType.AlphaShift )
				| ( (int)matColOp << (int)SsShaderType.MatColShift );
		return (SsShaderType)type;
	}

	/// <summary>
	/// The shader is named "Ss/" and the type's value in hex, e.g. "Ss/110"; the second form ends in "Vertex" for
	/// colors blended per vertex.
	/// </summary>
	public static Shader Get( SsShaderType type, bool vertexColor )
	{
		return Shader.Find( "Ss/" + ((int)type).ToString( "x" ) + ( vertexColor ? "Vertex" : string.Empty ) );
	}
}
