/*
 * Builds a fixed grid of maxItemCount skill slots from a template on Start, laid out row by row
 * and hidden until filled, and hands each slot the skill list manager. Replace shows, refreshes or
 * hides a slot by index and passes an enabled flag on to the slot. GetItem returns only active
 * slots.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/UI Item Storage")]
public class UISkillListGUI : MonoBehaviour
{
	public GameObject template;
	public UIWidget background;
    public SkillGUIListManager m_SkillGuiManager;
	public int maxItemCount = 8;
	public int maxRows = 4;
	public int maxColumns = 4;
	public bool scaleBackground = true;
	public int spacing = 128;
	public int padding = 10;
	
	UISkillSlotGUI[] m_Skills = new UISkillSlotGUI[0];
	bool[] m_SkillIsActive = new bool[0];


    public UISkillSlotGUI GetItem(int slot)
	{
		// The active flag is read before the comparison with maxItemCount, so the slot must
		// already be inside the array.
		return (m_SkillIsActive[slot] && slot < maxItemCount) ? m_Skills[slot] : null;
	}

    public void Replace(int slot, DatabaseSkill item, bool a_Enabled = true)
	{
		if((slot < maxItemCount) && (slot < m_SkillIsActive.Length))
		{
			// The same four cases as the item list apply: refresh, hide, show then fill, or
			// nothing for an empty inactive slot.
			if(m_SkillIsActive[slot])
			{
				if (item != null)
                {
                    m_Skills[slot].Replace(item, a_Enabled);
				}
				else
				{
                    m_Skills[slot].gameObject.SetActiveRecursively(false);
					m_SkillIsActive[slot] = false;
				}
			}
			else if(item != null)
			{
                m_Skills[slot].gameObject.SetActiveRecursively(true);
                m_Skills[slot].Replace(item, a_Enabled);
				m_SkillIsActive[slot] = true;
			}
		}
	}

	void Start ()
	{
		m_Skills = new UISkillSlotGUI[maxItemCount];
		m_SkillIsActive = new bool[maxItemCount];

		if(template != null)
		{
			int count	    = 0;
			Bounds myBounds = new Bounds();

			for(int rt = 0; rt < maxRows; ++rt)
			{
				for(int cl = 0; cl < maxColumns; ++cl)
				{
					GameObject go = NGUITools.AddChild(gameObject, template);
					Transform t = go.transform;
                    // Each skill is placed by its column and row in the grid.
                    t.localPosition = new Vector3(padding + (cl + 0.5f) * spacing, -padding - (rt + 0.5f) * spacing, 0f);

                    UISkillSlotGUI item = go.GetComponent<UISkillSlotGUI>();

					if(item != null)
					{
						m_Skills[count] = item;
						m_SkillIsActive[count] = false;
                        go.SetActiveRecursively(false);
                        item.m_SkillGUIManager = m_SkillGuiManager;
                    }

					myBounds.Encapsulate(new Vector3(padding * 2f + (cl + 1) * spacing, -padding * 2f - (rt + 1) * spacing, 0f));
					// The loop stops as soon as maxItemCount slots exist and scales the background
					// to the bounds so far. The later scaling only runs when the grid holds fewer
					// cells than maxItemCount.
					if(++count >= maxItemCount)
					{
						if((background != null) && scaleBackground)
							background.transform.localScale = myBounds.size;
						return; // all items created
					}
				}
			}

			if((background != null) && scaleBackground)
					background.transform.localScale = myBounds.size;
		}
	}
}
