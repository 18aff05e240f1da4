// Stand-in for the LightShafts image effect plug-in: it holds its settings and draws nothing.
using UnityEngine;

public class LightShafts : MonoBehaviour
{
    public float m_DepthThreshold;
    public int m_ShadowmapRes;
    public int m_EpipolarSamples;
    public int m_EpipolarLines;
    public int m_InterpolationStep;
}
