namespace Utage.Solitaire
{
	/// <summary>
	/// 実行するシナリオのラベル（SelectScenario がロード後に開く）
	/// </summary>
	public static class ExecuteScenario
	{
		public static string Label;
	}
}
