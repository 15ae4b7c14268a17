/*
 * Stores fog, ambient light, skybox, halo and flare values set in the inspector. SetFog copies
 * them into the global RenderSettings. Start does nothing, so none of these values take effect
 * until a caller invokes SetFog.
 */
using UnityEngine;

public class FogSetting : MonoBehaviour
{
    //========No.1 Fog Values====================
    public bool fogStart;
    public Color fogColor;
    public FogMode fogMode;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;

    //========No.2 Environment Lighting================
    public Color ambientLight;

    //========No.3 Skybox===========
    public Material skyboxMaterial;

    //========No.4 Halo=========
    public float haloStrength;

    //========No.5 Flare values=========
    public float flareStrength;
    public float flareFadeSpeed;

    //=====================
    void Start()
    {
    }

    public void SetFog()
    {
        //フォグのオンオフ
        RenderSettings.fog = fogStart;

        //霧の色
        RenderSettings.fogColor = fogColor;

        //フォグのかかり方
        RenderSettings.fogMode = fogMode;

        //ExpやExp2の時の霧の濃さ
        RenderSettings.fogDensity = fogDensity;

        //LinearでのFor、End
        RenderSettings.fogStartDistance = fogStartDistance;
        // Because RenderSettings is scene-wide, the last component to call SetFog wins when
        // several exist.
        RenderSettings.fogEndDistance = fogEndDistance;

        //照明
        RenderSettings.ambientLight = ambientLight;

        //空の材質
        RenderSettings.skybox = skyboxMaterial;

        //光源の微光
        RenderSettings.haloStrength = haloStrength;

        //反射でのキラ付く度合い
        RenderSettings.flareStrength = flareStrength;

        //反射の消えちく速さ
        RenderSettings.flareFadeSpeed = flareFadeSpeed;
    }

    /// <summary>
    /// Switches only the global fog flag. It leaves the other RenderSettings values and this
    /// component's stored fields as they are, and a later SetFog call overwrites it with fogStart.
    /// </summary>
    public static void FogEnable(bool enable)
    {
        RenderSettings.fog = enable;
    }
}
