/*
 * Moves each star around the local origin in a flat circle of radius 5 on the XZ plane at 2 rad/s;
 * star i runs i × 5 s ahead, so star 1 leads star 0 by 10 rad.
 */
using UnityEngine;

public class FaintEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject[] stars;

    private float x;
    private float y;
    private float z;
    private float speed = 2f;
    private float radius = 5f;

    private void FixedUpdate()
    {
        for(int i = 0; i < stars.Length; i++)
        {
            x = Mathf.Cos((Time.time + i * 5) * speed) * radius;
            z = Mathf.Sin((Time.time + i * 5) * speed) * radius;
            y = 0;
            stars[i].transform.localPosition = new Vector3(x, y, z);
        }
    }
}
