/*
 * Draws an aiming guide from a character: a main line to the first hit and a second line along the
 * bounce. Update redraws every frame, but only after both SetRayActive(true) and ShowRay have been
 * called. DrawRay asks BounceController for the reflection from the character's position and
 * forward against the current enemy list, and stores the points. DrawFireRay then places, scales
 * and rotates the shared Container.GuideMainRay and GuideReflectRay objects. HideRay stops their
 * animations and deactivates them.
 */
using UnityEngine;

public class CharacterGuide : MonoBehaviour {
    private Vector3d rayStart;
    private Vector3d rayEnd;
    private Vector3d reflectEnd;
    private bool showRay = false;
    private bool activeRay = false;

    // Use this for initialization
    void Start () {

    }
    
    // Update is called once per frame
    void Update () {
        if (!activeRay) return;

        if (showRay) {
            DrawRay();
        }
    }

    public void SetRayActive(bool active) {
        this.activeRay = active;
    }

    /// <summary>
    /// Only active guide objects are touched, so StopAnimation is never sent to a hidden line;
    /// clearing showRay stops Update from redrawing.
    /// </summary>
    public void HideRay() {
        this.showRay = false;
        if (Container.GuideMainRay.activeSelf) {
            GarbezaUIUtility.FindChildRecursively(Container.GuideMainRay.transform, "RadarLineMesh").gameObject.GetComponent<CharacterGuideController>().SendMessage("StopAnimation");
            Container.GuideMainRay.SetActive(false);
        }
        if (Container.GuideReflectRay.activeSelf) {
            GarbezaUIUtility.FindChildRecursively(Container.GuideReflectRay.transform, "RadarLineMesh").gameObject.GetComponent<CharacterGuideController>().SendMessage("StopAnimation");
            Container.GuideReflectRay.SetActive(false);
        }
    }

    public void ShowRay() {
        this.showRay = true;
    }
    
    public void DrawRay() {
        RayBean retRay = MakeRayBean(this.gameObject);
        rayStart = retRay.RayStart;
        rayEnd = retRay.RayEnd;
        reflectEnd = retRay.ReflectEnd;
        DrawFireRay();
    }

    private void DrawFireRay() {

        // Every point is flattened to this fixed height, so both lines lie in a horizontal plane
        // and LookAt only turns them about y.
        float height = 0.3f;
        // Each length drives both the z scale and the texture tiling, so pattern density follows
        // length: a distance of 2 gives length 10, which stretches the object 10 along z and
        // repeats the texture 10 times.
        double length = Vector3d.Distance(rayStart, rayEnd) * 5;
        double reflectLength = Vector3d.Distance(rayEnd, reflectEnd) * 6;

        // メインレイ
        Container.GuideMainRay.transform.position = new Vector3((float)rayStart.x, height, (float)rayStart.z);

        // MeshRendererを取得
        GameObject RadarLine = GarbezaUIUtility.FindChildRecursively(Container.GuideMainRay.transform, "RadarLineMesh").gameObject;
        RadarLine.transform.localPosition = new Vector3(0, 0, 0.1f);
        RadarLine.transform.localScale = new Vector3(2, 2, 2);
        MeshRenderer LineMr = RadarLine.GetComponent<MeshRenderer>();
        LineMr.material.mainTextureScale = new Vector2(1, (float)(length));
        
        // ローテーション
        Container.GuideMainRay.transform.localScale = new Vector3(1, 1, (float)(length));
        // The scale is set first, then LookAt points the stretched z axis at the first hit.
        Container.GuideMainRay.transform.LookAt(new Vector3((float)rayEnd.x, height, (float)rayEnd.z));

        // リフレクトレイ
        Container.GuideReflectRay.transform.position = new Vector3((float)rayEnd.x, height, (float)rayEnd.z);
        GameObject RadarReflectLine = GarbezaUIUtility.FindChildRecursively(Container.GuideReflectRay.transform, "RadarLineMesh").gameObject;
        RadarReflectLine.transform.localPosition = new Vector3(0, 0, 0.1f);
        RadarReflectLine.transform.localScale = new Vector3(2, 2, 2);
        MeshRenderer reflectLineMr = RadarReflectLine.GetComponent<MeshRenderer>();        
        reflectLineMr.material.mainTextureScale = new Vector2(1, (float)(reflectLength));
        
        // ローテーション
        Container.GuideReflectRay.transform.localScale = new Vector3(1, 1, (float)(reflectLength));
        Container.GuideReflectRay.transform.LookAt(new Vector3((float)reflectEnd.x, height, (float)reflectEnd.z));

        if (!Container.GuideMainRay.activeSelf) {
            Container.GuideMainRay.SetActive(true);
        }
        
        if (!Container.GuideReflectRay.activeSelf) {
            Container.GuideReflectRay.SetActive(true);
        }
        
        // アニメーションスタート
        RadarLine.GetComponent<CharacterGuideController>().SendMessage("StartAnimation");
        RadarReflectLine.GetComponent<CharacterGuideController>().SendMessage("StartAnimation");

    }

    /// <summary>
    /// The reflect end is the intersection plus the refraction vector, so the second segment runs
    /// from the hit along that vector's full length.
    /// </summary>
    private RayBean MakeRayBean(GameObject player) {
        CharacterModelBean charaBean = UserModelManager.GetInstance().GetCharacterModelBean(player.name);
        BounceController bCon = new BounceController(charaBean.CharacterData.AdvanceType);
        BounceBean endBean = bCon.GetReflection(
                new Vector3d(player.transform.position), 
                new Vector3d(player.transform.forward),
                MonsterModelManager.GetInstance().GetEnemyBeanList()
            );
        return new RayBean(new Vector3d(player.transform.position), endBean.Intersection, endBean.Intersection + endBean.Refraction);
    }
    
}
