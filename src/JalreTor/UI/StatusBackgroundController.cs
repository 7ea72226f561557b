/*
 * Tints a UI Image behind a status panel with a darker color while the game is paused
 * (Time.timeScale near zero) and the panel is active, and with a transparent color otherwise.
 * Start locates the panel and then either creates a child background object or reuses the panel's
 * own Image, then sizes and anchors it. Update polls the time scale each frame and recolors only
 * when the paused flag flips. Later calls depend on backgroundImage and backgroundRect, which only
 * setup assigns; while either is null, layout and coloring do nothing. The public setters store a
 * value and reapply the layout or the color at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace JalreTor.UI
{
    /// <summary>
    /// 状态面板背景显示控制器
    /// 在暂停时显示背景，正常游戏中隐藏背景
    /// </summary>
    public class StatusBackgroundController : MonoBehaviour
    {
        /// <summary>
        /// When false, the pause flag is ignored and pauseBackgroundColor is shown whenever the
        /// panel is active.
        /// </summary>
        [Header("Background Settings")]
        [SerializeField]
        private bool showBackgroundOnPauseOnly = true; // 只在暂停时显示背景
        /// <summary>
        /// Serves as the "shown" color in both modes, not only while paused.
        /// </summary>
        [SerializeField]
        private Color pauseBackgroundColor = new Color(0f, 0f, 0f, 0.5f); // 暂停时的背景颜色
        /// <summary>
        /// Also applied once at setup, before the first visibility check.
        /// </summary>
        [SerializeField]
        private Color normalBackgroundColor = new Color(0f, 0f, 0f, 0f); // 正常时的背景颜色（完全透明）

        /// <summary>
        /// Honored only together with useIndependentBackground; otherwise the size comes from the
        /// panel plus backgroundPadding.
        /// </summary>
        [Header("Background Size & Position")]
        [SerializeField]
        private bool useCustomSize = true; // 使用自定义尺寸
        [SerializeField]
        private Vector2 backgroundSize = new Vector2(300f, 400f); // 背景尺寸
        [SerializeField]
        private Vector2 backgroundOffset = Vector2.zero; // 背景偏移
        /// <summary>
        /// Added on each side, so (10, 10) grows the background by (20, 20) overall.
        /// </summary>
        [SerializeField]
        private Vector2 backgroundPadding = new Vector2(10f, 10f); // 背景内边距
        /// <summary>
        /// With no initializer this holds the enum's default value, UpperLeft.
        /// </summary>
        [Header("Background Anchor")]
        [SerializeField]
        private TextAnchor backgroundAnchor; // 背景锚点
        /// <summary>
        /// When false, the panel's own Image and RectTransform are used, and
        /// UpdateBackgroundSizeAndPosition never changes their size or position.
        /// </summary>
        [SerializeField]
        private bool useIndependentBackground = true; // 使用独立的背景对象

        [Header("Target Settings")]
        [SerializeField]
        private GameObject statusPanel; // 状态面板对象
        /// <summary>
        /// Read only by FindStatusPanel, through reflection on a private field.
        /// </summary>
        [SerializeField]
        private StatusDisplayUI statusDisplayUI; // StatusDisplayUI组件
        [Header("Auto Setup")]
        [SerializeField]
        private bool autoFindStatusPanel = true; // 自动查找状态面板

        /// <summary>
        /// Only used in direct mode; if it is off and the panel has no Image, setup logs an error
        /// and coloring stays disabled.
        /// </summary>
        [SerializeField]
        private bool autoCreateImage = true; // 如果没有Image组件则自动创建
        
        private Image backgroundImage; // 背景图片组件
        private GameObject backgroundObject; // 背景对象
        private RectTransform backgroundRect; // 背景RectTransform
        /// <summary>
        /// lastPauseState starts false and Start does not update it, so a game that starts paused
        /// recolors once more on the first Update.
        /// </summary>
        private bool isPaused = false;
        private bool lastPauseState = false;

        private void Start()
        {
            // Setup must come first because the visibility pass does nothing until backgroundImage
            // exists.
            SetupBackground();
            CheckPauseState();
            UpdateBackgroundVisibility();
        }

        private void Update()
        {
            // Polled every frame; there is no pause event to listen to.
            CheckPauseState();
            
            // 只有在暂停状态改变时才更新背景
            if (isPaused != lastPauseState)
            {
                UpdateBackgroundVisibility();
                // Recorded after recoloring, so each change of the flag triggers exactly one color
                // update.
                lastPauseState = isPaused;
            }
        }

        /// <summary>
        /// 设置背景
        /// </summary>
        private void SetupBackground()
        {
            // 自动查找状态面板
            FindStatusPanel();
            
            // Bailing here leaves backgroundImage and backgroundRect unset, so every later layout
            // and color call quietly does nothing.
            if (statusPanel == null)
            {
                Debug.LogError("StatusBackgroundController: StatusPanel not found!");
                return;
            }

            if (useIndependentBackground)
            {
                CreateIndependentBackground();
            }
            else
            {
                SetupDirectBackground();
            }

            // Reached in direct mode when the panel has no Image and autoCreateImage is off.
            if (backgroundImage == null)
            {
                Debug.LogError("StatusBackgroundController: Background Image component not found or created!");
                return;
            }

            // 设置初始颜色
            backgroundImage.color = normalBackgroundColor;

            // 设置背景尺寸和位置
            UpdateBackgroundSizeAndPosition();

            Debug.Log("StatusBackgroundController: Setup complete");
        }

        /// <summary>
        /// 查找状态面板
        /// </summary>
        private void FindStatusPanel()
        {
            // Searching is skipped when it is disabled or a panel is already assigned, for example
            // by SetStatusPanel.
            if (!autoFindStatusPanel || statusPanel != null)
                return;

            // 方法1：通过StatusDisplayUI组件查找
            if (statusDisplayUI != null)
            {
                // 通过反射获取私有字段
                var field = typeof(StatusDisplayUI).GetField("statusPanel", BindingFlags.NonPublic | BindingFlags.Instance);
                // GetField returns null if StatusDisplayUI has no private instance field with that
                // name; the search then falls through to the name lookup.
                if (field != null)
                {
                    statusPanel = field.GetValue(statusDisplayUI) as GameObject;
                }
            }

            // 方法2：通过名称查找
            if (statusPanel == null)
            {
                // GameObject.Find only returns active objects, so an inactive panel named
                // StatusPanel is not found here.
                statusPanel = GameObject.Find("StatusPanel");
            }

            // 方法3：通过父对象查找
            if (statusPanel == null)
            {
                // The walk starts at this object itself, so the controller may sit on the panel.
                // Both substrings must appear with that exact casing; "PlayerStatusPanel" matches,
                // but "statuspanel" does not.
                Transform parent = transform;
                while (parent != null)
                {
                    if (parent.name.Contains("Status") && parent.name.Contains("Panel"))
                    {
                        statusPanel = parent.gameObject;
                        break;
                    }
                    parent = parent.parent;
                }
            }
        }

        /// <summary>
        /// 创建独立的背景对象
        /// </summary>
        private void CreateIndependentBackground()
        {
            // 清理旧的背景对象
            if (backgroundObject != null)
            {
                // Destroyed immediately rather than at frame end, so a second setup through
                // SetStatusPanel does not leave two backgrounds under the panel.
                DestroyImmediate(backgroundObject);
            }

            // 创建新的背景对象
            backgroundObject = new GameObject("StatusBackground");
            // worldPositionStays is false, so the new object keeps local defaults relative to the
            // panel instead of being repositioned to preserve its world pose.
            backgroundObject.transform.SetParent(statusPanel.transform, false);
            // The first sibling is drawn first, so the background renders behind the panel's other
            // children.
            backgroundObject.transform.SetSiblingIndex(0); // 设置为最底层

            // 添加RectTransform
            backgroundRect = backgroundObject.AddComponent<RectTransform>();
            
            // 添加Image组件
            backgroundImage = backgroundObject.AddComponent<Image>();

            Debug.Log("StatusBackgroundController: Independent background object created");
        }

        /// <summary>
        /// 设置到现有对象
        /// </summary>
        private void SetupDirectBackground()
        {
            // Both come from the panel itself; no new child is created in this mode.
            backgroundImage = statusPanel.GetComponent<Image>();
            backgroundRect = statusPanel.GetComponent<RectTransform>();

            if (backgroundImage == null && autoCreateImage)
            {
                backgroundImage = statusPanel.AddComponent<Image>();
                Debug.Log("StatusBackgroundController: Background Image component created");
            }
        }

        /// <summary>
        /// 更新背景尺寸和位置
        /// </summary>
        private void UpdateBackgroundSizeAndPosition()
        {
            if (backgroundRect == null)
                return;

            // The custom size wins only for an independent background; in direct mode neither
            // branch runs and the panel keeps its own layout.
            if (useCustomSize && useIndependentBackground)
            {
                // 使用自定义尺寸
                backgroundRect.sizeDelta = backgroundSize;
                SetBackgroundAnchorAndPosition();
            }
            else if (useIndependentBackground)
            {
                // 根据状态面板尺寸自动计算
                RectTransform statusRect = statusPanel.GetComponent<RectTransform>();
                if (statusRect != null)
                {
                    // sizeDelta equals the panel's real size only when its anchors meet at a
                    // single point. Example: a 200x100 panel with padding (10, 10) gives 220x120.
                    Vector2 autoSize = statusRect.sizeDelta + backgroundPadding * 2f;
                    backgroundRect.sizeDelta = autoSize;
                    SetBackgroundAnchorAndPosition();
                }
            }
        }

        /// <summary>
        /// 设置背景锚点和位置
        /// </summary>
        private void SetBackgroundAnchorAndPosition()
        {
            if (backgroundRect == null)
                return;

            // 根据锚点设置位置（按实际尺寸：自定义尺寸或面板加内边距）
            Vector2 size = backgroundRect.sizeDelta;
            Vector2 anchorMin, anchorMax, anchoredPosition;

            // Each case pins both anchors to one edge or corner of the panel and shifts by half
            // the size, so with the default centered pivot the background's matching edge lies on
            // that panel edge. Example: UpperLeft at 300x400 gives (150, -200), putting the
            // top-left corner on the panel's top-left.
            switch (backgroundAnchor)
            {
                case TextAnchor.UpperLeft:
                    anchorMin = anchorMax = new Vector2(0f, 1f);
                    anchoredPosition = new Vector2(size.x * 0.5f, -size.y * 0.5f);
                    break;
                case TextAnchor.UpperCenter:
                    anchorMin = anchorMax = new Vector2(0.5f, 1f);
                    anchoredPosition = new Vector2(0, -size.y * 0.5f);
                    break;
                case TextAnchor.UpperRight:
                    anchorMin = anchorMax = new Vector2(1f, 1f);
                    anchoredPosition = new Vector2(-size.x * 0.5f, -size.y * 0.5f);
                    break;
                case TextAnchor.MiddleLeft:
                    anchorMin = anchorMax = new Vector2(0f, 0.5f);
                    anchoredPosition = new Vector2(size.x * 0.5f, 0);
                    break;
                case TextAnchor.MiddleCenter:
                    anchorMin = anchorMax = new Vector2(0.5f, 0.5f);
                    anchoredPosition = Vector2.zero;
                    break;
                case TextAnchor.MiddleRight:
                    anchorMin = anchorMax = new Vector2(1f, 0.5f);
                    anchoredPosition = new Vector2(-size.x * 0.5f, 0);
                    break;
                case TextAnchor.LowerLeft:
                    anchorMin = anchorMax = new Vector2(0f, 0f);
                    anchoredPosition = new Vector2(size.x * 0.5f, size.y * 0.5f);
                    break;
                case TextAnchor.LowerCenter:
                    anchorMin = anchorMax = new Vector2(0.5f, 0f);
                    anchoredPosition = new Vector2(0, size.y * 0.5f);
                    break;
                case TextAnchor.LowerRight:
                    anchorMin = anchorMax = new Vector2(1f, 0f);
                    anchoredPosition = new Vector2(-size.x * 0.5f, size.y * 0.5f);
                    break;
                // Only reached for values outside the nine named anchors; it pins to the top-left
                // with no half-size shift.
                default:
                    anchorMin = anchorMax = new Vector2(0f, 1f);
                    anchoredPosition = Vector2.zero;
                    break;
            }

            backgroundRect.anchorMin = anchorMin;
            backgroundRect.anchorMax = anchorMax;
            // The offset is added after anchoring, so it moves the background relative to the
            // chosen edge.
            backgroundRect.anchoredPosition = anchoredPosition + backgroundOffset;
        }

        /// <summary>
        /// 检查暂停状态
        /// </summary>
        private void CheckPauseState()
        {
            // 检查游戏是否暂停
            isPaused = Mathf.Approximately(Time.timeScale, 0f);
        }

        /// <summary>
        /// 更新背景可见性
        /// </summary>
        private void UpdateBackgroundVisibility()
        {
            if (backgroundImage == null)
                return;

            // The two modes differ only in whether the pause flag is required; both still need the
            // panel to be active.
            if (showBackgroundOnPauseOnly)
            {
                // 只在暂停时显示背景
                if (isPaused && IsStatusPanelActive())
                {
                    backgroundImage.color = pauseBackgroundColor;
                }
                else
                {
                    backgroundImage.color = normalBackgroundColor;
                }
            }
            else
            {
                // 状态面板激活时始终显示背景
                if (IsStatusPanelActive())
                {
                    backgroundImage.color = pauseBackgroundColor;
                }
                else
                {
                    backgroundImage.color = normalBackgroundColor;
                }
            }
        }

        /// <summary>
        /// 检查状态面板是否激活
        /// </summary>
        /// <returns>状态面板是否激活</returns>
        private bool IsStatusPanelActive()
        {
            // activeSelf ignores the parents, so a panel under an inactive parent still counts as
            // active here.
            return statusPanel != null && statusPanel.activeSelf;
        }

        /// <summary>
        /// 手动设置背景尺寸
        /// </summary>
        /// <param name="size">新的背景尺寸</param>
        public void SetBackgroundSize(Vector2 size)
        {
            // The new size has a visible effect only when useCustomSize and
            // useIndependentBackground are both true.
            backgroundSize = size;
            UpdateBackgroundSizeAndPosition();
        }

        /// <summary>
        /// 手动设置背景偏移
        /// </summary>
        /// <param name="offset">新的背景偏移</param>
        public void SetBackgroundOffset(Vector2 offset)
        {
            backgroundOffset = offset;
            UpdateBackgroundSizeAndPosition();
        }

        /// <summary>
        /// 手动设置背景内边距
        /// </summary>
        /// <param name="padding">新的背景内边距</param>
        public void SetBackgroundPadding(Vector2 padding)
        {
            // Padding matters only in the independent mode without a custom size.
            backgroundPadding = padding;
            UpdateBackgroundSizeAndPosition();
        }

        /// <summary>
        /// 手动设置背景锚点
        /// </summary>
        /// <param name="anchor">新的背景锚点</param>
        public void SetBackgroundAnchor(TextAnchor anchor)
        {
            backgroundAnchor = anchor;
            UpdateBackgroundSizeAndPosition();
        }

        /// <summary>
        /// 设置背景显示模式
        /// </summary>
        /// <param name="pauseOnly">是否只在暂停时显示</param>
        public void SetBackgroundMode(bool pauseOnly)
        {
            showBackgroundOnPauseOnly = pauseOnly;
            UpdateBackgroundVisibility();
        }

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        /// <param name="pauseColor">暂停时的背景颜色</param>
        /// <param name="normalColor">正常时的背景颜色</param>
        public void SetBackgroundColors(Color pauseColor, Color normalColor)
        {
            pauseBackgroundColor = pauseColor;
            normalBackgroundColor = normalColor;
            UpdateBackgroundVisibility();
        }

        /// <summary>
        /// 单独设置暂停背景颜色
        /// </summary>
        /// <param name="color">新的暂停背景颜色</param>
        public void SetPauseBackgroundColor(Color color)
        {
            pauseBackgroundColor = color;
            // Recolors only when the pause color could be the one shown; the panel must still be
            // active for it to appear.
            if (isPaused || !showBackgroundOnPauseOnly)
            {
                UpdateBackgroundVisibility();
            }
        }

        /// <summary>
        /// 单独设置正常背景颜色
        /// </summary>
        /// <param name="color">新的正常背景颜色</param>
        public void SetNormalBackgroundColor(Color color)
        {
            normalBackgroundColor = color;
            // While paused, the refresh is skipped and the new color takes effect at the next
            // visibility update.
            if (!isPaused)
            {
                UpdateBackgroundVisibility();
            }
        }

        /// <summary>
        /// 强制更新背景
        /// </summary>
        public void ForceUpdateBackground()
        {
            // Useful after the panel is resized or shown, because Update recolors only when the
            // pause state changes.
            UpdateBackgroundSizeAndPosition();
            UpdateBackgroundVisibility();
        }

        /// <summary>
        /// 设置状态面板引用
        /// </summary>
        /// <param name="panel">状态面板对象</param>
        public void SetStatusPanel(GameObject panel)
        {
            // Rerunning setup skips the search, since the panel is now set. In independent mode it
            // destroys the previous background and builds a new one under this panel.
            statusPanel = panel;
            SetupBackground();
            UpdateBackgroundVisibility();
        }

        /// <summary>
        /// Unity calls this when an inspector value changes; it is limited to play mode after
        /// setup, so edits to the fields apply immediately.
        /// </summary>
        private void OnValidate()
        {
            // 编辑器中实时更新
            if (Application.isPlaying && backgroundImage != null)
            {
                UpdateBackgroundSizeAndPosition();
                UpdateBackgroundVisibility();
            }
        }
    }
}
