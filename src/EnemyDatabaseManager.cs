//
// Helper class to attach to Enemy prefab GO
// Add behaviour components from enemy SubSpecies database entry
// at runtime and initializes AIManager & Combatant with stats
// 

using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyDatabaseManager : MonoBehaviour 
{   
    protected DatabaseEnemySubSpecies m_DatabaseSubSpecies;

    public Combatant m_Combatant;
    public CombatantSoundManager m_CSoundManager;

    private int m_NumSkills;
    private bool m_AllBehavesAttached;
    private bool m_AllSkillsReceived;
    private int m_CurrentNumSkills;
    
    public DatabaseEnemySubSpecies SpeciesData { get { return m_DatabaseSubSpecies; } }
    
    void Start()
    {
        if( m_Combatant == null)
        {
            // Falls back to a sibling component when none was assigned in the inspector; Init
            // relies on it being set.
            m_Combatant = GetComponent<Combatant>();
            if ( m_Combatant == null)
            {
                Debug.LogError("No combatant found for this Enemy Database Manager.", gameObject);
            }
        }
    }

        
    //
    // Add behaviours from Database/Initialise AIManager
    // 
    public void Init(DatabaseEnemySubSpecies a_DatabaseSubSpecies )
    {
        m_AllBehavesAttached = false;
        // Subscribed on every Init, but unsubscribed only once all skills arrive in
        // OnSkillReceived.
        m_Combatant.ReceivedASkill += OnSkillReceived;
        
        m_DatabaseSubSpecies = a_DatabaseSubSpecies;
        
        if ( m_CSoundManager == null)
        {
            m_CSoundManager = GetComponent<CombatantSoundManager>();
        }
        
        if ( m_CSoundManager != null)
        {
            // Copies the lists, so later edits to the database entry do not reach this sound
            // manager.
            m_CSoundManager.m_OnHitSoundTags = m_DatabaseSubSpecies.m_OnHitSoundTags.ToArray();
            m_CSoundManager.m_OnAttackSoundTags = m_DatabaseSubSpecies.m_OnAttackSoundTags.ToArray();
            m_CSoundManager.m_OnDefeatedSoundTags = m_DatabaseSubSpecies.m_OnDefeatedSoundTags.ToArray();
            m_CSoundManager.m_OtherSoundTags = m_DatabaseSubSpecies.m_OtherSoundTags.ToArray();
        }
        
                
        AIManager AI = m_Combatant.GetComponent<AIManager>();
        
        m_CurrentNumSkills = 0;
        bool _OpenedDatabase = false;
        // The database is opened only if needed, and then closed again below, so an already-open
        // database stays open.
        if ( !DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            DatabaseManagerSpiritAnimals.OpenDatabase();
            _OpenedDatabase = true;
        }
        
        // remove all existing scripts before adding new ones:
        BaseBehaviour[] _Behaviors = GetComponents<BaseBehaviour>();
        foreach (BaseBehaviour _B in _Behaviors)
        {
            // Destroy is deferred to the end of the frame, so the old behaviours still exist while
            // the new ones are added.
            Destroy(_B);
        }
        
        // also remove from AIManager:
        AI.m_Behaviours.Clear();
        
        // also remove from Combatant
        m_Combatant.m_Skills = new List<Skill_2>();
        m_Combatant.m_WeaponSkills = new List<WeaponSkill_2>();
        m_Combatant.m_RangedWeaponSkills = new List<WeaponSkill_2>();
                
        // behaviours in DatabaseEnemySubSpecies:
        List<BehaviourOverrideClass> _Behaviours = m_DatabaseSubSpecies.GetBehaviours();
        
        m_AllSkillsReceived = false;
        // Total skills expected across all behaviours; initialisation waits until this many
        // ReceivedASkill events have fired.
        m_NumSkills = 0;
        foreach ( BehaviourOverrideClass _Behaviour in _Behaviours)
        {
            // this is the count
            if ( !string.IsNullOrEmpty(DatabaseBehaviour.GetComponentNameString(_Behaviour.m_ClassName)))
            {
                m_NumSkills += DatabaseManagerSpiritAnimals.m_DatabaseData.GetBehaviourByClass(_Behaviour.m_ClassName).GetSkillTags().Count;
            }
        }
        // add behaviors to GO:
        for( int i =0; i< _Behaviours.Count; i++)
        {
            BehaviourOverrideClass _Behaviour = _Behaviours[i];

            // Behaviours with no component name are skipped, and their skills were not counted
            // above.
            string _scriptName = DatabaseBehaviour.GetComponentNameString(_Behaviour.m_ClassName);
            
            if ( _scriptName != null
                && _scriptName != string.Empty)
            {
                System.Type _scriptType = Helper.GetAssemblyType(_scriptName);
                object componentAsObject  = gameObject.AddComponent(_scriptType);
                
                BaseBehaviour _scriptComponent = componentAsObject as BaseBehaviour;
                
                // we need this to make sure all skills have been received before we initialize AIManager
                
                string[] _SkillIDs = DatabaseManagerSpiritAnimals.m_DatabaseData.GetBehaviourByClass(_Behaviour.m_ClassName).GetSkillTags().ToArray();

                if ( _scriptComponent != null)
                {
                    // Skills may arrive through ReceivedASkill during this call, before
                    // m_AllBehavesAttached is true, so they are counted but not acted on yet.
                    _scriptComponent.ReceiveOverrideDictionary(_Behaviour.m_OverrideValues, _SkillIDs );   
                }
                
                // Note: this is safe to do at runtime - the other AI behaviours are pulled off the prefab this way
                AI.m_Behaviours.Add(_scriptComponent);
            }
        }
        
        // add base wander if none, only if not in multiplayer
        if ( Helper.InMultiplayerScene( Helper.MultiPlayer.GAMEPLAY_AI) == false && GetComponent<WanderBehaviour>() == null)
        {
            // The fallback wander has no skill tags, so it adds nothing to the expected skill
            // count.
            string _scriptName = DatabaseBehaviour.GetComponentNameString(DatabaseBehaviour.BehaviourClassNames.WANDER);
            
            System.Type _scriptType = Helper.GetAssemblyType(_scriptName);
            object componentAsObject  = gameObject.AddComponent(_scriptType);
            
            BaseBehaviour _scriptComponent = componentAsObject as BaseBehaviour;
            
            // wander script has no overrides
            Dictionary< string, System.Object> _Overrides = new Dictionary<string, object>();
            
            if ( _scriptComponent != null)
            {
                _scriptComponent.ReceiveOverrideDictionary(_Overrides, new string[0]);   
            }
            
            // Note: this is safe to do at runtime - the other AI behaviours are pulled off the prefab this way
            AI.m_Behaviours.Add(_scriptComponent);
        }

        m_AllBehavesAttached = true;
        if ( _OpenedDatabase)
        {
            DatabaseManagerSpiritAnimals.CloseDatabase();
        }

        // Covers the case where every skill arrived during the loop above, or none were expected;
        // here the event is not unsubscribed.
        if (!m_AllSkillsReceived && m_CurrentNumSkills >= m_NumSkills)
        {
            m_Combatant.InitSkills();
            AI.Initialise();
            m_Combatant.ReceiveStats(m_DatabaseSubSpecies.m_Stats, m_DatabaseSubSpecies.GetSingularName());
        }
    }

    public void OnSkillReceived()
    {
        m_CurrentNumSkills++;
        // Skills arriving after Init finished trigger the final initialisation here, exactly once,
        // because the handler then unsubscribes itself.
        if (m_AllBehavesAttached && m_CurrentNumSkills >= m_NumSkills)
        {
            m_Combatant.InitSkills();

            AIManager AI = m_Combatant.GetComponent<AIManager>();
			AI.Initialise();
            
			m_Combatant.ReceiveStats(m_DatabaseSubSpecies.m_Stats, m_DatabaseSubSpecies.GetSingularName());
            m_Combatant.ReceivedASkill -= OnSkillReceived;
            m_AllSkillsReceived = true;
        }
    }
}
