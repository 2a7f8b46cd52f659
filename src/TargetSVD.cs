/*
 * Picks an enemy by tap: a press that hits the EnemyClickable layer stores the Combatant found two
 * parents above the hit collider and confirms at once, on every platform.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class TargetSVD : SkillVisualData
{
    /// <summary>
    /// Not read in this class.
    /// </summary>
    public float m_TargettingRange;

    public override void OnEnable() {
        base.OnEnable();

        Update();
    }

    public override void Update() {
        TouchInputManager.InputState a_InputState = new TouchInputManager.InputState();
        int iGroundLayerMask = 1 << LayerMask.NameToLayer("EnemyClickable");
        if (TouchInputManager.GetDown(out a_InputState, true, iGroundLayerMask, true)) {
            m_SkillInput.m_TargetedCombatant = a_InputState.RayHitData.collider.gameObject.transform.parent.parent.gameObject.GetComponent<Combatant>();
            Confirm();
        }
    }

    public override void Disable() {
        base.Disable();
    }
}
