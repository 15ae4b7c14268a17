/*
 * Plays a particle effect where the screen is tapped, once the owner calls SubscribeToGesture. The
 * first instance's Start loads the effect prefab and creates an anchor object under the GUI panel.
 * Each tap removes any running effect, moves the anchor to the tap and spawns a new effect at the
 * anchor's world position. The new effect's particle materials are raised to a fixed render queue.
 * Update deletes the effect after its particles have appeared and all died out, and OnDestroy
 * removes the anchor and the gesture handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapEffectManager : MonoBehaviour , IManager {

	private const int EFFECT_RENDER_QUEUE = 3750; // テクスチャの Queue を設定
	
	public enum ParticleName
	{
		bota = 0,
	}
	
	private GameObject effectPrefab;
	
	/// <summary>
	/// Particle systems of the current effect, keyed by child name; emptied whenever the effect is
	/// destroyed.
	/// </summary>
	private Dictionary<ParticleName, ParticleSystem> particles = new Dictionary<ParticleName, ParticleSystem>();
	
	private bool registered;
		
	private GameObject effect;
	private GameObject transformObject;
	
	/// <summary>
	/// Becomes true once the current effect has live particles, so Update does not mistake the
	/// empty first frames for a finished effect.
	/// </summary>
	private bool start = false;	
	
	void Start() {
		
		// Only the first instance initializes and registers. A later one leaves Toolbox pointing
		// at the first and never loads the prefab, so its SubscribeToGesture does nothing.
		if (Toolbox.TapEffectManager == null) {
			Initialize();
			Toolbox.TapEffectManager = this;
		}
	}
		
	private void OnDestroy()
	{
		GameObject.Destroy(transformObject);
		UnregisteredFromGesture();
	}
	
    private bool Initialize()
	{
		GameObject prefab = Resources.Load("Prefabs/Effect/EffectPrefabs/e0400") as GameObject;
		if ( prefab != null) {
			effectPrefab = prefab;
			transformObject = new GameObject("TapEffect"); //座標指定用
			// If the GUI panel is missing, the anchor stays at the scene root without the GUI
			// layer.
			GameObject guiObj =  Toolbox.UIManager.GetPanel("GUI", false);
			if (guiObj != null) {
				transformObject.transform.parent = guiObj.transform;
				GarbezaUIUtility.SetLayerRecursively(transformObject, "GUI");
			}
			return (true);
		}
		
		return (false);
	}
	
	private void OnTapScreen(Vector2 tap)
	{
		DestroyEffect(); // duplicate effect not allowed
		
		// Subtracting half of GarbezaUIResolution.screenSize maps the screen centre to (0, 0). For
		// example, with 640x960 a tap at (100, 200) becomes (-220, -280).
		var worldPoint = new Vector3( tap.x - GarbezaUIResolution.screenSize.x / 2f, tap.y - GarbezaUIResolution.screenSize.y / 2f); // タップ位置

		transformObject.transform.localPosition = worldPoint; //座標修正

		effect = Instantiate(effectPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject; //対象のエフェクトを出す
		GarbezaUIUtility.SetLayerRecursively(effect, "GUI");
		
		Transform botaTransform = effect.transform.FindChild(ParticleName.bota.ToString()); //bota取得
		if (botaTransform != null) {
			// Dictionary.Add throws on an existing key, so this relies on DestroyEffect at the top
			// having cleared the previous effect's entry.
			particles.Add (ParticleName.bota, botaTransform.particleSystem);
		}
		
		foreach (ParticleSystem particle2 in particles.Values) {
			Renderer r = particle2.renderer;
			if (r != null) {
				Material mat = r.material;
				if (mat != null) {
					mat.renderQueue = EFFECT_RENDER_QUEUE;
				}
			}
		}
		
		start = false;
		effect.transform.position = transformObject.transform.position; //座標同期
		effect.SetActive(true);
	}
	
	public void Update()
	{

		// Auto-Delete Effect if all particle is gone
		if (particles.Count != 0) {
			bool allGone = true;
			
			foreach (ParticleSystem particle in particles.Values) {
				if (particle.particleCount != 0) {
					allGone = false;
					break;
				}
			}
			
			if (start && allGone) {
				DestroyEffect();
			}
			else if (!start && !allGone) {
				start = true;
			}
		}
	}
	
	private void DestroyEffect() {
		if (effect != null) {
			particles.Clear();
			Destroy(effect.gameObject);
			effect = null;
		}
	}
	
	public void SubscribeToGesture()
	{
		// Requires a loaded prefab, and the registered flag keeps repeated calls from adding the
		// handlers twice.
		if (effectPrefab != null && !registered) {
			Gesture.onTouchDownE += OnTapScreen;
			Gesture.onMouse1DownE += OnTapScreen;
			registered = true;
		}
	}
	
	public void UnregisteredFromGesture() 
	{
		if (registered) {
			Gesture.onTouchDownE -= OnTapScreen;
			Gesture.onMouse1DownE -= OnTapScreen;
			registered = false;
		}
	}
}
