/*
 * A gate state machine advanced every frame. In MOVING, the gate rises while a switch has
 * activated it and otherwise sinks slowly back to its start. On reaching m_MaxHeight it becomes
 * LIFTED and hides the switch particles. After m_MaxLiftTime a coroutine sets FALLING, which drops
 * the gate faster to its start, returns it to MOVING and restores the particles. DestroyPortcullis
 * freezes everything until RepairPortcullis resets it. The collider is enabled when a rise starts
 * and disabled once the gate is back at its start.
 */
using System.Collections;
using UnityEngine;

public class PortcullisBehaviour : MonoBehaviour
{
    public enum GateState
    {       
        LIFTED,
        FALLING,
        MOVING,
    }       
    
    /// <summary>
    /// True while a switch-triggered rise is in progress. It is cleared on reaching the top, by
    /// StopGoingUp, or when the gate is destroyed.
    /// </summary>
    private bool m_Activated;    
    public bool m_IsDead;
    private float m_MaxHeight;
    private Vector3 m_InitialPosition;
    private float m_UpSpeed = 10f;
    private float m_DownSpeed = 0.7f;
    private float m_FallingSpeed = 1.5f;
    private float m_MaxLiftTime = 6.0f;
    private float m_MaxUpTime = 0.4f;
    private float m_RotSpeedSwitchUp = 200f;
    private float m_RotSpeedSwitchDown = 50f;
    private float m_RotSpeedSwitchFall = 500f;
    public BoxCollider m_PortcullisCollider;
    public GateState m_State = GateState.MOVING;
    public Transform[] m_Switches;
    public PortcullisSwitch[] m_SwitchesColliders;
    /// <summary>
    /// When set, a switch hit raises the gate for only m_MaxUpTime seconds before it sinks back,
    /// instead of rising all the way to LIFTED.
    /// </summary>
    public bool m_AllowDownMovement;
    public GameObject
        m_PortcullisDestroyEffect;

    private void Awake()
    {
        this.m_InitialPosition = transform.position;
        // The collider starts disabled and is enabled only when ActivatePorticullis starts a rise.
        this.m_PortcullisCollider.enabled = false;
    }

	private void Update()
    {
        this.ManagePorticullis();
	}

    public bool IsLifted()
    {
        // PortcullisDamage applies damage only while this returns true.
        if (m_State == GateState.LIFTED)
            return true;
        return false;
    }

