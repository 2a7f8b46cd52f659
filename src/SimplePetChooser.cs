/*
 * Shows the player's current pet in the runner: on Start it hides every pet in m_arrPets, then
 * takes the slot whose index equals the saved pet index, cast to EPetSpecies, activates it under
 * m_PetHolder at local zero, and hands it to the animal controller. Before switching, any previous
 * current pet is moved back under m_PetPoolHolder. Failures are logged rather than thrown.
 */
using UnityEngine;

public class SimplePetChooser : MonoBehaviour
{	//----------------------------------------------
	public GameObject m_PetHolder;
	public GameObject m_PetPoolHolder;
    public AnimalController m_Controller;
	public AnimationManager[] m_arrPets;
	//----------------------------------------------
	[System.NonSerialized]
	private AnimationManager m_goCurrentPet;
	//----------------------------------------------
	//----------------------------------------------
	//----------------------------------------------
	private void DeactivateAllPets()
	{
		if(	m_arrPets == null)
		{
			return;
		}
		if(	m_arrPets.Length < 1)
		{
			return;
		}
		if(	m_goCurrentPet != null)
		{
			m_goCurrentPet.gameObject.transform.SetParent(	m_PetPoolHolder.transform);
		}
		for(	int i = 0;
				i < m_arrPets.Length;
				i++)
		{
			if(	m_arrPets[i] == null)
			{
				continue;
			}
			m_arrPets[i].gameObject.SetActive(	false);
		}
	}
	//----------------------------------------------
	private bool ActivatePet(EPetSpecies a_eSpecies)
	{
		if(	m_arrPets == null)
		{
			return false;
		}
        if(m_Controller == null)
        {
            return false;
        }
		if(	m_goCurrentPet != null)
		{
			m_goCurrentPet.gameObject.transform.SetParent(	m_PetPoolHolder.transform);
		}
		// The enum value is used directly as the array index, so m_arrPets must be ordered like
		// EPetSpecies; a negative index, one past the end, or a null slot returns false.
		int iSpecies = (int)a_eSpecies;
		if(	iSpecies < 0)
		{
			return false;
		}
		if(	iSpecies >= m_arrPets.Length)
		{
			return false;
		}
		if(	m_arrPets[iSpecies] == null)
		{
			return false;
		}
		m_goCurrentPet = m_arrPets[iSpecies];
		m_goCurrentPet.gameObject.SetActive(	true);
		m_goCurrentPet.gameObject.transform.SetParent(	m_PetHolder.transform);
		m_goCurrentPet.gameObject.transform.localPosition = Vector3.zero;

        // A failed controller init is only logged; the method still returns true with the pet
        // shown.
        if (!m_Controller.Init(m_goCurrentPet))
        {
            Debug.LogError("[" + gameObject.name +  "] ---- SimplePetChooser.ActivatePet() : Unable to init animal controller in SARunner!",gameObject);
        }
        return true;
	}
	//----------------------------------------------
	
	//----------------------------------------------
	//----------------------------------------------
	void Start ()
	{
		DeactivateAllPets();
		if(	!ActivatePet((EPetSpecies)(	PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex)))
		{
			Debug.LogError("[" + gameObject.name +  "] ---- SimplePetChooser.Start() : Unable to activate pet in SARunner!",gameObject);
		}
	}
	//----------------------------------------------
}
