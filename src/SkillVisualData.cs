/*
 * Base for targeting visuals: enabling resets the pending SkillInput, subclasses fill it in
 * Update, and Confirm passes it to OnConfirm listeners. Confirm then disables the component, so
 * Unity stops calling Update.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class SkillVisualData :  MonoBehaviour {

    public event System.Action<SkillInput> OnConfirm;

    protected bool m_IsDisplaying = false;
    protected SkillInput m_SkillInput;
    protected Vector3 m_OwnerPos;
    protected bool m_Initialised = false;
	protected bool m_TargetPosSet = false;
	protected bool m_OniOS = false;
	
	public virtual void OnEnable() {
		m_SkillInput = new SkillInput();
		m_TargetPosSet = false;
		// Subclasses use this to confirm on release instead of on press.
		m_OniOS = (JALVIBEXApplication.platform == RuntimePlatform.IPhonePlayer);
	}

	public void SetOwnerPos( Vector3 a_Pos ){ m_OwnerPos = a_Pos; }
    public virtual void Update(){}
    
    public virtual SkillInput Confirm() {
        if (OnConfirm != null) {
            OnConfirm(m_SkillInput);
        }
        Disable();
        return m_SkillInput;
    }

    public virtual void Disable() {
        enabled = false;
    }
}
