/*
 * Plays the union cut-in: two character images and their combined form appear over a background
 * while the game is paused. StartCutIn sizes and fills the images, pauses time, hides the main UI
 * canvas and stores a completion callback, then hands the player's SurpriseIcon the surprise
 * animation and the start of the first cut-in phase. Named events on animEvent, registered in
 * Start, play sound effects and the particle. Finish undoes the setup, resumes time and runs the
 * stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CutIn : MonoBehaviour
{
    [SerializeField]
    private float imageLength = 128f;

    [SerializeField]
    private GameObject bg;

    [SerializeField]
    private Image character01;
    [SerializeField]
    private RectTransform charaTrans01;
    [SerializeField]
    private Image character02;
    [SerializeField]
    private RectTransform charaTrans02;
    [SerializeField]
    private Image unionCharacter;

    [SerializeField]
    private ParticleSystem particle;

    [SerializeField]
    private Canvas uiCanvas;

    [SerializeField]
    private Material material;

    private int charaId01 = 5107; //仮の値
    private int charaId02 = 6103; //同じく
    private int unionId = 7101;

    private float timeCount;

    private bool isStart;

    [SerializeField]
    private AnimationEvent animEvent;

    private Action endCallback;

    /// <summary>
    /// Each name is bound to an action on animEvent: four play sound effects, and "effect" plays
    /// the particle, as StartParticle does.
    /// </summary>
    private void Start()
    {
        animEvent.SetAction("cutIn", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_cutIn");
        });

        animEvent.SetAction("entry", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_entry"); ;
        });

        animEvent.SetAction("union", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_union");
        });

        animEvent.SetAction("appearance", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_appearance");
        });

        animEvent.SetAction("effect", () =>
        {
            particle.Play();
        });
    }

    /// <summary>
    /// id_01 and id_02 are looked up in the enemy album for their layout pattern, and all three ids
    /// get their sprites from GameManager; id_union only supplies a sprite.
    /// </summary>
    public void StartCutIn(int id_01, int id_02, int id_union, Action callback = null)
    {
        gameObject.SetActive(true);

        AlbumCharaPattern albumCharaPattern01 = Master.EnemysAlbum.Instance.GetEnemyAlbumDataByEnemyID(id_01).albumCharaPattern;
        AlbumCharaPattern albumCharaPattern02 = Master.EnemysAlbum.Instance.GetEnemyAlbumDataByEnemyID(id_02).albumCharaPattern;

        // With imageLength 128, Default and Width give a 256×256 image and Height gives 128×256;
        // any other pattern keeps the size left by the previous cut-in.
        switch(albumCharaPattern01)
        {
            case AlbumCharaPattern.Default:
            case AlbumCharaPattern.Width:
                charaTrans01.sizeDelta = new Vector2(imageLength * 2, imageLength * 2);
                break;

            case AlbumCharaPattern.Height:
                charaTrans01.sizeDelta = new Vector2(imageLength * 1, imageLength * 2);
                break;
        }

        switch (albumCharaPattern02)
        {
            case AlbumCharaPattern.Default:
            case AlbumCharaPattern.Width:
                charaTrans02.sizeDelta = new Vector2(imageLength * 2, imageLength * 2);
                break;

            case AlbumCharaPattern.Height:
                charaTrans02.sizeDelta = new Vector2(imageLength * 1, imageLength * 2);
                break;
        }

        // Time is paused here, before the animations start, and only Finish sets it back to 1.
        Time.timeScale = 0f;
        charaId01 = id_01;
        charaId02 = id_02;
        unionId = id_union;

        character01.sprite = SingletonBehaviour<GameManager>.Instance.GetSprite(charaId01);
        character02.sprite = SingletonBehaviour<GameManager>.Instance.GetSprite(charaId02);
        unionCharacter.sprite = SingletonBehaviour<GameManager>.Instance.GetSprite(unionId);

        bg.SetActive(true);
        // The main UI canvas stays hidden for the whole cut-in until Finish re-enables it.
        uiCanvas.enabled = false;

        // A null callback clears any earlier endCallback, so Finish does not run it again.
        endCallback = callback;

        isStart = true;
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_happening");

        // One action plays the surprise animation on the player's SurpriseIcon; the other starts
        // phase 1 of the cut-in animation.
        SingletonBehaviour<PlayerManager>.Instance.GetPlayer().SurpriseIcon.StartAction(() => { SingletonBehaviour<PlayerManager>.Instance.GetPlayer().SurpriseIcon.EventAnimation.Play("anim_Surprise"); }, () => { animEvent.EventAnimation.Play("anim_CutIn_Phase1"); });
    }

    /// <summary>
    /// Runs the cut-in with the stored ids, which are the field defaults or the last StartCutIn
    /// values, loading sprites by id from the album modal texture folder. It does not activate the
    /// object, size the images, replace endCallback or play the surprise icon.
    /// </summary>
    public void CutInTest()
    {
        Time.timeScale = 0f;
        // Each sprite is assigned in its load callback, whenever that load completes.
        ResourceContainer.GetSprite("Texture/Character/AlbumModal/", charaId01.ToString(), (Sprite sprite) => { character01.sprite = sprite; });
        ResourceContainer.GetSprite("Texture/Character/AlbumModal/", charaId02.ToString(), (Sprite sprite) => { character02.sprite = sprite; });
        ResourceContainer.GetSprite("Texture/Character/AlbumModal/", unionId.ToString(), (Sprite sprite) => { unionCharacter.sprite = sprite; });

        bg.SetActive(true);
        uiCanvas.enabled = false;
        isStart = true;

        animEvent.EventAnimation.Play("anim_CutIn_Phase1");
    }

    private void StartParticle()
    {
        particle.Play();
    }

    /// <summary>
    /// Time is resumed and the object deactivated before endCallback runs. endCallback is not
    /// cleared, so a second Finish without a new StartCutIn runs it again.
    /// </summary>
    private void Finish()
    {
        character01.sprite = null;
        character02.sprite = null;
        unionCharacter.sprite = null;
        bg.SetActive(false);
        isStart = false;
        uiCanvas.enabled = true;
        Time.timeScale = 1f;
        gameObject.SetActive(false);

        if(endCallback != null)
        {
            endCallback();
        }
    }
}
