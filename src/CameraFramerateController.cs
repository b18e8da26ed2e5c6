/*
 * Sets the application's target frame rate to 12 when this component starts.
 */
using UnityEngine;

public class CameraFramerateController : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 12;
    }
}
