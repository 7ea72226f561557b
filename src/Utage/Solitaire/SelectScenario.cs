/*
 * On start, a coroutine waits until the engine stops loading, then closes the title screen and
 * opens the main game at the label held in ExecuteScenario.Label.
 */
using System.Collections;
using UnityEngine;

namespace Utage.Solitaire
{
	/// <summary>
	/// シナリオ選択してゲーム開始
	/// </summary>
	public class SelectScenario : MonoBehaviour
	{
		[SerializeField]
		public AdvEngine Engine;

		[SerializeField]
		public UtageUguiTitle Title;

		[SerializeField]
		public UtageUguiMainGame MainGame;

		// Start is called before the first frame update
		void Start()
		{
			StartCoroutine(Execute());
		}

		IEnumerator Execute()
		{
			//ロード終了まで待つ
			yield return new WaitUntil(() => !Engine.IsLoading);

			//スタートラベルまで実行
			yield return StartCoroutine(ExecuteLabel());
		}

		IEnumerator ExecuteLabel()
		{
			// The label is read only after loading has finished, so any value set before this
			// scene started is used.
			string label = ExecuteScenario.Label;
			Title.Close();
			MainGame.OpenStartLabel(label);
			yield return null;
		}
	}
}
