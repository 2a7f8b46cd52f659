using UnityEngine;

// simple struct for accessing containers in the inventory
public class adv_ItemSlot
{
	/// <summary>
	/// Both indexes are zero-based and not range-checked here; GetItem indexes the container list
	/// and then the slot directly.
	/// </summary>
	public int m_ContainerIndex; // index of container in the container list
	public int m_SlotIndex; // index of slot to use in the chosen container

    public adv_ItemSlot()
        :this(0, 0)
    {
    }

	public adv_ItemSlot(int a_Container, int a_Slot)
	{
		m_ContainerIndex = a_Container;
		m_SlotIndex = a_Slot;
	}
}
