/*
 * Draws an enemy's 2D collider outline in world space with a LineRenderer, redrawn every frame.
 * Awake adds the LineRenderer, finds EnemyBehavior on the same object and reads that component's
 * private enemyCollider field by reflection; if either is missing, the component disables itself.
 * Update draws only while the static global flag, the instance's own flag and the enemy's IsAlive
 * all hold, then traces a circle, box or capsule outline. Static members share one global switch
 * and a list of instances; instances join the list in Awake and leave it in OnDestroy, and the
 * global color and width setters walk that list.
 */
using UnityEngine;
using JalreTor;
using System.Reflection;
using System.Collections.Generic;

namespace JalreTor
{
    public class EnemyColliderVisualizer : MonoBehaviour
    {
        /// <summary>
        /// These serialized values are copied into the LineRenderer once, in SetupLineRenderer;
        /// after that, only the setter methods push changes to the live renderer.
        /// </summary>
        [Header("視覚化設定")]
        [SerializeField] private bool showCollider = true;
        [SerializeField] private Color colliderColor = Color.red;
        [SerializeField] private float lineWidth = 0.05f;
        /// <summary>
        /// The number of points used for circle and capsule outlines; the renderer's loop setting
        /// joins the last point back to the first.
        /// </summary>
        [SerializeField] private int circleSegments = 32;
        /// <summary>
        /// When this is left empty, CreateDefaultMaterial builds a separate material for this
        /// instance.
        /// </summary>
        [SerializeField] private Material lineMaterial;

        // グローバル表示フラグ
        private static bool globalVisualizationEnabled = false;

        // 全てのビジュアライザーインスタンスを管理
        private static System.Collections.Generic.List<EnemyColliderVisualizer> allVisualizers = new System.Collections.Generic.List<EnemyColliderVisualizer>();

        private LineRenderer lineRenderer;
        /// <summary>
        /// This collider is taken from EnemyBehavior's private field once, in Awake, and is not
        /// looked up again later.
        /// </summary>
        private Collider2D targetCollider;
        private EnemyBehavior enemyBehavior;
        private Material createdMaterial; // lineMaterial未設定時に作成したマテリアル

        /// <summary>
        /// The instance is registered before any check, so an instance that disables itself below
        /// stays in the shared list until OnDestroy removes it.
        /// </summary>
        void Awake()
        {
            // インスタンスを管理リストに追加
            allVisualizers.Add(this);

            // LineRendererコンポーネントを追加
            lineRenderer = gameObject.AddComponent<LineRenderer>();

            // EnemyBehaviorを取得
            enemyBehavior = GetComponent<EnemyBehavior>();
            // Disabling stops Update from running, which would otherwise dereference the missing
            // enemyBehavior every frame.
            if (enemyBehavior == null)
            {
                Debug.LogError("EnemyColliderVisualizer: EnemyBehaviorが見つかりません");
                enabled = false;
                return;
            }

            // EnemyColliderフィールドを取得してアクセス
            FieldInfo colliderField = typeof(EnemyBehavior).GetField("enemyCollider",
                BindingFlags.NonPublic | BindingFlags.Instance);

            // GetField returns null when EnemyBehavior has no non-public instance field with that
            // name; targetCollider then stays null and the next check disables this component.
            if (colliderField != null)
            {
                // The `as` cast yields null when the field holds no Collider2D, which is also
                // caught by the check below.
                targetCollider = colliderField.GetValue(enemyBehavior) as Collider2D;
            }

            if (targetCollider == null)
            {
                Debug.LogError("EnemyColliderVisualizer: enemyColliderが見つかりません");
                enabled = false;
                return;
            }

            // LineRendererの設定
            SetupLineRenderer();
        }

        void OnDestroy()
        {
            // リストから自分自身を削除
            allVisualizers.Remove(this);

            // 自前で作成したマテリアルを破棄
            if (createdMaterial != null) Destroy(createdMaterial);
        }

        private void SetupLineRenderer()
        {
            // マテリアルを設定
            lineRenderer.material = lineMaterial != null ? lineMaterial : CreateDefaultMaterial();

            // 線の色と太さを設定
            lineRenderer.startColor = colliderColor;
            lineRenderer.endColor = colliderColor;
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;

            // 線の設定
            lineRenderer.useWorldSpace = true;
            // Looping closes each shape, so the box needs only its four corners and the circle
            // never repeats its first point.
            lineRenderer.loop = true;
            // Draws the outline above renderers with a lower sorting order in the same sorting
            // layer.
            lineRenderer.sortingOrder = 100;
        }

        private Material CreateDefaultMaterial()
        {
            // When no material is assigned, each instance gets its own material, tinted with
            // colliderColor at setup and destroyed with the instance.
            Material mat = new Material(Shader.Find("Sprites/Default"));
            mat.color = colliderColor;
            createdMaterial = mat;
            return mat;
        }

