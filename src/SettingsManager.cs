/*
 * Connects the sound and music sliders to SoundManager's global volumes and keeps both values in
 * PlayerPrefs. Instance finds an existing component in the scene or creates a new GameObject to
 * hold one. On Awake, the saved volumes are loaded into the sliders and applied before the change
 * listeners are attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    static SettingsManager instance;

    public static SettingsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SettingsManager>();

                if (instance == null)
                {
                    instance = new GameObject("SettingsManager", typeof(SettingsManager)).
                        GetComponent<SettingsManager>();
                }
            }

            return instance;
        }
    }

    [Header("GUI")] public Slider soundSlider;
    public Slider musicSlider;

    public Text licensesText;

    void Awake()
    {
        LoadPlayerPrefs();

        // Both sliders share one handler, which re-reads both slider values and rewrites both
        // volumes and both prefs.
        soundSlider.onValueChanged.AddListener(a => OnSoundValueChanged());
        musicSlider.onValueChanged.AddListener(a => OnSoundValueChanged());
    }

    private void OnSoundValueChanged()
    {
        SoundManager.globalSoundsVolume = soundSlider.value;
        SoundManager.globalMusicVolume = musicSlider.value;
        PlayerPrefs.SetFloat("soundVolume", soundSlider.value);
        PlayerPrefs.SetFloat("musicVolume", musicSlider.value);
    }

    private void LoadPlayerPrefs()
    {
        // Uses 1.0 when nothing is saved. The slider clamps the value to its own range.
        soundSlider.value = PlayerPrefs.GetFloat("soundVolume", 1.0f);
        musicSlider.value = PlayerPrefs.GetFloat("musicVolume", 1.0f);
        // The listeners are attached only after this method returns, so the handler is called
        // directly here to push the loaded volumes to SoundManager.
        OnSoundValueChanged();
    }
}
