using SolvoVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pet skill that plants a seed at the owner's position; after germinating it burns an area, with
/// duration, size and friendly fire depending on skill level.
/// </summary>
public class EmberSeedSkill_g : Skill_2
{
    protected Vector3 m_LastSeedPosition;

    public Vector3 m_PlantDamageColliderSize = new Vector3(4.0f, 2.0f, 4.0f);
    public float m_SeedGerminationTime = 3.0f;
    public float m_BurningTime = 5.0f;
    public float m_BaseDamagePerSecond = 5.0f;

    public GameObject m_DangerZoneIndicatorPrefab; // The danger indicator particle effect A.K.A the circle)
    public GameObject m_PlantBurnPrefab; // The burn effect for the grown plant
    public Shader m_PetGlowShader; // The awesome glowing shader parameter, pass in from the prefab asset.

    protected Shader   m_PetOldShader; // To store the pet's current shader so we can revert back to it 
    protected Material m_PetMaterial; // Cache the reference so we interpolate it's parameter w/ updating it's value.

    /// <summary>
    /// Stays true only for a player owner below skill level 3.
    /// </summary>
    protected bool m_canHurtFriendlies = true;

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_SeedGerminationTime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SeedGerminationTime", m_SeedGerminationTime);
        m_BurningTime =         DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_BurningTime", m_BurningTime);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        if (m_SkillLevel >= 1)
        {
            // Burn effect lasts 50% longer
            m_BurningTime *= 1.5f;
        }

        if (m_SkillLevel >= 2)
        {
            // Burn effect has a larger damage area
            m_PlantDamageColliderSize *= 1.5f;
        }

        // Non-player owners never get friendly fire, whatever their level.
        if (m_SkillLevel >= 3 || !(m_Owner is PlayerCombatant)) // enemies can't hurt each other with this :p
        {
            // Burn effect hurts enemies only
            m_canHurtFriendlies = false;
        }