        /// <summary>
        /// The outline is recomputed every frame from the current transform, so it follows the
        /// enemy as it moves. Unity's null comparison also turns true once the collider is
        /// destroyed, which hides the line.
        /// </summary>
        void Update()
        {
            // グローバル表示フラグと個別表示フラグが共にtrueで、かつ条件を満たす場合のみ描画
            bool shouldShow = globalVisualizationEnabled && showCollider && 
                             enemyBehavior.IsAlive && 
                             targetCollider != null;
            
            // Only the renderer is switched off, not this component, so drawing resumes as soon as
            // all the conditions hold again.
            if (!shouldShow)
            {
                lineRenderer.enabled = false;
                return;
            }

            lineRenderer.enabled = true;
            DrawCollider();
        }

        /// <summary>
        /// The first matching collider type wins. For any other Collider2D type nothing is written,
        /// so the renderer keeps whatever positions it already has.
        /// </summary>
        private void DrawCollider()
        {
            // CircleCollider2Dの場合
            if (targetCollider is CircleCollider2D circleCollider)
            {
                DrawCircleCollider(circleCollider);
            }
            // BoxCollider2Dの場合
            else if (targetCollider is BoxCollider2D boxCollider)
            {
                DrawBoxCollider(boxCollider);
            }
            // CapsuleCollider2Dの場合
            else if (targetCollider is CapsuleCollider2D capsuleCollider)
            {
                DrawCapsuleCollider(capsuleCollider);
            }
        }

        /// <summary>
        /// Only this transform's localScale is applied, to the offset and the radius. The larger
        /// axis scales the radius: radius 0.5 with scale (2, 1) gives 1.
        /// </summary>
        private void DrawCircleCollider(CircleCollider2D circleCollider)
        {
            // オフセットを考慮した中心座標
            Vector3 center = transform.position + Vector3.Scale(circleCollider.offset, transform.localScale);

            // ローカルスケールを考慮した半径
            float radius = circleCollider.radius * Mathf.Max(transform.localScale.x, transform.localScale.y);

            // 円を描く
            lineRenderer.positionCount = circleSegments;
            for (int i = 0; i < circleSegments; i++)
            {
                // The points are spaced 2π/circleSegments apart, so 32 segments gives 11.25°
                // steps. i stops one short of circleSegments, so no point repeats the start.
                float angle = (float)i / circleSegments * Mathf.PI * 2f;
                Vector3 point = center + new Vector3(
                    Mathf.Cos(angle) * radius,
                    Mathf.Sin(angle) * radius,
                    0f
                );
                lineRenderer.SetPosition(i, point);
            }
        }

        /// <summary>
        /// Only position and localScale are used, so the box is drawn axis-aligned and ignores
        /// rotation. For example, size (2, 1) with scale (1.5, 2) gives half-extents (1.5, 1). The
        /// corners run counter-clockwise from the bottom left.
        /// </summary>
        private void DrawBoxCollider(BoxCollider2D boxCollider)
        {
            // オフセットを考慮した中心座標
            Vector3 center = transform.position + Vector3.Scale(boxCollider.offset, transform.localScale);

            // サイズをローカルスケールで調整
            Vector2 size = boxCollider.size;
            size.x *= transform.localScale.x;
            size.y *= transform.localScale.y;

            // 半分のサイズ
            Vector3 halfSize = size * 0.5f;

            // 四角形の頂点を計算
            lineRenderer.positionCount = 4;
            lineRenderer.SetPosition(0, center + new Vector3(-halfSize.x, -halfSize.y, 0));
            lineRenderer.SetPosition(1, center + new Vector3(halfSize.x, -halfSize.y, 0));
            lineRenderer.SetPosition(2, center + new Vector3(halfSize.x, halfSize.y, 0));
            lineRenderer.SetPosition(3, center + new Vector3(-halfSize.x, halfSize.y, 0));
        }

