/*
 * Each frame sets this object's X rotation from its own Y rotation. A Y of 270 degrees is first
 * wrapped to -90, and its absolute value, 90, becomes the X angle, while Y and Z stay as they are.
 */
using UnityEngine;



public class LightBillboard : MonoBehaviour
{
    private void Update()
    {
        //なめらかな数値に書き換え

        float y = gameObject.transform.eulerAngles.y * Mathf.PI / 180;
        if (y > Mathf.PI) y -= 2 * Mathf.PI;

        gameObject.transform.eulerAngles = new Vector3(
                    Mathf.Abs(y * Mathf.Rad2Deg),
                    gameObject.transform.eulerAngles.y,
                    gameObject.transform.eulerAngles.z
            );
    }
}
