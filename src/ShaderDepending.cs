/*
 * Raises Unity's global shader LOD ceiling, switches it between fixed levels and puts the original
 * value back on Clear.
 */
using UnityEngine;

public class ShaderDepending
{
	public enum Level {
		Low,
		High,
		Default
	}
	
	private int globalMaximumLOD;
	
	private readonly int LowLevelShaderLOD = 1000;
	private readonly int HighLevelShaderLOD = 2000;
	private readonly int InfinityShaderLOD = int.MaxValue;
	
	public ShaderDepending()
	{
	}
	
	public void Init()
	{
		// Clear restores the LOD that was in effect before Init.
		globalMaximumLOD = Shader.globalMaximumLOD;
		
		// The write is skipped when the ceiling is already unlimited.
		if(globalMaximumLOD != InfinityShaderLOD)
		{
			Shader.globalMaximumLOD = InfinityShaderLOD;
		}
	}
	
	public void Clear()
	{
		Shader.globalMaximumLOD = globalMaximumLOD;
	}
	
	/// <summary>
	/// Low sets the ceiling to 1001 and High to 2001; Default, or any other value, removes the
	/// limit with int.MaxValue.
	/// </summary>
	public void ChangeLevel(Level level)
	{
		switch(level)
		{
			case Level.Low:
				Shader.globalMaximumLOD = LowLevelShaderLOD + 1;
				break;
			case Level.High:
				Shader.globalMaximumLOD = HighLevelShaderLOD + 1;
				break;
			default:
				Shader.globalMaximumLOD = InfinityShaderLOD;
				break;
		}
	}
}
