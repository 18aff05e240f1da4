/*
 * Each frame turns this object so its forward axis points at the main camera's position.
 */
using UnityEngine;



public class Billboard : MonoBehaviour
{
    private void Update()
    {
        gameObject.transform.LookAt(Camera.main.gameObject.transform.position);
    }
}