    private void ManagePorticullis()
    {
        // A dead gate does not move. LIFTED does nothing here because the StopLift coroutine ends
        // it.
        if (!this.m_IsDead)
        {
            switch (this.m_State)
            {
                case GateState.LIFTED:
                    break;
                case GateState.FALLING:
                    this.Falling();
                    break;
                case GateState.MOVING:
                    if (this.m_Activated)
                    {
                        this.MovePorticullisUp();
                    }
                    else
                    {
                        this.MovePorticullisDown();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void MovePorticullisUp()
    {
        // Movement is scaled by frame time: at 10 units per second, a 0.02 s frame moves the gate
        // 0.2.
        Vector3 _NewPosition = this.transform.position + (Vector3.up * Time.deltaTime * this.m_UpSpeed);

        if (_NewPosition.y < this.m_MaxHeight)
        {
            this.transform.position = _NewPosition;
            this.RotateSwitches(this.m_RotSpeedSwitchUp, 1);
        }
        else
        {
            // Snapping to the exact height discards any overshoot. Passing false hides the switch
            // particles but leaves their colliders on.
            this.transform.position = new Vector3(this.transform.position.x, this.m_MaxHeight, this.transform.position.z);
            this.m_State = GateState.LIFTED;
            this.m_Activated = false;
            base.StartCoroutine(this.StopLift(this.m_MaxLiftTime));
            foreach (PortcullisSwitch _Switch in this.m_SwitchesColliders)
            {
                _Switch.DeactivateSwitch(false);
            }
        }
    }

    private void RotateSwitches(float rotSpeed, int direction)
    {
        foreach (Transform _Switch in this.m_Switches)
        {
            // direction flips the rotation axis. Rising and falling turn the switches one way, at
            // different speeds, and sinking turns them the other way.
            _Switch.Rotate(direction * Vector3.up, Time.deltaTime * rotSpeed);
        }
    }

    private void MovePorticullisDown()
    {
        // Unity's Vector3 != compares approximately, so a gate resting at its start does nothing
        // here.
        if (this.transform.position != this.m_InitialPosition)
        {
            Vector3 _NewPosition = this.transform.position - (Vector3.up * Time.deltaTime * this.m_DownSpeed);
            
            // Sinking runs at 0.7 units per second. Once the next step would reach or pass the
            // start, the gate snaps there and the collider turns off, while the state stays
            // MOVING.
            if (_NewPosition.y > this.m_InitialPosition.y)
            {
                RotateSwitches(this.m_RotSpeedSwitchDown, -1);
                this.transform.position = _NewPosition;
            }
            else
            {
                this.transform.position = this.m_InitialPosition;
                this.m_PortcullisCollider.enabled = false;
            }
        }
    }

    private void Falling()
    {
        // The drop from the top runs at 1.5 units per second, about twice the normal sinking
        // speed.
        if (this.transform.position != this.m_InitialPosition)
        {
            Vector3 _NewPosition = this.transform.position - (Vector3.up * Time.deltaTime * this.m_FallingSpeed);

            if (_NewPosition.y > this.m_InitialPosition.y)
            {
                this.RotateSwitches(this.m_RotSpeedSwitchFall, 1);
                this.transform.position = _NewPosition;
            }
            else
            {
				this.transform.position = this.m_InitialPosition;				
                this.m_State = GateState.MOVING;
                this.m_PortcullisCollider.enabled = false;
                foreach (PortcullisSwitch _Switch in this.m_SwitchesColliders)
                {
                    // Passing false restores only the particles; the switch colliders were never
                    // turned off on lifting.
                    _Switch.ActivateSwitch(false);
                }
            }
        }
    }

    public void ActivatePorticullis()
    {
        // Hits are ignored while the gate is already rising, lifted or falling, so repeated hits
        // do not restart the rise or its timer.
        if (!this.m_Activated && this.m_State != GateState.FALLING && this.m_State != GateState.LIFTED)
        {
            this.m_Activated = true;
            this.m_PortcullisCollider.enabled = true;
            if (this.m_AllowDownMovement)
                StartCoroutine(this.StopGoingUp(this.m_MaxUpTime));
        }
    }

    private IEnumerator StopGoingUp(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The dead check keeps a late coroutine from changing a destroyed gate. The same guard
        // appears in StopLift.
        if (!this.m_IsDead)
            this.m_Activated = false;
    }

    private IEnumerator StopLift(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!this.m_IsDead)
            this.m_State = GateState.FALLING;
    }

    public void DestroyPortcullis()
    {
        if (!this.m_IsDead)
        {
            this.m_IsDead = true;
            this.m_PortcullisCollider.enabled = false;
            // Only the renderer is hidden, so the object stays active, Update keeps returning
            // early, and pending coroutines still run.
            this.transform.GetComponent<Renderer>().enabled = false;
            this.m_Activated = false;
            Instantiate(this.m_PortcullisDestroyEffect, transform.position, m_PortcullisDestroyEffect.transform.rotation);
            foreach (PortcullisSwitch _Switch in this.m_SwitchesColliders)
            {
                // true also disables the switch colliders, so the switches cannot be hit until
                // repair.
                _Switch.DeactivateSwitch(true);
            }
        }
    }

    /// <summary>
    /// Runs whether or not the gate is dead. It puts the gate back at its start in MOVING and
    /// re-enables the switch colliders and particles.
    /// </summary>
    public void RepairPortcullis()
    {
        this.m_IsDead = false;
        this.transform.GetComponent<Renderer>().enabled = true;
        this.m_State = GateState.MOVING;
        this.transform.position = m_InitialPosition;
        foreach (PortcullisSwitch _Switch in this.m_SwitchesColliders)
        {
            _Switch.ActivateSwitch(true);
        }
    }

    /// <summary>
    /// Unity calls Awake before the first OnEnable, so m_InitialPosition is already set when the
    /// gate is reset down here.
    /// </summary>
    private void OnEnable()
    {
        this.m_State = GateState.MOVING;
        this.m_PortcullisCollider.enabled = false;
        this.transform.position = this.m_InitialPosition;
        this.m_Activated = false;
    }
}
