/*
 * Plays a particle effect while Time.timeScale is zero by stepping it by hand with scrTimeKeeper's
 * f_realDeltaTime. Start fills an array with the source system plus clones under the same parent,
 * and staggers their start times evenly across one duration. While paused, Update switches each
 * copy on once elapsed time passes its offset, then calls Simulate with that copy's phase within
 * the duration. Each copy is reseeded once per cycle. Without looping, finished copies are hidden,
 * and the last one switches this object off. OnEnable restarts the clock, and m_ParticleSystem
 * must be assigned before Start.
 */
using UnityEngine;

public class PlayParticleEffectAtZeroTimeScale : MonoBehaviour
{
    public ParticleSystem m_ParticleSystem;

    public int m_NumInstances = 10;
    public bool m_DoLoop = true;

    private ParticleSystem[] m_AllParticleSystems;
    /// <summary>
    /// Elapsed time at which each copy was last reseeded; Start fills it with the same stagger
    /// offsets Update uses.
    /// </summary>
    private float[] m_LastResetTimes;

    private scrTimeKeeper m_TimeKeeper;

    private float m_TimeElapsed = 0.0f;
    private float m_ParticleDuration = 0.0f;

    void Awake()
    {
        m_TimeKeeper = scrTimeKeeper.Instance;
    }

    void Start()
    {
        m_ParticleDuration = m_ParticleSystem.duration;

        // Index 0 holds the source system itself; the clones start inactive and Update switches
        // them on at their offsets.
        m_AllParticleSystems = new ParticleSystem[ m_NumInstances ];

        for( int i = 0; i < m_AllParticleSystems.Length; i++ )
        {
            if( i == 0 ) // this is the particle system we are attaching ourselves to
            {
                m_ParticleSystem.randomSeed = (uint)Random.Range( int.MinValue, int.MaxValue );

                m_AllParticleSystems[ i ] = m_ParticleSystem;
            }
            else // create a copy of the particle system to attach to the same parent
            {
                GameObject _newParticleSystemGO = Instantiate( m_ParticleSystem.gameObject ) as GameObject;

                _newParticleSystemGO.transform.parent = m_ParticleSystem.transform.parent;
                _newParticleSystemGO.transform.localScale = m_ParticleSystem.transform.localScale;
                _newParticleSystemGO.transform.localPosition = m_ParticleSystem.transform.localPosition;

                ParticleSystem _newParticleSystem = _newParticleSystemGO.GetComponent<ParticleSystem>();
                _newParticleSystem.randomSeed = (uint)Random.Range( int.MinValue, int.MaxValue );

                m_AllParticleSystems[ i ] = _newParticleSystem;

                _newParticleSystemGO.SetActive( false );
            }
        }

        m_LastResetTimes = new float[ m_NumInstances ];

        for( int i = 0; i < m_NumInstances; i++ )
        {
            // With a duration of 2 and 10 copies, the offsets are 0, 0.2, 0.4 … 1.8.
            m_LastResetTimes[ i ] = i * m_ParticleDuration / m_NumInstances;
        }
    }

    void OnEnable()
    {
        m_TimeElapsed = 0.0f;
    }

    void Update()
    {
        if( Time.timeScale == 0.0f )
        {
            // Time only builds up while timeScale is zero; after unpausing the value stays as it
            // is until the next OnEnable.
            m_TimeElapsed += m_TimeKeeper.f_realDeltaTime;

            for( int i = 0; i < m_AllParticleSystems.Length; i++ )
            {
                ParticleSystem _particleSystem = m_AllParticleSystems[ i ];

                float _instanceSimTimeThreshold = i * m_ParticleDuration / m_NumInstances;

                if( m_TimeElapsed >= _instanceSimTimeThreshold )
                {
                    if( !_particleSystem.gameObject.activeSelf )
                    {
                        _particleSystem.gameObject.SetActive( true );
                    }

                    float _simulateTime = m_TimeElapsed - _instanceSimTimeThreshold;

                    // Once a non-looping copy has run its full duration it is hidden; the last
                    // copy has the latest offset, so when it finishes the whole object is
                    // disabled.
                    if( _simulateTime >= m_ParticleDuration && !m_DoLoop )
                    {
                        _particleSystem.gameObject.SetActive( false );

                        if( i == m_AllParticleSystems.Length - 1 )
                        {
                            gameObject.SetActive( false );

                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Wraps the time into one cycle; with a duration of 2, a time of 5.3
                        // becomes 1.3.
                        _simulateTime = Mathf.Repeat( _simulateTime, m_ParticleDuration );

                        float _resetCutoffTime = m_ParticleDuration / 2.0f;

                        // Reseeds only in the first half of a cycle, and only if the last reset
                        // was over half a duration ago, so it happens once per cycle. With a
                        // duration of 2, copy 0 is not reseeded at elapsed 0.1 because 0 < -0.9
                        // fails. At 2.1 it is reseeded because 0 < 1.1, and at 2.5 it is not
                        // because 2.1 < 1.5 fails.
                        if( _simulateTime >= 0.0f && 
                            _simulateTime < _resetCutoffTime && 
                            m_LastResetTimes[ i ] < m_TimeElapsed - _resetCutoffTime )
                        {
                            SetRandomSeed( _particleSystem );

                            m_LastResetTimes[ i ] = m_TimeElapsed;
                        }

                        // Simulate restarts by default, so each frame the copy is rebuilt from its
                        // start up to this phase.
                        _particleSystem.Simulate( _simulateTime );
                    }
                }
            }
        }
    }

    /// <summary>
    /// The signed random value is cast to uint, so negative results wrap to large seeds.
    /// </summary>
    private void SetRandomSeed( ParticleSystem a_ParticleSystem )
    {
        a_ParticleSystem.randomSeed = (uint)Random.Range( int.MinValue, int.MaxValue );
    }
}
