using UnityEngine;


public class VibrateTest : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Vibrates every frame while any finger is on the screen, not once per touch.
        if (Input.touchCount > 0)
        {
            Handheld.Vibrate();
        }
    }
}
