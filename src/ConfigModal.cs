/*
 * Runs a settings dialog for BGM and SE volume, graphics level and frame rate. Start loads the
 * current volumes and TerminalManager settings into the sliders and highlight images. Slider
 * changes reach AudioManager at once, while graphics and frame-rate picks stay in fields until the
 * yes button sends them to TerminalManager. Cancel puts back the volumes read in Start. The yes
 * and cancel actions exist only after SetData is called.
 */
using UnityEngine;
using UnityEngine.UI;



public class ConfigModal : ModalController
{
    [SerializeField]
    private Slider bgmSlider;

    [SerializeField]
    private Text bgmText;

    [SerializeField]
    private Slider seSlider;

    [SerializeField]
    private Text seText;

    [SerializeField]
    private Button defaultButton;

    [SerializeField]
    private Button yesButton;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Button[] buttonList;

    [SerializeField]
    private Image[] graphicImageList;

    private int selectGraphic = 0;

    [SerializeField]
    private Image[] fpsImageList;

    private int selectFps = 0;

    private float bgmNowVolume;

    private float seNowVolume;
    


	private void Start()
	{
		bgmNowVolume = SingletonBehaviour<AudioManager>.Instance.GetValumeBGM();
        seNowVolume = SingletonBehaviour<AudioManager>.Instance.GetValumeSE();

        // Each slider value is the AudioManager volume times 10, so a volume of 0.7 shows as 7
        // here and as "70%" in the text.
        bgmSlider.value = bgmNowVolume * 10;
        seSlider.value = seNowVolume * 10;

        for(int i = 0; i < buttonList.Length; i++)
        {
            // Every button in buttonList plays the same click sound in addition to its own
            // handler.
            buttonList[i].onClick.AddListener ( () =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
            });
        }

        defaultButton.onClick.AddListener(() =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
        });

        for (int i = 0; i < graphicImageList.Length; i++)
        {
            // Only the image whose index equals the current graphics level is shown; if no index
            // matches, selectGraphic stays 0.
            if (SingletonBehaviour<TerminalManager>.Instance.Graphic != i)
            {
                graphicImageList[i].enabled = false;
            }
            else
            {
                graphicImageList[i].enabled = true;
                selectGraphic = SingletonBehaviour<TerminalManager>.Instance.Graphic;
            }
        }

        for(int i = 0; i < fpsImageList.Length; i++)
        {
            // Frame rate maps to an index in steps of 30: 30 fps is index 0 and 60 is index 1.
            // With integer division, 45 fps also lands on index 0.
            if((SingletonBehaviour<TerminalManager>.Instance.Fps/30) - 1 != i)
            {
                fpsImageList[i].enabled = false;
            }
            else
            {
                fpsImageList[i].enabled = true;
                selectFps = (SingletonBehaviour<TerminalManager>.Instance.Fps/30) - 1;
            }
        }

        ChangeValueBgm();
        ChangeValueSe();
    }

    /// <summary>
    /// Each call adds listeners without removing earlier ones, so the buttons' actions stack if
    /// this is called more than once.
    /// </summary>
    public void SetData(string text, System.Action<float, float> okCallback, System.Action cancelCallback, bool useButton = true)
    {
        if (useButton)
        {
            if (okCallback != null)
            {
                yesButton.onClick.AddListener(() =>
                {
                    // Turns the index back into a frame rate: index 1 gives 1 * 30 + 30 = 60.
                    SingletonBehaviour<TerminalManager>.Instance.UpdateSetting(selectGraphic, selectFps * 30 + 30);
                    // The slider values are divided back by 10, so a slider at 7 is passed as 0.7.
                    okCallback.Invoke(bgmSlider.value/10, seSlider.value/10);
                });
            }
            else
            {
                Debug.LogError("Null:SetButton.okCallback");
            }

            if (null != cancelButton)
            {
                cancelButton.onClick.AddListener(() =>
                {
                    // Undoes the live volume changes by restoring the values captured in Start;
                    // the graphics and frame-rate picks were never applied, so they need no undo.
                    SingletonBehaviour<AudioManager>.Instance.ChangeVolume(bgmNowVolume, seNowVolume);
                    cancelCallback();
                });
            }
            else
            {
                Debug.LogError("Null:SetButton.cancelButton");
            }
        }
        else
        {
            yesButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
        }
    }

    public void ChangeValueBgm()
    {
        // Both volumes are sent together, so this also re-applies the SE slider, and ChangeValueSe
        // does the same the other way round.
        SingletonBehaviour<AudioManager>.Instance.ChangeVolume(bgmSlider.value / 10, seSlider.value / 10);

        bgmText.text = (bgmSlider.value * 10).ToString() + "%";
    }

    public void ChangeValueSe()
    {
        SingletonBehaviour<AudioManager>.Instance.ChangeVolume(bgmSlider.value / 10, seSlider.value / 10);

        seText.text = (seSlider.value * 10).ToString() + "%";
    }

    /// <summary>
    /// level is an index into graphicImageList; a level outside the list hides every image and
    /// leaves selectGraphic unchanged.
    /// </summary>
    public void CheckGraphicButton(int level)
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
        for (int i = 0; i < graphicImageList.Length; i++)
        {
            if(level != i)
            {
                graphicImageList[i].enabled = false;
            }
            else
            {
                graphicImageList[i].enabled = true;
                selectGraphic = level;
            }
        }
    }

    /// <summary>
    /// fps is an index here, not a rate: index 0 is saved as 30 and index 1 as 60.
    /// </summary>
    public void CheckFpsButton(int fps)
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_4");
        for (int i = 0; i < fpsImageList.Length; i++)
        {
            if (fps != i)
            {
                fpsImageList[i].enabled = false;
            }
            else
            {
                fpsImageList[i].enabled = true;
                selectFps = fps;
            }
        }
    }

    /// <summary>
    /// Resets both sliders to 7, which is a volume of 0.7 shown as "70%", and applies it at once;
    /// the graphics and frame-rate picks are left as they are.
    /// </summary>
    public void Default()
    {
        bgmSlider.value = 7;
        seSlider.value = 7;

        ChangeValueBgm();
        ChangeValueSe();
    }
}