        // Get the Dragon's skinneMesh and reference it internally. We need it for shader interpolation
        if (m_PetGameObject != null)
        {
            SkinnedMeshRenderer[] petMeshRenderers = m_PetGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < petMeshRenderers.Length; i++)
            {
                // Only the renderer with this exact name is used. If none matches, m_PetMaterial
                // stays null and ShowEffect will fail when it swaps the shader.
                if (petMeshRenderers[i].name == "KomodoDragonLow")
                {
                    // Reading materials creates per-renderer copies, so the shader swap affects
                    // only this pet.
                    m_PetMaterial       = petMeshRenderers[i].materials[0]; // use cache to store it's original shader
                    m_PetOldShader      = m_PetMaterial.shader;
                    break;
                }
            }
        }
    }

   protected void UseSeed()
   {
       // All skills trigger pet visual effects, whether player or CPU owned. 

       // If the CPU is the one throwing these seeds, do not trigger the effect
        if (m_Owner is PlayerCombatant)
        {
            PetSkillTriggered(true);
        }

        // Spawn the skill windows
       var emberSeedInstance = new GameObject("EmberSeedInstance").transform;
       emberSeedInstance.position = m_Owner.m_Transform.position;

        // Stored so that DragonJumpMotion can move the pet toward the seed after the owner has
        // moved on.
        m_LastSeedPosition = m_Owner.m_Transform.position;

        // Create the skil window collider
       BoxCollider plantDamageCollider = emberSeedInstance.gameObject.AddComponent<BoxCollider>();
       plantDamageCollider.size = m_PlantDamageColliderSize;
       plantDamageCollider.isTrigger = true;

       // Main logic for ember skill instance..................
       EmberSeedSkillInstance skillInstance = emberSeedInstance.gameObject.AddComponent<EmberSeedSkillInstance>();

       // Every skill ignites damage after m_BurningTime. (attack is called and skill instance is disabled)
       float skillDamagePerSecond =  m_Owner.CalculateSkillStat(
           m_Owner.m_Level, 
           m_BaseDamagePerSecond, 
           false);

       // if 2x damage is ON.
       if(m_Owner != null && m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
       {
           // Double damage is applied before the skill damage modifier, so both stack
           // multiplicatively.
           skillDamagePerSecond *= 2f;
       }

       // The burn duration is passed one second shorter than m_BurningTime, so m_BurningTime
       // values under 1 give a negative duration.
       skillInstance.Initialise(
           skillDamagePerSecond * m_SkillDamageModifier, 
           m_DamageRandomFactor, 
           m_SeedGerminationTime,
           m_BurningTime - 1f, // Cancel a tiny mount of time so the skill instance can properly apply the burn effect then sounds before it's called Done()
           m_PlantBurnPrefab,
           m_SkillLevel >= 2,
           m_Owner.m_Allegiance,
           m_canHurtFriendlies); // whether or not the skill can hurt friendlies, based on skill level and owner. 

       // Create a dummy attackInstance. The skillInstance script will handle the rest.
       AttackInstance attackInstance = new AttackInstance();
       attackInstance.m_Owner = m_Owner;
       attackInstance.m_Allegiance = m_Owner.m_Allegiance;
       attackInstance.m_FinalDamage = attackInstance.m_PureDamage = 0f;
       attackInstance.m_AllowFriendlyFire = m_canHurtFriendlies;

       // Enable the instance and effect once the skill is cast.
       skillInstance.EnableSkillInstance(attackInstance);
       // End skill instance logic............................

       // Spawn the indicator particle effect (Danger circle :3)
       GameObject dangerZoneIndicator = (GameObject)GameObject.Instantiate(m_DangerZoneIndicatorPrefab, m_LastSeedPosition + Vector3.up * 0.1f, Quaternion.identity);

       // Make the particle effect match the dimensions of the seed.
       ParticleSystem plantEffect = dangerZoneIndicator.GetComponentInChildren<ParticleSystem>();
       // The indicator's size is twice the collider's X extent; for example, 4 becomes 6 after the
       // level 2 bonus and gives a size of 12.
       plantEffect.startSize = m_PlantDamageColliderSize.x * 2f; // point 0.25 on the circle

        // Orange marks an area that can hurt allies and cyan one that hurts enemies only.
        plantEffect.startColor = m_canHurtFriendlies ? (Color)new Color32(0xff, 0x80, 0x00, 0xff) : Color.cyan; // colour the danger zone based on target allegiances.

       // Parent the particle effect under the skillinstance
       dangerZoneIndicator.transform.parent = emberSeedInstance;
    }

   protected IEnumerator ShowEffect()
    {
       SeriouslyDisablePet();

       m_PetManager.PetPlayAnimation("EmberSeedPart1", 1);
        m_PetGameObject.GetComponent<Collider>().enabled = false;

        // The wait and the loop add up to about 0.2 + 0.5 + 2.3 = 3.0 seconds of effect.
        yield return new WaitForSeconds(0.2f);

        // HACK - Let the dragon track the skill target, even if it's jsut a position. 
        StartCoroutine("DragonJumpMotion");

        // Change the pets shader when it affects it (just for die)
        m_PetMaterial.shader = m_PetGlowShader;

        yield return new WaitForSeconds(0.5f);

        int speedSlices = 20;

        for (int i = 0; i < speedSlices; i++)
        {
            // The animation speed eases down from 1.0 at i = 0 to about 0.07 at i = 19. At the
            // same time the rim power rises from 0.05 to 1.
            m_PetManager.PetPlayAnimation("EmberSeedPart2", 0.025f + 0.975f * ((float)(speedSlices - i) / (float)speedSlices));
            m_PetMaterial.SetFloat("_RimPower", (float)(i + 1.0f) / (float)(speedSlices));

            yield return new WaitForSeconds(2.3f / speedSlices);
        }

        // The jump motion loops forever, so it must be stopped by name here. It was started by
        // string name so that this StopCoroutine can find it.
        StopCoroutine("DragonJumpMotion");
        // HACK - Restore shader and rim param
        m_PetMaterial.shader = m_PetOldShader;
        m_PetMaterial.SetFloat("_RimPower", 0);

        m_PetGameObject.GetComponent<Collider>().enabled = true;

        SeriouslyEnablePet();
        PetSkillTriggered(false);
    }

   protected IEnumerator DragonJumpMotion()
   {
        Quaternion targetPetRotation = Quaternion.LookRotation(m_LastSeedPosition - m_PetTransform.position, Vector3.up);


        while (true)
        {
            // Lerping by a frame-time factor eases toward the target without ever quite reaching
            // it. The rotation target is fixed when the coroutine starts.
            m_PetTransform.rotation = Quaternion.Lerp(m_PetTransform.rotation, targetPetRotation, Time.deltaTime * 5.0f);
            m_PetTransform.position = Vector3.Lerp(m_PetTransform.position, m_LastSeedPosition, Time.deltaTime * 3.0f);
            yield return new WaitForEndOfFrame();
        }
   }


  
}
