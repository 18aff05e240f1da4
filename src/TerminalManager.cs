/*
 * Holds device display settings. Awake records the screen size and reduces it to an aspect ratio,
 * and Start reloads the saved graphic and frame-rate choices and applies the frame rate.
 */
using UnityEngine;

public class TerminalManager: SingletonBehaviour<TerminalManager>
{
    [SerializeField] int fps = 30;
    public int Fps
    {
        get { return fps; }
        set { fps = value; }
    }
    [SerializeField] int graphic = 1;
    public int Graphic
    {
        get { return graphic; }
        set { graphic = value; }
    }

    public static Vector2 screenSize;
	public static Vector2 aspect;
    public const int scalerX = 1136;
    public const int scalerY = 640;
    public static float spriteCorrection;


	protected override void Awake()
	{
		base.Awake();
        screenSize = new Vector2(Screen.width, Screen.height);
        int gcd = this.EuclideanAlgorithm((int)screenSize.x, (int) screenSize.y);
        aspect = new Vector2(screenSize.x / gcd, screenSize.y / gcd);
        AppDebug.Log("画面サイズ：" + screenSize);
		AppDebug.Log("最大公約数：" + gcd);
		AppDebug.Log("アスペクト比：" + aspect);


	}
	// Use this for initialization
	void Start () {

        // Saved values override the serialized defaults; a missing Graphic key gives 0, not the
        // field's 1.
        graphic = PlayerPrefs.GetInt("Graphic", 0);
        fps = PlayerPrefs.GetInt("Fps", 30);
        SetFps(fps);
    }


	//ユークリッド互除法
	int EuclideanAlgorithm(int x, int y){
		// Recursion keeps taking remainders: (1920,1080) gives 840, then (1080,840) gives 240,
		// (840,240) gives 120 and (240,120) gives 0, so 120 is returned and the aspect becomes
		// 16:9.
		int tmp = x % y;
		if (tmp != 0) {
			tmp = this.EuclideanAlgorithm(y, tmp);
		} else {
			return y;
		}
		return tmp;
	}

	public void SetFps(int num){
		AppDebug.Log("fps変更 : " + num);
		Application.targetFrameRate = num;
	}

	/// <summary>
	/// Only stores and saves the values; the new rate reaches Application.targetFrameRate when
	/// SetFps is called, as Start does on the next launch.
	/// </summary>
	public void UpdateSetting(int gra,int rate){
		graphic = gra;
		PlayerPrefs.SetInt("Graphic", gra);

		fps = rate;
		PlayerPrefs.SetInt("Fps", rate);
	}

}
