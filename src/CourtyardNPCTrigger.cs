using UnityEngine;

// Attached to an NPC, marks which quick-nav section of the courtyard this NPC belongs to.
public class CourtyardNPCTrigger : MonoBehaviour
{
	public QuickNavSection m_SectionType = QuickNavSection.ARMOURY;
}
