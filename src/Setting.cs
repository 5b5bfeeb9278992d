/*
 * Settings panel for sound effects and background music. Each flag lives in Global as 1 for on or
 * 0 for off, is saved under its own PlayerPrefs key and is mirrored by an on/off label sprite.
 * Turning music off mutes the AudioSource held by PreSetting, so PreSetting.Instance must be set
 * before Start or the callbacks run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
    public Sprite m_lableOn;
    public Sprite m_lableOff;
    public Image bgOn;
    public Image effectOn;
    public Image m_language;
    public Image m_languagePanel;

    public Toggle _bgOnToggle;
    public Toggle _effectOnToggle;
    private bool m_sound = true;
    private bool m_music = true;

    // Use this for initialization
    void Start()
    {
        // On open, a saved off flag is reflected: the toggle is set on, the off sprite is shown
        // and the value is written back. Flags that are on keep the inspector defaults.
        if (Global.In().effectOn == 0)
        {

            _effectOnToggle.isOn = true;
            effectOn.sprite = m_lableOff;
            Global.In().effectOn = 0;
            PlayerPrefs.SetInt("effectOn", Global.In().effectOn);
        }
        if (Global.In().bgMusicOn == 0)
        {
            _bgOnToggle.isOn = true;
            bgOn.sprite = m_lableOff;
            Global.In().bgMusicOn = 0;
            PlayerPrefs.SetInt("bgMusicOn", Global.In().bgMusicOn);

			PreSetting.Instance._bgMusic.mute=true;

        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Flips between 1 and 0; any value other than 1 counts as off and becomes 1.
    /// </summary>
    public void settingSoundCallBack()
    {
        if (Global.In().effectOn == 1)
        {
            effectOn.sprite = m_lableOff;
            Global.In().effectOn = 0;
        }
        else
        {
            effectOn.sprite = m_lableOn;
            Global.In().effectOn = 1;
        }
        PlayerPrefs.SetInt("effectOn", Global.In().effectOn);
    }

    public void settingMusicCallBack()
    {
        if (Global.In().bgMusicOn == 1)
        {
            bgOn.sprite = m_lableOff;
            Global.In().bgMusicOn = 0;
			PreSetting.Instance._bgMusic.mute=true;
        }
        else
        {
            bgOn.sprite = m_lableOn;
            Global.In().bgMusicOn = 1;
			PreSetting.Instance._bgMusic.mute=false;
        }
        PlayerPrefs.SetInt("bgMusicOn", Global.In().bgMusicOn);
    }

    public void showLanguage(Image _image)
    {
        // Shows or hides whichever image is passed in.
        _image.gameObject.SetActive(!_image.IsActive());
    }

    /// <summary>
    /// Shows the chosen sprite and closes the language panel; this method does not save the choice.
    /// </summary>
    public void selectLanguage(Sprite _sp)
    {
        m_language.sprite = _sp;
        m_languagePanel.gameObject.SetActive(false);
    }

}
