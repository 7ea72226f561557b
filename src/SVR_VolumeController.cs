/*
 * Keeps the master volume in PlayerPrefs. Start applies the saved value (1.0 if none) to
 * volumeSlider and AudioListener, and OnVolumeChanged saves and applies each new value at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SVR_VolumeController : MonoBehaviour
{
    // PlayerPrefsに保存するキー
    private const string VOLUME_KEY = "MasterVolume";
    public Slider volumeSlider; // ← InspectorでSliderをセット

    void Start()
    {
        // 保存された値を読み込み（なければ1.0）
        float savedValue = PlayerPrefs.GetFloat(VOLUME_KEY, 1.0f);

        // スライダーに反映＆音量設定
        volumeSlider.value = savedValue;
        AudioListener.volume = savedValue;
    }

    // スライダー変更時に呼ばれる関数
    public void OnVolumeChanged(float volume)
    {
        PlayerPrefs.SetFloat(VOLUME_KEY, volume);
        PlayerPrefs.Save(); // ← 明示的に保存
        AudioListener.volume = volume;
    }
}
