using UnityEngine;

/// <summary>
/// Sample mouse controlled fly camera
/// </summary>
public class MouseFly : MonoBehaviour
{

    /// <summary>
    /// The various axes of rotation to allow, used for restricting camera movement
    /// </summary>
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    #region Esc Menu Stuff

    // Basic variables such as how far left/right it can go and how sensative the mouse is when panning.
    public MouseFly.RotationAxes axes = MouseFly.RotationAxes.MouseXAndY;
    public float sensitivityX = 2.0f;
    public float sensitivityY = 1.0f;
    /// <summary>
    /// Yaw is read from the transform each frame, so these limits are not applied.
    /// </summary>
    private float minimumX = -360.0f;
    private float maximumX = 360.0f;
    private float minimumY = -60f;
    private float maximumY = 60f;
    float rotationY = 0.0f;

    public float mouseFlySpeedSlow = 2.0f;
    public float mouseFlySpeedFast = 10.0f;

    public bool lockCursor = true;

    #endregion

    void Update()
    {

        // Apply the cursor lock state
        Screen.lockCursor = lockCursor;

        if (Input.GetMouseButton(0))
        {
            // Left button flies fast and right button flies slow; holding both adds both speeds.
            transform.Translate(transform.forward * Time.deltaTime * mouseFlySpeedFast, Space.World);
        }

        if (Input.GetMouseButton(1))
        {
            transform.Translate(transform.forward * Time.deltaTime * mouseFlySpeedSlow, Space.World);
        }

        if (axes == RotationAxes.MouseXAndY)
        {
            // Read the mouse input axis
            float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            // Pitch is negated so moving the mouse up tilts the view up.
            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
        }
        else if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

            transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
        }
    }

    void Start()
    {
        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
    }
}
