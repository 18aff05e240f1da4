/*
 * Plays a fading light flash. Each Flash method sets a starting intensity and a drop per step, and
 * FixedUpdate applies the intensity and lowers it until it goes negative.
 */
using UnityEngine;

public class ThunderLight : MonoBehaviour
{
    [SerializeField]
    Light flashLight;

    void Start()
    {
        pattern = ThunderPattern.None;
        power = 0;
    }

    void FixedUpdate()
    {
        switch (pattern)
        {
            case ThunderPattern.None:
                return;

            default:
                // For all three presets the last intensity written is 0, e.g. FlashLow goes 10,
                // 9.75, down to 0 over 41 steps, then the pattern returns to None.
                if (power < 0)
                {
                    power = 0;
                    pattern = ThunderPattern.None;
                }
                else
                {
                    flashLight.intensity = power;
                    power -= rate;
                }

                break;
        }
    }

    public void FlashLow()
    {
        power = 10f;
        rate = 0.25f;
        pattern = ThunderPattern.Flash001;
    }

    public void FlashMidium()
    {
        power = 20f;
        rate = 0.5f;
        pattern = ThunderPattern.Flash002;
    }

    public void FlashHigh()
    {
        power = 30f;
        rate = 1f;
        pattern = ThunderPattern.Flash003;
    }

    ThunderPattern pattern;
    float power;
    float rate;

    enum ThunderPattern
    {
        None,
        Flash001,
        Flash002,
        Flash003,
    }
}
