/*
 * Spins the warning light and scales the LightShafts effect on each assigned light to the current
 * graphics setting, using the same settings table as the hand light.
 */
using UnityEngine;

public class RotateWarningLight : MonoBehaviour
{
    [SerializeField]
    private Light[] lights;
    private void Start()
    {
        // Unity measures angular velocity in radians per second, so this asks for 9 rad/s about
        // the world up axis. The object needs a Rigidbody.
        GetComponent<Rigidbody>().angularVelocity = Vector3.up * 9;

        GraphicSetting graphicSetting = (GraphicSetting)SingletonBehaviour<TerminalManager>.Instance.Graphic;

        for (int i = 0; i < lights.Length; i++)
        {
            LightShafts lightShafts = lights[i].GetComponent<LightShafts>();
            if (null != lightShafts)
            {
                // Low disables the effect, while Midium and High apply the 128- and 256-sample
                // settings. A light without LightShafts is skipped.
                switch (graphicSetting)
                {
                    case GraphicSetting.Low:
                        lightShafts.enabled = false;
                        break;
                    case GraphicSetting.Midium:
                        lightShafts.m_DepthThreshold = 0.01f;
                        lightShafts.m_ShadowmapRes = 128;
                        lightShafts.m_EpipolarSamples = 128;
                        lightShafts.m_EpipolarLines = 128;
                        lightShafts.m_InterpolationStep = 8;
                        break;
                    case GraphicSetting.High:
                        lightShafts.m_DepthThreshold = 20f;
                        lightShafts.m_ShadowmapRes = 256;
                        lightShafts.m_EpipolarSamples = 256;
                        lightShafts.m_EpipolarLines = 256;
                        lightShafts.m_InterpolationStep = 32;
                        break;
                }
            }
        }
    }
}
