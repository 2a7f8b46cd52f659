/*
 * Timed speed buff. UpdateSkillData turns the skill level into a duration and a move-speed
 * multiplier, and it runs again on Initialise and before each StartSkill. UseCrack applies the
 * multiplier, starts the visuals and schedules ResetStats after a level-scaled delay. The visuals
 * swap each owner material to an effect shader, saving the old shader and colour in arrays shared
 * with ResetStats. They also attach trails to both weapon holders and optionally the body.
 * ResetStats lets the trails fade, puts shaders and colours back, and restores move and attack
 * speed.
 */
using SolvoVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoxSpeedSkill_g : Skill_2
{
    /// <summary>
    /// Derived values written only by UpdateSkillData.
    /// </summary>
    private float m_Duration;
    private float m_SpeedBonus;

    /// <summary>
    /// Multiplier used when no bonus threshold is reached.
    /// </summary>
    public float m_MoveSpeedMultiplier_Default = 1.2f;

    public float m_MoveSpeedMultiplier_Bonus1 = 1.4f;
    /// <summary>
    /// Thresholds are compared with m_SkillLevel + 1, so a threshold of 2 takes effect from
    /// m_SkillLevel 1.
    /// </summary>
    public int m_MoveSpeedMultiplier_Bonus1AppliedAtLevel = 2;

    public float m_MoveSpeedMultiplier_Bonus2 = 1.6f;
    public int m_MoveSpeedMultiplier_Bonus2AppliedAtLevel = 4;



    public float m_Duration_Base = 6.0f;

    public float m_DurationMultiplier_Bonus1 = 1.3f;
    public int m_DurationMultiplier_Bonus1AppliedAtLevel = 3;

    public float m_DurationMultiplier_Bonus2 = 1.6f;
    public int m_DurationMultiplier_Bonus2AppliedAtLevel = 4;

    public Shader m_EffectShader;
    public Color m_EffectShaderColour;

    /// <summary>
    /// Passed to UpdateMoveAnimationSpeed when the buff starts.
    /// </summary>
    public float m_ForcedMovementAnimationSpeedFactor = 0.1f;

    protected Shader[] m_OriginalShaders;
    protected Color[] m_OriginalColours;

    protected Shader m_PetOriginalShader;
    protected Color m_PetOriginalColour;

    protected Material m_PetMaterial;

    public GameObject m_TrailRendererPrefab;
    public GameObject m_MainBodyTrailRendererPrefab;

    protected GameObject[] m_TrailRenderers;
    protected Transform m_MainBodyTrailRendererInstance;

    /// <summary>
    /// Filled on the first PlayerShaderSwap only and reused for later casts; index i matches index
    /// i in m_OriginalShaders and m_OriginalColours.
    /// </summary>
    protected List<Material> m_OwnerMaterials = new List<Material>();
    /// <summary>
    /// Slot 0 holds WeaponHolder and slot 1 WeaponHolderLeft, found in Initialise.
    /// </summary>
    protected Transform[] m_TrailHolders = new Transform[2];

    public Vector3 m_MainBodyTrailOffset = Vector3.zero;

    public Texture m_EffectRamp;

    /// <summary>
    /// Every multiplier, threshold and duration can be overridden, with the current value as each
    /// lookup's fallback.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_MoveSpeedMultiplier_Default =         DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MoveSpeedMultiplier_Default", m_MoveSpeedMultiplier_Default);        

        m_MoveSpeedMultiplier_Bonus1 =          DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MoveSpeedMultiplier_Bonus1", m_MoveSpeedMultiplier_Bonus1);
        m_MoveSpeedMultiplier_Bonus1AppliedAtLevel =        DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_MoveSpeedMultiplier_Bonus1AppliedAtLevel", m_MoveSpeedMultiplier_Bonus1AppliedAtLevel);

        m_MoveSpeedMultiplier_Bonus2 =          DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MoveSpeedMultiplier_Bonus2", m_MoveSpeedMultiplier_Bonus2);        
        m_MoveSpeedMultiplier_Bonus2AppliedAtLevel =        DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_MoveSpeedMultiplier_Bonus2AppliedAtLevel", m_MoveSpeedMultiplier_Bonus2AppliedAtLevel);

        

        m_Duration_Base =           DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_Duration_Base", m_Duration_Base);        

        m_DurationMultiplier_Bonus1 =           DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DurationMultiplier_Bonus1", m_DurationMultiplier_Bonus1);
        m_DurationMultiplier_Bonus1AppliedAtLevel =         DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_DurationMultiplier_Bonus1AppliedAtLevel", m_DurationMultiplier_Bonus1AppliedAtLevel);

        m_DurationMultiplier_Bonus2 =           DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DurationMultiplier_Bonus2", m_DurationMultiplier_Bonus2);        
        m_DurationMultiplier_Bonus2AppliedAtLevel =         DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_DurationMultiplier_Bonus2AppliedAtLevel", m_DurationMultiplier_Bonus2AppliedAtLevel);

        m_ForcedMovementAnimationSpeedFactor = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ForcedMovementAnimationSpeedFactor", m_ForcedMovementAnimationSpeedFactor);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    private void UpdateSkillData()
    {
        m_Duration = m_Duration_Base;
        // Bonus2 is checked first, so the higher tier replaces Bonus1 instead of stacking. With
        // defaults, m_SkillLevel 0 to 1 gives 6 s, level 2 gives 6 × 1.3 = 7.8 s, and level 3 and
        // up gives 6 × 1.6 = 9.6 s.
        if (m_SkillLevel >= m_DurationMultiplier_Bonus2AppliedAtLevel - 1)
        {
            m_Duration *= m_DurationMultiplier_Bonus2;
        }
        else if (m_SkillLevel >= m_DurationMultiplier_Bonus1AppliedAtLevel - 1)
        {
            m_Duration *= m_DurationMultiplier_Bonus1;
        }

        m_SpeedBonus = 0f;
        // With defaults, level 0 gives 1.2, levels 1 to 2 give 1.4, and level 3 and up gives 1.6.
        if (m_SkillLevel >= m_MoveSpeedMultiplier_Bonus2AppliedAtLevel - 1)
        {
            m_SpeedBonus = m_MoveSpeedMultiplier_Bonus2;
        }
        else if (m_SkillLevel >= m_MoveSpeedMultiplier_Bonus1AppliedAtLevel - 1)
        {
            m_SpeedBonus = m_MoveSpeedMultiplier_Bonus1;
        }
        else
        {
            m_SpeedBonus = m_MoveSpeedMultiplier_Default;
        }
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);
        UpdateSkillData();

        // Both holders must exist under the owner's parent, since PlayerShaderSwap spawns a trail
        // at each.
        m_TrailHolders[0] = m_Owner.m_Transform.parent.Find("WeaponHolder");
        m_TrailHolders[1] = m_Owner.m_Transform.parent.Find("WeaponHolderLeft");
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        // Recomputed before base.StartSkill so this cast uses the current skill level.
        UpdateSkillData();
        base.StartSkill(a_SkillInput);
    }

    /// <summary>
    /// Searches two levels down: first children of a_Parent whose names start with "t", then their
    /// children whose names start with a_TargetTransformName. Returns the first match's
    /// per-renderer material, or null if nothing matches.
    /// </summary>
    protected Material FindOwnerMaterial(Transform a_Parent, string a_TargetTransformName)
    {
        for (int i = 0; i < a_Parent.childCount; i++)
        {
            Transform curChild = a_Parent.GetChild(i);

            if (curChild.name.StartsWith("t"))
            {
                for (int j = 0; j < curChild.childCount; j++)
                {
                    Transform curChild2 = curChild.GetChild(j);

                    if (curChild2.name.StartsWith(a_TargetTransformName))
                    {
                        return curChild2.GetComponent<Renderer>().material;
                    }
                }
            }
        }

        return null;
    }

    protected void UseCrack()
    {
        // Visuals start in a coroutine, while the speed change takes effect at once.
        StartCoroutine(DelayedShowEffect());

        m_Owner.ReceiveStatChange(Stats.MOVE_SPEED.ToString(), true, m_SpeedBonus);
        m_Owner.m_AnimManager.UpdateMoveAnimationSpeed(m_ForcedMovementAnimationSpeedFactor);

        // The duration is scaled by the owner's level with a 0.2 factor; ResetStats undoes the
        // buff after that many seconds.
        float skillDelay = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_Duration, 0.2f);
        StartCoroutine(ResetStats(m_Owner, skillDelay));
    }

    // Sometimes it just gets lost trying to catch up to the player
    protected IEnumerator DelayedShowEffect()
    {
        ShowPetQuickTeleportEffect(m_PetTransform, false);

        // Waits one frame after the teleport effect before the pet trigger and the owner visuals.
        yield return null;

        PetSkillTriggered(false);

        PlayerShaderSwap();
        ShowParticleEffect();
    }

    protected void PlayerShaderSwap()
    {
        // Materials are collected once. The indicator circle's material is left out so it keeps
        // its own look.
        if (m_OwnerMaterials.Count == 0)
        {
            Renderer[] temporaryRenderers = m_Owner.m_Transform.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < temporaryRenderers.Length; i++)
            {
                if (temporaryRenderers[i].material.name != "indicatorCircle (Instance)")
                {
                    m_OwnerMaterials.Add(temporaryRenderers[i].material);
                }
            }

            m_OriginalShaders = new Shader[m_OwnerMaterials.Count];
            m_OriginalColours = new Color[m_OwnerMaterials.Count];
        }

        for (int i = 0; i < m_OwnerMaterials.Count; i++)
        {
            // Get the original texture and set it after shader swap
            Texture originalTexture = m_OwnerMaterials[i].mainTexture;

            // Shader and colour are saved on every cast so ResetStats can restore them. The main
            // texture is copied into the effect shader's _SurfaceTex slot.
            m_OriginalShaders[i] = m_OwnerMaterials[i].shader;
            m_OwnerMaterials[i].shader = m_EffectShader;

            m_OriginalColours[i] = m_OwnerMaterials[i].GetColor("_Color");
            m_OwnerMaterials[i].SetColor("_Color", m_EffectShaderColour);

            m_OwnerMaterials[i].SetTexture("_SurfaceTex", originalTexture);
            m_OwnerMaterials[i].SetTexture("_RampTex", m_EffectRamp);
        }

        // A fresh trail array is made on each cast, and each trail is parented to its holder so it
        // follows that weapon.
        m_TrailRenderers = new GameObject[m_TrailHolders.Length];

        for (int i = 0; i < m_TrailHolders.Length; i++ )
        {
            GameObject trailObj = (GameObject)Instantiate(m_TrailRendererPrefab, m_TrailHolders[i].position, Quaternion.identity);
            trailObj.transform.parent = m_TrailHolders[i];
            m_TrailRenderers[i] = trailObj;
        }

        if (m_MainBodyTrailRendererPrefab != null)
        {
            PlayerMovementInterpolator interpolator = m_Owner.GetComponentInChildren<PlayerMovementInterpolator>();
            // The interpolator's transform is preferred when present, falling back to the owner's
            // transform; ShowParticleEffect makes the same choice.
            Transform parent = interpolator != null ? interpolator.transform : m_Owner.m_Transform;

            m_MainBodyTrailRendererInstance = ((GameObject)Instantiate(m_MainBodyTrailRendererPrefab, parent.position, Quaternion.identity)).transform;

            m_MainBodyTrailRendererInstance.parent = parent;
            m_MainBodyTrailRendererInstance.localPosition = m_MainBodyTrailOffset;
        }
    }

    protected IEnumerator FoxJumpMotion()
    {
        // The rotation target is fixed at start, while the position target follows the owner each
        // frame. Each frame closes Time.deltaTime × 3 of the remaining gap, about 5% at 60 fps.
        // The loop never ends on its own and must be stopped from outside.
        Quaternion targetPetRotation = Quaternion.LookRotation(m_Owner.m_Transform.position - m_PetTransform.position, Vector3.up);


        while (true)
        {
            m_PetTransform.rotation = Quaternion.Lerp(m_PetTransform.rotation, targetPetRotation, Time.deltaTime * 5.0f);
            m_PetTransform.position = Vector3.Lerp(m_PetTransform.position, m_Owner.m_Transform.position, Time.deltaTime * 3.0f);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ResetStats(Combatant a_Owner, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);

        // Trails are moved to the owner's parent and set to autodestruct, so they stop following
        // the weapons and are removed once they have faded.
        for (int i = 0; i < m_TrailRenderers.Length; i++)
        {
            m_TrailRenderers[i].transform.parent = m_Owner.m_Transform.parent;
            m_TrailRenderers[i].GetComponent<TrailRenderer>().autodestruct = true;
        }

        if (m_MainBodyTrailRendererInstance != null)
        {
            m_MainBodyTrailRendererInstance.parent = m_Owner.m_Transform.parent;
            m_MainBodyTrailRendererInstance.GetComponent<TrailRenderer>().autodestruct = true;
        }

        // Only shader and colour are put back. The loop relies on the arrays filled in
        // PlayerShaderSwap matching m_OwnerMaterials in length.
        if (m_OwnerMaterials.Count != 0)
        {
            for (int i = 0; i < m_OwnerMaterials.Count; i++)
            {
                m_OwnerMaterials[i].shader = m_OriginalShaders[i];
                m_OwnerMaterials[i].SetColor("_Color", m_OriginalColours[i]);
            }
        }

        // The same particle effect marks the end of the buff as well as its start.
        ShowParticleEffect();

        // Speeds are restored on a_Owner, the owner passed in when UseCrack scheduled this
        // coroutine.
        a_Owner.RestoreMoveSpeed();
        a_Owner.RestoreAttackSpeed();
    }

    public void ShowParticleEffect()
    {
        // If the manager or the clone is missing, the effect is skipped silently. The clone is
        // attached to the interpolator when present, otherwise to the owner's transform.
        scrParticleEffectManager foxSpeedEffect = ScriptReferenceConnector.GetFoxSpeedEffect();
        if (foxSpeedEffect != null)
        {
            scrParticleEffect particleEffect = foxSpeedEffect.GetClonedEffect();

            if (particleEffect != null)
            {
                PlayerMovementInterpolator interpolator = m_Owner.GetComponentInChildren<PlayerMovementInterpolator>();
                Transform parent = interpolator != null ? interpolator.transform : m_Owner.m_Transform;

                particleEffect.gameObject.SetActive(true);
                particleEffect.target = parent;
                particleEffect.TriggerEffect(m_Owner.m_GameObject);
                particleEffect.transform.parent = parent;
                particleEffect.destroyAfterSomeTime = true;
            }
        }
    }
}
