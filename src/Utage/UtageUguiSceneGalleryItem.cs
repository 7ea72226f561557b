/*
 * A scene-gallery entry button. Init stores the setting data and routes clicks to the caller's
 * callback. If the save data's gallery check passes for the scenario label, it shows the thumbnail
 * and localized title; otherwise it hides them and disables the button. For shown items it caches
 * the colour of the thumbnail's Image, or failing that its RawImage. OnSelect multiplies that
 * colour by focusBrightness, and OnDeselect restores it. Selection only recolours items whose Init
 * found such a graphic.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Utage
{
	/// <summary>
	/// シーンギャラリーのアイテム
	/// </summary>
	[AddComponentMenu("Utage/TemplateUI/UtageUguiSceneGalleryItem")]
	public class UtageUguiSceneGalleryItem : MonoBehaviour,ISelectHandler, IDeselectHandler
	{
		// 見開きTexture
		public AdvUguiLoadGraphicFile texture;

		// タイトル名
		public Text title;

		// データ
		protected AdvSceneGallerySettingData data;
		public AdvSceneGallerySettingData Data { get { return data; } }

		[Header("フォーカス設定")]
		[SerializeField]
		private float focusBrightness = 1.3f; // フォーカス時の明度倍率（1.0より大きいと明るくなる）
		
		/// <summary>
		/// Captured once in Init, before any selection, so OnDeselect restores the unfocused colour
		/// rather than a brightened one.
		/// </summary>
		private Color originalColor; // 元の色を保存
		private Image textureImage; // テクスチャの子要素のImageコンポーネント
		private RawImage textureRawImage; // テクスチャの子要素のRawImageコンポーネント（代替）
		/// <summary>
		/// Guards OnSelect and OnDeselect. Without it, a locked item would be recoloured with the
		/// default Color, which is fully transparent black, and its thumbnail would vanish.
		/// </summary>
		private bool isInitialized = false; // 初期化完了フラグ

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="data">データ</param>
		/// <param name="ButtonClickedEvent">ボタンクリックイベント</param>
		public virtual void Init(AdvSceneGallerySettingData data, Action<UtageUguiSceneGalleryItem> ButtonClickedEvent,AdvSystemSaveData saveData)
		{
			this.data = data;
			// A Button must be on this same object, or the next line throws. Each Init call adds
			// another listener, so calling it twice fires the callback twice.
			Button button = GetComponent<Button>();
			button.onClick.AddListener(() => 
			{
				ButtonClickedEvent(this);
			});

			// The result both enables the button and selects which branch below runs.
			bool interactable = saveData.GalleryData.CheckSceneLabels(data.ScenarioLabel);				
			button.interactable = interactable;
			if(!interactable)
			{
				texture.gameObject.SetActive(false);
				// Unity's bool conversion is false for a missing or destroyed Text, so the title
				// field may be left unassigned.
				if(title)
				{
					title.text = "";
				}
			}
			else
			{
				texture.gameObject.SetActive(true);
				texture.LoadTextureFile(data.ThumbnailPath);
				if(title )
				{
					title.text = data.LocalizedTitle;
				}
				
				// フォーカス用の色を保存（Image または RawImage）
				Debug.Log("SceneGalleryItem: 初期化開始 - " + gameObject.name);
				
				// 子要素のImageコンポーネントを直接参照
				textureImage = texture.GetComponent<Image>();
				Debug.Log("SceneGalleryItem: texture.GetComponent<Image>() = " + (textureImage != null ? "見つかった" : "null"));
				if (textureImage == null)
				{
					// GetComponentInChildren also checks descendants, which by default includes
					// only active ones.
					textureImage = texture.GetComponentInChildren<Image>();
					Debug.Log("SceneGalleryItem: texture.GetComponentInChildren<Image>() = " + (textureImage != null ? "見つかった" : "null"));
				}
				
				if( textureImage != null)
				{
					originalColor = textureImage.color;
					isInitialized = true;
					Debug.Log("SceneGalleryItem: 初期化完了(Image) - originalColor = " + originalColor.ToString());
				}
				else
				{
					Debug.LogWarning("SceneGalleryItem: Imageコンポーネントが見つかりません - " + gameObject.name);
					
					// Imageコンポーネントがない場合、RawImage を試す
					textureRawImage = texture.GetComponent<RawImage>();
					if (textureRawImage == null)
					{
						textureRawImage = texture.GetComponentInChildren<RawImage>();
					}
					
					if (textureRawImage != null)
					{
						originalColor = textureRawImage.color;
						isInitialized = true;
						Debug.Log("SceneGalleryItem: 初期化完了(RawImage) - originalColor = " + originalColor.ToString());
					}
					else
					{
						Debug.LogError("SceneGalleryItem: ImageもRawImageも見つかりません - " + gameObject.name);
					}
				}
			}
		}

		/// <summary>
		/// フォーカスを取得
		/// </summary>
		/// <param name="eventData"></param>
		public void OnSelect(BaseEventData eventData)
		{
			Debug.Log("SceneGalleryItem: OnSelect呼び出し - " + gameObject.name);
			Debug.Log("SceneGalleryItem: isInitialized = " + isInitialized + ", textureImage = " + (textureImage != null ? "あり" : "null") + ", textureRawImage = " + (textureRawImage != null ? "あり" : "null"));
			
			if (isInitialized)
			{
				// Example: an originalColor of (0.5, 0.5, 0.5, 1) times 1.3 gives (0.65, 0.65,
				// 0.65, 1.3). The next line resets alpha to 1.
				Color focusColor = originalColor * focusBrightness;
				focusColor.a = originalColor.a; // 透明度は変更しない
				
				if (textureImage != null)
				{
					textureImage.color = focusColor;
					Debug.Log("SceneGalleryItem: Image色変更実行 - " + originalColor.ToString() + " → " + focusColor.ToString());
				}
				else if (textureRawImage != null)
				{
					textureRawImage.color = focusColor;
					Debug.Log("SceneGalleryItem: RawImage色変更実行 - " + originalColor.ToString() + " → " + focusColor.ToString());
				}
			}
		}

		/// <summary>
		/// フォーカスを失ったとき
		/// </summary>
		/// <param name="eventData"></param>
		public void OnDeselect(BaseEventData eventData)
		{
			Debug.Log("SceneGalleryItem: OnDeselect呼び出し - " + gameObject.name);
			
			if (isInitialized)
			{
				if (textureImage != null)
				{
					textureImage.color = originalColor;
					Debug.Log("SceneGalleryItem: Image色を元に戻しました - " + originalColor.ToString());
				}
				else if (textureRawImage != null)
				{
					textureRawImage.color = originalColor;
					Debug.Log("SceneGalleryItem: RawImage色を元に戻しました - " + originalColor.ToString());
				}
			}
		}
	}
}
