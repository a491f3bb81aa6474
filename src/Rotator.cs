using UnityEngine;

/// <summary>
/// Spins around z with speed degrees per second while turned on
/// </summary>
public class Rotator : MonoBehaviour 
{
    public float speed;
    private bool isRotating;

    public void Rotate(bool _on)
    {
        isRotating = _on;
    }

    void Update()
    {
        if (!isRotating)
            return;

        Vector3 angle = transform.localEulerAngles;
        angle.z += speed * Time.deltaTime;
        transform.localEulerAngles = angle;
    }
}
