/*
 * An on-screen virtual joystick driven by NGUI press and drag messages. A press records an anchor
 * point, clamped to a fixed world rectangle, and shows the sprites. Drags turn the offset from the
 * anchor to the current hit point into a unit direction, and offsets inside the deadzone count as
 * zero. The knob sprite follows the finger but stays within the drag limit. JoystickInput turns
 * that 2D motion into a flat world direction relative to the view camera. Start sizes the
 * clickable area to part of the UI screen and makes the drag area larger.
 */
using System;
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public UnityEngine.Camera m_ViewCamera;
    public UnityEngine.BoxCollider m_ClickableArea;
    public UnityEngine.BoxCollider m_DragableArea;
    public UISprite m_JoystickSprite;
    public UISprite m_JoystickBackground;
    public float m_ScreenHeightMultiplier = 1f;
    public float m_ScreenWidthMultiplier = 0.5f;
    private UnityEngine.Vector3 m_OriginalPressedPosition;
    private UnityEngine.Vector3 m_JoystickMotion;
    public float m_DragExtraArea = 0.25f;
    public float m_JoystickDragLimit = 0.05f;
    public float m_JoystickDeadzoneLimit = 0.02f;
    /// <summary>
    /// Fallback UI height, used only when no UIRoot exists; otherwise Start replaces it with the
    /// root's manualHeight.
    /// </summary>
    private float m_Height = 640f;
    private float m_Width;
    private bool m_JoystickActive;
    private bool m_ShowJoystick = true;
    public float m_MinXValue = 8.9f;
    public float m_MaxXValue = 9.765f;
    public float m_MinYValue = -0.765f;
    public float m_MaxYValue = 0.765f;
    public UnityEngine.KeyCode m_MoveLeft = UnityEngine.KeyCode.A;
    public UnityEngine.KeyCode m_MoveRight = UnityEngine.KeyCode.D;
    public UnityEngine.KeyCode m_MoveUp = UnityEngine.KeyCode.W;
    public UnityEngine.KeyCode m_MoveDown = UnityEngine.KeyCode.S;

    public UnityEngine.Vector3 RawJoystickInput
    {
        get
        {
            return this.m_JoystickMotion;
        }
    }

    public UnityEngine.Vector3 JoystickInput
    {
        get
        {
            // OnDrag normalizes the motion once it passes the deadzone, so its magnitude here is
            // either 0 or 1.
            if (this.m_JoystickMotion.magnitude <= this.m_JoystickDeadzoneLimit)
            {
                return new Vector3(0f, 0f, 0f);
            }
            if (this.m_ViewCamera != null)
            {
                // Screen y becomes ground z, so pushing up moves away from the camera. y is
                // dropped after the transform so that camera pitch does not tilt the movement, and
                // the result is then normalized again.
                UnityEngine.Vector3 groundMotion = new UnityEngine.Vector3(this.m_JoystickMotion.x, 0f, this.m_JoystickMotion.y);
                UnityEngine.Vector3 worldDirection = this.m_ViewCamera.transform.TransformDirection(groundMotion);
                worldDirection.y = 0f;
                worldDirection.Normalize();
                // The clamp caps the strength at 1; given OnDrag's normalization, the strength is
                // effectively always 1 past the deadzone.
                float strength = Mathf.Clamp01(groundMotion.magnitude);
                return worldDirection * strength;
            }
            return this.m_JoystickMotion;
        }
    }

    private void Start()
    {
        // Example: at 1920×1080 with manualHeight 640, the width is 640 × 1.78 ≈ 1138. The
        // clickable area is then about 569×640, and with 0.25 extra the drag area is about
        // 711×800.
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        if (UIRoot.list != null && UIRoot.list.Count > 0)
        {
            this.m_Height = (float)UIRoot.list[0].manualHeight;
        }
        this.m_Width = this.m_Height * aspectRatio;
        this.m_ClickableArea.size = new UnityEngine.Vector3(this.m_Width * this.m_ScreenWidthMultiplier, this.m_Height * this.m_ScreenHeightMultiplier, 0f);
        this.m_DragableArea.size = this.m_ClickableArea.size * (1f + this.m_DragExtraArea);
        this.m_JoystickSprite.gameObject.SetActiveRecursively(false);
        this.m_JoystickBackground.gameObject.SetActiveRecursively(false);
    }

    private void OnEnable()
    {
        // Any press still marked active is dropped, so the motion restarts from zero after
        // re-enabling.
        if (!this.m_ShowJoystick || this.m_JoystickActive)
        {
            this.m_JoystickActive = false;
            this.m_JoystickMotion = UnityEngine.Vector3.zero;
        }
        this.m_JoystickSprite.gameObject.SetActiveRecursively(false);
        this.m_JoystickBackground.gameObject.SetActiveRecursively(false);
    }

    private void OnPress(bool isDown)
    {
        if (isDown && this.m_ShowJoystick)
        {
            this.m_JoystickActive = true;
            this.m_OriginalPressedPosition = UICamera.lastHit.point;
            // The anchor is kept inside these world bounds (by default x 8.9 to 9.765 and y
            // ±0.765) even when the press lands outside them.
            this.m_OriginalPressedPosition.x = Mathf.Clamp(this.m_OriginalPressedPosition.x, this.m_MinXValue, this.m_MaxXValue);
            this.m_OriginalPressedPosition.y = Mathf.Clamp(this.m_OriginalPressedPosition.y, this.m_MinYValue, this.m_MaxYValue);
            this.m_JoystickSprite.gameObject.SetActiveRecursively(true);
            this.m_JoystickBackground.gameObject.SetActiveRecursively(true);
            this.m_JoystickSprite.transform.position = this.m_OriginalPressedPosition;
            this.m_JoystickBackground.transform.position = this.m_OriginalPressedPosition;
            // The zero-length drag sets the initial motion and places the knob at the anchor right
            // away.
            this.OnDrag(new UnityEngine.Vector2(0f, 0f));
        }
        else
        {
            this.m_JoystickActive = false;
            this.m_JoystickMotion = UnityEngine.Vector3.zero;
            this.m_JoystickSprite.gameObject.SetActiveRecursively(false);
            this.m_JoystickBackground.gameObject.SetActiveRecursively(false);
        }
    }

    public void OnDrag(UnityEngine.Vector2 delta)
    {
        if (this.m_JoystickActive)
        {
            UnityEngine.Vector3 point = UICamera.lastHit.point;
            // The delta argument is ignored; the position comes from NGUI's last raycast hit.
            this.m_JoystickMotion = point - this.m_OriginalPressedPosition;
            // Example with the 0.02 deadzone: an offset of (0.01, 0) becomes zero, while (0.03,
            // 0.04) has length 0.05 and becomes (0.6, 0.8).
            if (this.m_JoystickMotion.magnitude > this.m_JoystickDeadzoneLimit)
            {
                this.m_JoystickMotion.Normalize();
            }
            else
            {
                this.m_JoystickMotion = UnityEngine.Vector3.zero;
            }
            // Only the knob sprite is clamped; the motion is already a unit vector. An offset of
            // 0.1 along x places the knob 0.05 from the anchor. An offset of exactly 0.05 is not
            // clamped.
            if (UnityEngine.Vector3.Distance(point, this.m_OriginalPressedPosition) > this.m_JoystickDragLimit)
            {
                UnityEngine.Vector3 direction = this.m_JoystickMotion;
                direction.Normalize();
                point = this.m_OriginalPressedPosition + direction * this.m_JoystickDragLimit;
            }
            this.m_JoystickSprite.transform.position = point;
        }
    }
}
