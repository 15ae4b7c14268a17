/*
 * Flies an orb effect from a start point to an end point along a quadratic Bezier curve over
 * MOVE_TIME seconds. Start instantiates the effect under this object and finds its trail
 * ParticleSystem, and only then moves step to Ready; until that happens Play returns false.
 * Callers set the end position, and optionally the start, before calling Play. Update then
 * advances along the curve, Reach snaps to the end, stops the trail and fires reachDelegate, and
 * the Wait step hides the effect once the last particle is gone.
 */
using UnityEngine;
using System;

/// <summary>
/// オーブ取得演出クラス(2次ベジェ曲線)
/// </summary>
public class EffectGetOrb : MonoBehaviour
{

    /// <summary>
    /// Initialize lasts until Start succeeds, then Ready, Move, Wait and Finish follow in order.
    /// </summary>
    private enum Step
    {
        Initialize,         // なし
        Ready,              // 再生準備
        Move,               // 動き中
        Wait,               // 残っているパーティクルに時間をかける
        Finish,             // 終了
    }

    private const string NAME_EFFECT = "e0401";
    private const string PARTICLE_NAME = "kirakira";
    private const float MOVE_TIME = 1.0f;    // 移動時間
    private const int RENDER_QUEUE = 3500;

    /// <summary>
    /// Receives this GameObject when the orb reaches the end, while the trail particles are still
    /// fading.
    /// </summary>
    public Action<GameObject> reachDelegate = null;   // 移動完了時デリゲート

    private GameObject orbEffect;       // エフェクト
    private ParticleSystem particle;    // 軌跡エフェクト

    Vector3 startPosition = Vector3.zero;   // 開始位置
    Vector3 controlPoint = Vector3.zero;    // 制御点
    Vector3 endPosition = Vector3.zero;     // 終了位置

    private float elapsedTime;       // 経過時間		
    private Step step;              // 現在の処理状態
    /// <summary>
    /// Without a start position, Play starts the orb at the end position.
    /// </summary>
    private bool IsStartPosition;   // スタート位置を設定したかどうか

    // 初期化
    void Start()
    {
        // エフェクトプレハブを複製し各種情報をセットする
        orbEffect = Toolbox.ObjectManager.CreateObject(NAME_EFFECT) as GameObject;
        // If the effect or its particle system is not found, step stays Initialize and every Play
        // call returns false.
        if (orbEffect != null)
        {
            orbEffect.SetActive(false);
            orbEffect.transform.parent = gameObject.transform;
            GarbezaUIUtility.SetLayerRecursively(orbEffect, "GUI");
            // 軌跡エフェクトの描画順調整のため得ておく
            particle = orbEffect.transform.FindChild(PARTICLE_NAME).gameObject.GetComponent<ParticleSystem>();

            if (particle != null)
            {
                Material particleMaterial = particle.renderer.material;
                if (particleMaterial != null)
                {
                    // The trail material gets an explicit render queue value.
                    particleMaterial.renderQueue = RENDER_QUEUE;
                }

                step = Step.Ready;
            }
        }
    }

    // 毎フレーム呼ばれる
    void Update()
    {
        switch (step)
        {
            // 移動
            case Step.Move:
                // 経過時間計測
                elapsedTime += Time.deltaTime;
                // On the frame elapsedTime reaches MOVE_TIME, Reach places the orb exactly on the
                // end point instead of evaluating the curve.
                if (elapsedTime >= MOVE_TIME)
                {
                    Reach();    // 移動完了
                }
                else
                {
                    // 時間で移動度を算出
                    float value1 = (1.0f - elapsedTime) / MOVE_TIME;
                    float value2 = elapsedTime / MOVE_TIME;

                    Vector3 pos = startPosition * value1 * value1;
                    pos += 2.0f * controlPoint * value2 * value1;
                    pos += endPosition * value2 * value2;

                    // エフェクトを動かす
                    orbEffect.transform.position = pos;
                }
                break;

            // 軌跡エフェクト終了待ち
            case Step.Wait:
                // The effect is hidden only after every emitted particle has died, so the trail
                // fades out naturally.
                if (particle.particleCount == 0)
                {
                    step = Step.Finish;
                    orbEffect.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// 移動終了処理
    /// </summary>
    void Reach()
    {
        elapsedTime = 0.0f;
        step = Step.Wait;
        // The orb is snapped to the exact end position because the last Update frame can stop
        // short of it.
        orbEffect.transform.position = endPosition;

        particle.Stop();    // 軌跡のパーティクル終了

        // 完了時デリゲート呼び出し
        if (reachDelegate != null)
        {
            reachDelegate(this.gameObject);
        }
    }

    /// <summary>
    /// 開始位置設定
    /// </summary>
    /// <param name="position">開始位置</param>
    public void SetStartPosition(Vector3 position)
    {
        IsStartPosition = true;
        startPosition = position;

        // Before Start has run, orbEffect may not exist, so the position is only stored and
        // applied on Play.
        if (step != Step.Initialize)
        {
            orbEffect.transform.position = position;
        }
    }


    /// <summary>
    /// 終了位置設定
    /// </summary>
    /// <param name="position">終了位置</param>
    public void SetEndPosition(Vector3 position)
    {
        endPosition = position;
    }

    /// <summary>
    /// エフェクト再生
    /// </summary>
    public bool Play()
    {
        if (step != Step.Initialize)
        {
            if (!IsStartPosition)
            {
                startPosition = endPosition;
            }

            SetControlPoint();      // 制御点設定

            // 初期化
            elapsedTime = 0.0f;

            step = Step.Move;       // エフェクト移動させる

            // The trail starts emitting as the orb begins to move; Reach stops it.
            particle.Play();

            // オブジェクトを表示する
            orbEffect.SetActive(true);

            return true;
        }

        return false;
    }

    /// <summary>
    /// 制御点の設定
    /// </summary>
    void SetControlPoint()
    {
        // The control point takes its x from the end and its y from the start; e.g. start (0,0,0)
        // and end (4,2,0) give control (4,0,0), so the orb leaves moving along x and arrives
        // moving along y.
        controlPoint.x = endPosition.x;
        controlPoint.y = startPosition.y;
        controlPoint.z = (startPosition.z + endPosition.z) / 2.0f;
    }
}
