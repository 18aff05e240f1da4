/*
 * Pooled footprint that is placed just above the ground, fades both stamp meshes to transparent
 * frame by frame, then returns itself to the pool.
 */
using UnityEngine;

public class FootStamp : PoolableParticle
{
    [SerializeField]
    private MeshRenderer stamp001;
    [SerializeField]
    private MeshRenderer stamp002;
    [SerializeField]
    private int destTime = 180;

    public override void Initialize()
    {
        base.Initialize();
        StartCoroutine(DestFade());
    }

    private System.Collections.IEnumerator DestFade()
    {
        var player = SingletonBehaviour<PlayerManager>.Instance.GetPlayer();
        // Alpha falls by 1/destTime each frame, 1/180 with the default 180, and the loop runs
        // while alpha is at least 0, so the fade lasts about 181 frames, about 3 s at 60 fps.
        var optimizedDestTime = 1f / destTime;
        var color = new Color(1f, 1f, 1f, 1f);
        Transform cameraTransform = Camera.main.transform;

        while (color.a >= 0f)
        {
            color.a -= optimizedDestTime;
            // Renderer.material makes a per-renderer material copy on first access, so each stamp
            // fades without changing the shared material.
            stamp001.material.color = color;
            stamp002.material.color = color;

            yield return null;
        }
        ReturnToPool();
    }

    public void SetTransform(float rotY)
    {
        var pos = base.gameObject.transform.localPosition;

        // Y is fixed at 0.01 whatever the spawn height, keeping x and z.
        base.gameObject.transform.localPosition = new Vector3(pos.x, 0.01f, pos.z);
        // rotY is written as the raw quaternion y component, not as an angle in degrees; x and z
        // become 0 and w is kept from the current rotation.
        base.gameObject.transform.localRotation = new Quaternion(0f, rotY, 0f, base.gameObject.transform.localRotation.w);

    }
}
