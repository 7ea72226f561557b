/*
 * A sound-room list entry. Init stores the sound setting data, shows its localized title, and
 * passes this item to the given callback on each click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Utage
{
	/// <summary>
	/// サウンドルームのアイテム
	/// </summary>
	[AddComponentMenu("Utage/TemplateUI/UtageUguiSoundRoomItem")]
	public class UtageUguiSoundRoomItem : MonoBehaviour
	{
		// タイトル名
		public Text title;

		// データ
		protected AdvSoundSettingData data;
		public AdvSoundSettingData Data { get { return data; } }

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="data">データ</param>
		/// <param name="ButtonClickedEvent">ボタンクリックイベント</param>
		public virtual void Init(AdvSoundSettingData data, Action<UtageUguiSoundRoomItem> ButtonClickedEvent,int index)
		{
			this.data = data;
			// title is dereferenced without a check, so it must be assigned.
			title.text = data.LocalizedTitle;
			// Each Init call adds one more listener, so repeated calls fire the callback
			// repeatedly.
			GetComponent<Button>().onClick.AddListener(() =>
			{
				ButtonClickedEvent(this);
			});
		}
	}
}
