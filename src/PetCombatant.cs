/*
 * Drives a summoned pet: it shows and hides the pet object, picks its attack, vocal and summon
 * sound lists from tagged comma-separated constants, and plays random entries from them.
 * SetupSkills reads the current pet's species from persistent player data, resolves the sound
 * lists, then writes the attack list into the second phase of the first weapon skill. Owner and
 * PlaySummonedSound both go through the PetManager on the same object to reach the owning player.
 * GetAllPossiblePetSounds is static and gathers every tagged pet sound regardless of species.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetCombatant : Combatant
{
    public PetManager m_PetManager;

    public float m_HealthDegen = 0.15f;
    private float m_CummulativeHealthDegen = 0.0f;

    public string[] m_PetAttackSounds;
    public string[] m_PetSummonedSounds;
    public string[] m_PetVocalSounds;

    /// <summary>
    /// Looks the PetManager up lazily with GetComponent and caches it in m_PetManager; returns null
    /// when no PetManager is attached.
    /// </summary>
    public PlayerCombatant Owner
    {
        get
        {
            if (m_PetManager == null)
            {
                m_PetManager = GetComponent<PetManager>();
            }

            if (m_PetManager != null)
            {
                return m_PetManager.m_PetOwner;
            }

            return null;
        }
    }

    /// <summary>
    /// Runs the base Combatant update and then ShoveHack once per frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        ShoveHack();
    }

    /// <summary>
    /// Empty override, so the base class's health bar setup doesn't run for pets.
    /// </summary>
    protected override void SetupHealthBar()
    {
    }

    public void SummonPet()
    {
        this.gameObject.SetActive(true);

        // In team-versus-team games each child of m_Transform is deactivated after the root is
        // activated, leaving only the root object active; the null check keeps this safe outside a
        // multiplayer room.
        if (MultiplayerRoomManager_Base.Instance != null && MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame == true)
        {
            foreach (Transform trans in m_Transform)
            {
                if (trans != m_Transform)
                {
                    trans.gameObject.SetActive(false);
                }
            }
        }

        PlaySummonedSound();
    }

    /// <summary>
    /// Only deactivates the object; the sound lists and other state stay as they were for the next
    /// SummonPet.
    /// </summary>
    public void ExorcisePet()
    {
        this.gameObject.SetActive(false);
    }

    public override string[] GetAllCombatantSkillSounds()
    {
        // The result is the base sounds followed by attack, vocal and summoned sounds in that
        // order, with duplicates kept.
        string[] sounds = base.GetAllCombatantSkillSounds();

        List<string> result = new List<string>(sounds);
        result.AddRange(m_PetAttackSounds);
        result.AddRange(m_PetVocalSounds);
        result.AddRange(m_PetSummonedSounds);
        return result.ToArray();
    }

    public void PlaySummonedSound()
    {
        // Defaults to the pet's own position, but when a PetManager is assigned the sound is
        // placed at the owner's position instead.
        Vector3 position = transform.position;
        if (m_PetManager != null)
        {
            position = m_PetManager.m_PetOwner.transform.position;
        }

        // Random.Range with int bounds excludes the upper bound, so with three sounds the index is
        // 0, 1 or 2; an empty or null list plays nothing.
        if (m_PetSummonedSounds != null && m_PetSummonedSounds.Length > 0)
        {
            SoundManager.Instance.PlaySound(m_PetSummonedSounds[UnityEngine.Random.Range(0, m_PetSummonedSounds.Length)], position, 0.7f, false);
        }
    }
    public void PlayVocalSound()
    {
        // Same random pick as the summon sound, but always at the pet's own position and with 0.0f
        // as the third argument instead of 0.7f.
        if (m_PetVocalSounds != null && m_PetVocalSounds.Length > 0)
        {
            SoundManager.Instance.PlaySound(m_PetVocalSounds[UnityEngine.Random.Range(0, m_PetVocalSounds.Length)], transform.position, 0.0f, false);
        }
    }

    /// <summary>
    /// The override calls base.SetupSkills first; only after the sound lists are set does it
    /// overwrite m_SoundsToPlay on phase 1 of weapon skill 0, so the first weapon skill's second
    /// phase plays this pet's attack sounds.
    /// </summary>
    protected override void SetupSkills()
    {
        base.SetupSkills();

        // The stored pet index is cast straight to EPetSpecies, and the genus is derived from that
        // species for the fallback branches below.
        EPetSpecies Species = (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
        EPetGenus Genus = PetDataUtility.GetGenusOfSpecies(Species);

        // Individual species are tested before any genus, so for example a fox uses the FOX tags
        // even though a later genus branch could also match it.
        if (Species == EPetSpecies.FOX)
        {
            // Each tag's string is split on commas, so a value "a,b,c" gives a three-entry list.
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("FOX_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("FOX_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("FOX_SUMMONED").m_String.Split(',');
        }
        else if (Species == EPetSpecies.TIGER)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("TIGER_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("TIGER_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("TIGER_SUMMONED").m_String.Split(',');
        }
        else if (Species == EPetSpecies.KOMODO)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("KOMODO_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("KOMODO_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("KOMODO_SUMMONED").m_String.Split(',');
        }
        else if (Species == EPetSpecies.FELINE_LYNX)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("LYNX_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("LYNX_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("LYNX_SUMMONED").m_String.Split(',');
        }
        else if (Species == EPetSpecies.POLECAT_CIVET || Species == EPetSpecies.POLECAT_MARTEN)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("POLECAT_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("POLECAT_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("POLECAT_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.URSINE)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("BEAR_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("BEAR_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("BEAR_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.AVIAN)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("BIRD_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("BIRD_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("BIRD_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.FELINE)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("FELINE_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("FELINE_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("FELINE_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.CANINE)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("CANINE_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("CANINE_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("CANINE_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.EQUINE)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("EQUINE_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("EQUINE_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("EQUINE_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.POLECAT)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("POLECAT_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("POLECAT_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("POLECAT_SUMMONED").m_String.Split(',');
        }
        else if (Genus == EPetGenus.LIZARD)
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("LIZARD_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("LIZARD_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("LIZARD_SUMMONED").m_String.Split(',');
        }
        else
        {
            m_PetAttackSounds = ConstantsHolder.instance.GetByTag("PENGUIN_ATTACK").m_String.Split(',');
            m_PetVocalSounds = ConstantsHolder.instance.GetByTag("PENGUIN_VOCAL").m_String.Split(',');
            m_PetSummonedSounds = ConstantsHolder.instance.GetByTag("PENGUIN_SUMMONED").m_String.Split(',');
        }

        // hack, hackity hack
        m_WeaponSkills[0].m_SkillPhases[1].m_SoundsToPlay = m_PetAttackSounds;
    }

    /// <summary>
    /// Collects every pet sound tag into one flat array, including RACCOON tags that SetupSkills
    /// never selects; repeated names are kept.
    /// </summary>
    public static string[] GetAllPossiblePetSounds()
    {
        List<string> result = new List<string>();
        // If any lookup or split throws, the exception is swallowed and the sounds collected
        // before it are returned, so the result can be partial.
        try
        {
            result.AddRange(ConstantsHolder.instance.GetByTag("FOX_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("FOX_SUMMONED").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("FOX_VOCAL").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("TIGER_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("TIGER_SUMMONED").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("TIGER_VOCAL").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("PENGUIN_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("PENGUIN_SUMMONED").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("PENGUIN_VOCAL").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("KOMODO_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("KOMODO_SUMMONED").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("KOMODO_VOCAL").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("BEAR_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("BEAR_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("BEAR_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("BIRD_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("BIRD_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("BIRD_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("FELINE_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("FELINE_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("FELINE_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("LYNX_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("LYNX_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("LYNX_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("CANINE_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("CANINE_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("CANINE_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("EQUINE_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("EQUINE_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("EQUINE_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("POLECAT_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("POLECAT_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("POLECAT_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("RACCOON_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("RACCOON_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("RACCOON_SUMMONED").m_String.Split(','));

            result.AddRange(ConstantsHolder.instance.GetByTag("LIZARD_ATTACK").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("LIZARD_VOCAL").m_String.Split(','));
            result.AddRange(ConstantsHolder.instance.GetByTag("LIZARD_SUMMONED").m_String.Split(','));
        }
        catch(System.Exception)
        {
        }

        // Returns an empty array when the first lookup fails.
        return result.ToArray();
    }
}