        /// <summary>
        /// Like the box, the capsule outline ignores the transform's rotation. Each half of the
        /// point circle is shifted toward one end, and the lines that join the two shifted halves
        /// form the straight sides.
        /// </summary>
        private void DrawCapsuleCollider(CapsuleCollider2D capsuleCollider)
        {
            // オフセットを考慮した中心座標
            Vector3 center = transform.position + Vector3.Scale(capsuleCollider.offset, transform.localScale);

            // サイズをローカルスケールで調整
            Vector2 size = capsuleCollider.size;
            size.x *= transform.localScale.x;
            size.y *= transform.localScale.y;

            // The direction decides which scaled axis is the capsule's width and which is its
            // length.
            bool isVertical = capsuleCollider.direction == CapsuleDirection2D.Vertical;

            // 半径と矩形部分の長さを計算
            float diameter = isVertical ? size.x : size.y;
            float height = isVertical ? size.y : size.x;

            // "diameter" is the full width across the capsule, so radius is the real cap radius.
            // Vertical size (1, 3) gives radius 0.5 and rectHeight 2, with the cap centres at
            // ±1.
            float radius = diameter * 0.5f;
            float rectHeight = height - diameter;

            // カプセルを構成する線を描く
            int points = circleSegments;
            lineRenderer.positionCount = points;

            for (int i = 0; i < points; i++)
            {
                float angle = (float)i / points * Mathf.PI * 2f;
                Vector3 point;

                if (isVertical)
                {
                    // In a vertical capsule, angles in [0, π) go to the upper cap, raised by
                    // rectHeight/2, and the rest go to the lower cap. With size (1, 3), point 0 is
                    // (0.5, 1) and the point at π is (-0.5, -1).
                    if (angle >= 0 && angle < Mathf.PI)
                    {
                        // 上半球
                        point = center + new Vector3(
                            Mathf.Cos(angle) * radius,
                            rectHeight * 0.5f + Mathf.Sin(angle) * radius,
                            0f
                        );
                    }
                    else
                    {
                        // 下半球
                        point = center + new Vector3(
                            Mathf.Cos(angle) * radius,
                            -rectHeight * 0.5f + Mathf.Sin(angle) * radius,
                            0f
                        );
                    }
                }
                else // 水平カプセル
                {
                    // In a horizontal capsule, angles below π/2 or from 3π/2 upward form the right
                    // cap, shifted right by rectHeight/2. The middle half of the angles forms the
                    // left cap.
                    if (angle < Mathf.PI * 0.5f || angle >= Mathf.PI * 1.5f)
                    {
                        // 右半球
                        point = center + new Vector3(
                            rectHeight * 0.5f + Mathf.Cos(angle) * radius,
                            Mathf.Sin(angle) * radius,
                            0f
                        );
                    }
                    else
                    {
                        // 左半球
                        point = center + new Vector3(
                            -rectHeight * 0.5f + Mathf.Cos(angle) * radius,
                            Mathf.Sin(angle) * radius,
                            0f
                        );
                    }
                }

                lineRenderer.SetPosition(i, point);
            }
        }

        // 表示を切り替えるメソッド
        public void SetVisualizationEnabled(bool enabled)
        {
            // This affects only this instance and takes effect on the next Update; the global flag
            // must also be on for anything to show.
            showCollider = enabled;
        }

        // 色を変更するメソッド
        public void SetColliderColor(Color color)
        {
            // The stored field and the live renderer are both updated, and the material color is
            // set as well, since the default material is tinted with this color.
            colliderColor = color;
            if (lineRenderer != null)
            {
                lineRenderer.startColor = color;
                lineRenderer.endColor = color;
                if (lineRenderer.material != null)
                {
                    lineRenderer.material.color = color;
                }
            }
        }

        // 線の太さを変更するメソッド
        public void SetLineWidth(float width)
        {
            lineWidth = width;
            if (lineRenderer != null)
            {
                lineRenderer.startWidth = width;
                lineRenderer.endWidth = width;
            }
        }

        // 静的メソッドでグローバル表示を制御
        public static void SetGlobalVisualizationEnabled(bool enabled)
        {
            // As a static field, this switch is shared by every instance and keeps its value
            // across scene loads. It starts false, so no outline shows until something turns it
            // on.
            globalVisualizationEnabled = enabled;
            // The count includes instances that disabled themselves in Awake, because they stay
            // registered until they are destroyed.
            Debug.Log($"EnemyColliderVisualizer: 全体表示を{(enabled ? "ON" : "OFF")}にしました。アクティブなインスタンス数: {allVisualizers.Count}");
        }

        // 現在のグローバル表示状態を確認するメソッド
        public static bool IsGlobalVisualizationEnabled()
        {
            return globalVisualizationEnabled;
        }

        // グローバル表示を切り替える便利メソッド
        public static void ToggleGlobalVisualization()
        {
            SetGlobalVisualizationEnabled(!globalVisualizationEnabled);
        }

        // 静的メソッドで全インスタンスの色を設定
        public static void SetGlobalColliderColor(Color color)
        {
            // Only instances that exist now are changed. Instances created later start from their
            // own serialized colliderColor.
            foreach (var visualizer in allVisualizers)
            {
                // Unity's overloaded == makes this check true for destroyed objects as well as
                // real nulls, so those entries are skipped.
                if (visualizer != null)
                {
                    visualizer.SetColliderColor(color);
                }
            }
        }

        // 静的メソッドで全インスタンスの線の太さを設定
        public static void SetGlobalLineWidth(float width)
        {
            // As with color, only current instances are changed, and destroyed entries are
            // skipped.
            foreach (var visualizer in allVisualizers)
            {
                if (visualizer != null)
                {
                    visualizer.SetLineWidth(width);
                }
            }
        }

        // 現在有効なビジュアライザーの数を取得
        public static int GetActiveVisualizerCount()
        {
            // 無効なインスタンスを削除
            for (int i = allVisualizers.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps RemoveAt from shifting the entries not yet checked.
                // Unity's == treats destroyed objects as null, so those entries are pruned too.
                if (allVisualizers[i] == null)
                {
                    allVisualizers.RemoveAt(i);
                }
            }
            return allVisualizers.Count;
        }
    }
}
