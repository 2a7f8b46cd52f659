/*
 * Drives a boss's reactions from the health reported by its AttackableObject. When health drops to
 * zero, the boss plays its death animation and starts a sinking phase. Any other change in health
 * plays a hit animation and schedules special skill 0 after one to two seconds. Otherwise a
 * countdown fires that skill every six to twelve seconds. A special skill plays its animation,
 * triggers a pooled particle effect at its locator and queues two delayed sounds.
 */
using System.Collections;
using UnityEngine;

public class scrBossController : MonoBehaviour
{
    public string[] specialSkillAnims;
    public Transform[] specialSkillLocator;
    public scrParticleEffectManager[] specialSkillEffects;
    public scrAudioMute soundFx;
    public int[] specialSkillSounds;
    public float[] specialSkillEffectDelays;

    protected UnitAgent m_MyUnitAgent;
    protected SteeringAgentComponent saMyself;
    protected AttackableObject m_MyAttackableUnit;

    protected bool alive;
    protected bool dying;
    protected float currLives;
    protected float specialTicker;

    private scrTimeKeeper sTK;

    private void Awake()
    {
        sTK = FindObjectOfType(typeof (scrTimeKeeper)) as scrTimeKeeper;
    }

    private void Start()
    {
        m_MyUnitAgent = GetComponent<UnitAgent>();
        saMyself = GetComponent<SteeringAgentComponent>();
        m_MyAttackableUnit = GetComponent<AttackableObject>();

        alive = true;
        dying = false;
        // currLives caches the health seen last, so a hit is detected as any change in
        // CurrentHealth.
        currLives = m_MyAttackableUnit.CurrentHealth;

        // The first idle skill fires three seconds after start unless a hit comes first.
        specialTicker = 3f;
    }

    private void DoSpecialSkillDelayed( int index, float delay )
    {
        StartCoroutine(_DoSpecialSkillDelayed(index, delay));
    }

    private IEnumerator _DoSpecialSkillDelayed( int index, float delay )
    {
        yield return new WaitForSeconds(delay);

        DoSpecialSkill(index);
    }

    private void DoSpecialSkill( int index )
    {
        // Checked again when a delayed call lands, so a skill queued before death doesn't play.
        if ( alive )
        {
            if ( index < specialSkillAnims.Length )
            {
                saMyself.PlayArbitraryAnimation(specialSkillAnims[index], true);

                scrParticleEffect effect = specialSkillEffects[index].GetFreeEffect();
                effect.gameObject.active = true;
                effect.targetPos = specialSkillLocator[index].position;
                effect.TriggerEffectDelayed(gameObject, specialSkillEffectDelays[index]);
                soundFx.PlaySFXDelayed(specialSkillSounds[index], specialSkillEffectDelays[index]);
                // The second sound reads the next entries of both arrays, so specialSkillSounds
                // and specialSkillEffectDelays need an element at index + 1.
                soundFx.PlaySFXDelayed(specialSkillSounds[index + 1], specialSkillEffectDelays[index + 1]);
            }
        }
    }

    private void Update()
    {
        if ( alive )
        {
            if ( m_MyAttackableUnit.CurrentHealth == 0 )
            {
                alive = false;
                saMyself.PlayArbitraryAnimation("death", true);
                saMyself.m_permaDead = true;
                dying = true;

                // The ticker is reused as the death timer. Sinking runs while it is between 0 and
                // 2, from six to eight seconds after death, at 2 units per second: four units in
                // all.
                specialTicker = 8f;
            }
            else if ( m_MyAttackableUnit.CurrentHealth != currLives )
            {
                currLives = m_MyAttackableUnit.CurrentHealth;
                //Hit anim 'hits3'
                saMyself.PlayArbitraryAnimation("hits3", true);

                float delay = 1.0f + 1.0f*Random.value;
                DoSpecialSkillDelayed(0, delay);

                // Any hit resets the idle countdown to a random 6 to 12 seconds.
                specialTicker = 6f + Random.value*6f;
            }
            else
            {
                specialTicker -= sTK.f_deltaTime;
                if ( specialTicker < 0f )
                {
                    DoSpecialSkill(0);
                    specialTicker = 6f + Random.value*6f;
                }
            }
        }
        else if ( dying )
        {
            specialTicker -= sTK.f_deltaTime;

            if ( specialTicker >= 0f && specialTicker < 2f )
            {
                transform.position += new Vector3(0, -2f*sTK.f_deltaTime, 0);
            }
        }
    }
}
