/*
 * Describes a modular weapon as a weapon tag plus an ordered list of DatabaseWeaponComponent
 * entries, which it can save to and load from nested dictionaries. At runtime,
 * InstantiateModularWeapon clones each component's 3D prefab and restyles it with
 * ApplyWeaponSilhouetteShader. It then uses AttachChild and FindChildObject to snap each
 * component's own locator onto a named locator in its parent component, and parents components
 * that have no parent tag to the supplied root. A separate static path, InitialiseAssetLists
 * driving PopulateComponentType, loads component prefabs from Resources into a dictionary keyed by
 * component kind and then weapon type, trimming trailing spaces from node names as it goes.
 * DatabaseWeapon reads the component list to build a 2D icon name from the head component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// This class holds information about modular weapon assets
/// </summary>
public class DatabaseWeaponAsset : DatabaseBaseObject
{
    /// <summary>
    /// Signifies a guards component
    /// </summary>
    public const string COMPONENT_Guards = "guards";

    /// <summary>
    /// Signifies a pommels component
    /// </summary>
    public const string COMPONENT_Pommels = "pommels";

    /// <summary>
    /// Signifies a left heads component
    /// </summary>
    public const string COMPONENT_HeadsLeft = "heads_left";

    /// <summary>
    /// Signifies a right heads component
    /// </summary>
    public const string COMPONENT_HeadsRight = "heads_right";

    /// <summary>
    /// Signifies a caps component
    /// </summary>
    public const string COMPONENT_Caps = "caps";

    /// <summary>
    /// Signifies a handles component
    /// </summary>
    public const string COMPONENT_Handles = "handles";

    /// <summary>
    /// Signifies a heads component
    /// </summary>
    public const string COMPONENT_Heads = "heads";

    /// <summary>
    /// Signifies a shafts component
    /// </summary>
    public const string COMPONENT_Shafts = "shafts";

    /// <summary>
    /// Signifies a decorations component
    /// </summary>
    public const string COMPONENT_Decorations = "decorations";

    /// <summary>
    /// Signifies an arms component
    /// </summary>
    public const string COMPONENT_Arms = "arms";

    /// <summary>
    /// Signifies a bodies component
    /// </summary>
    public const string COMPONENT_Bodies = "bodies";

    /// <summary>
    /// Signifies a sights component
    /// </summary>
    public const string COMPONENT_Sights = "sights";

    /// <summary>
    /// Weapon type keys, used as the inner dictionary key by PopulateComponentType; for example
    /// TYPE_TypeAxes under COMPONENT_Caps fills the "caps" → "axes" list.
    /// </summary>
    public const string TYPE_Generic = "generic";
    public const string TYPE_TypeAxes = "axes";
    public const string TYPE_TypeMaces = "maces";
    public const string TYPE_TypeStaves = "staves";
    public const string TYPE_TypeSwords = "swords";
    public const string TYPE_TypeDaggers = "daggers";
    public const string TYPE_TypeSpears = "spears";
    public const string TYPE_TypeBows = "bows";
    public const string TYPE_TypeCrossBows = "crossbows";

    // Locator types

    public const string LOCATOR_LocatorCapTop = "cap_top";
    /// <summary>
    /// When one of these locator names is passed to AttachChild, FindChildObject matches it against
    /// transform names with exact, case-sensitive comparison, so the prefab nodes must carry these
    /// names after trailing spaces are trimmed.
    /// </summary>
    public const string LOCATOR_LocatorCapBottom = "cap_bottom";
    public const string LOCATOR_LocatorCap = "cap_locator";
    public const string LOCATOR_LocatorHeadTop = "head_top";
    public const string LOCATOR_LocatorHeadBottom = "head_bottom";
    public const string LOCATOR_LocatorHead = "head_locator";
    public const string LOCATOR_LocatorHeadLeft = "head_L_locator";
    public const string LOCATOR_LocatorHeadRight = "head_R_locator";
    public const string LOCATOR_LocatorShaft = "shaft_locator";
    public const string LOCATOR_LocatorShaftTop = "shaft_top";
    public const string LOCATOR_LocatorShaftTop_A = "shaft_top_a";
    public const string LOCATOR_LocatorShaftTop_B = "shaft_top_b";
    public const string LOCATOR_LocatorShaftMid = "shaft_mid";
    public const string LOCATOR_LocatorShaftBottom = "shaft_bottom";
    public const string LOCATOR_LocatorHandleTop = "handle_top";
    public const string LOCATOR_LocatorHandle = "handle_locator";
    public const string LOCATOR_LocatorHandleBottom = "handle_bottom";
    public const string LOCATOR_LocatorPlayer = "player_locator";
    public const string LOCATOR_LocatorGuard = "guard_locator";
    public const string LOCATOR_LocatorPommel = "pommel_locator";
    public const string LOCATOR_LocatorDecoration = "decoration_locator";
    public const string LOCATOR_LocatorSight = "sight_locator";
    public const string LOCATOR_LocatorBodyHead = "body_head";
    public const string LOCATOR_LocatorBodySight = "body_sight";

    /// <summary>
    /// The weapon tag that defines which weapon this asset is for
    /// </summary>
    private string m_WeaponTag = string.Empty;

    /// <summary>
    /// The list of 3D assets comprising this
    /// </summary>
    private List<DatabaseWeaponComponent> m_WeaponComponents = new List<DatabaseWeaponComponent>();

    /// <summary>
    /// Weapon asset class constructor
    /// </summary>
    public DatabaseWeaponAsset()
    {
    }

    /// <summary>
    /// Saves to a dictionary.
    /// </summary>
    /// <returns><see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/>.</returns>
    public override Dictionary<string, object> SaveToDictionary()
    {
        // Builds a fresh dictionary holding only the weapon tag and the components, without
        // calling the base class save.
        Dictionary<string, object> kDict = new Dictionary<string, object>();
        kDict["weaponTag"] = m_WeaponTag;
        // Each component is stored as its own dictionary inside an object array, which is the
        // shape LoadFromDictionary casts back from.
        object[] kStoredWeaponComponents = new object[m_WeaponComponents.Count];
        for (int i = 0; i < m_WeaponComponents.Count; ++i)
            kStoredWeaponComponents[i] = m_WeaponComponents[i].SaveToDictionary();

        kDict["weaponComponents"] = kStoredWeaponComponents;

        return kDict;
    }

    /// <summary>
    /// Loads from a dictionary.
    /// </summary>
    /// <param name="jsonDict">The <see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/> to load values form</param>
    /// <param name="mainThread">If set to <c>true</c> main thread.</param>
    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        // Any exception is logged as a warning and swallowed, so a bad entry can leave the asset
        // partly loaded: components read before the failure stay in the list.
        try
        {
            // Load base data
            m_WeaponTag = GetValueFromDict(jsonDict, "weaponTag", string.Empty, true); ;

            // A missing "weaponComponents" key yields null and leaves an empty component list
            // rather than failing.
            object[] kWeaponComponents = GetValueFromDict<object[]>(jsonDict, "weaponComponents", null, false);
            // Clearing first makes a reload replace the components instead of appending to those
            // already held.
            m_WeaponComponents.Clear();
            if (kWeaponComponents != null)
            {
                foreach (object kWeaponComponent in kWeaponComponents)
                {
                    DatabaseWeaponComponent kNewWeaponComponent = new DatabaseWeaponComponent();
                    // Each element must be a Dictionary<string, object>; any other element makes
                    // this cast throw, which ends the loop at the catch below.
                    kNewWeaponComponent.LoadFromDictionary((Dictionary<string, object>)kWeaponComponent, mainThread);

                    m_WeaponComponents.Add(kNewWeaponComponent);
                }
            }
        }
        catch (Exception kException)
        {
            Debug.LogWarning("Error parsing data from json dict for class DatabaseWeaponAsset with error:\n" + kException);
        }
    }

    /// <summary>
    /// Gets the weapon asset tag
    /// </summary>
    public string GetWeaponAssetTag()
    {
        // Returns the tag as stored; SetWeaponAssetTag and LoadFromDictionary are the only writers
        // shown.
        return m_WeaponTag;
    }

    /// <summary>
    /// Gets the components
    /// </summary>
    public List<DatabaseWeaponComponent> GetWeaponComponents()
    {
        // Returns the live list, not a copy, so callers that add or remove entries change this
        // asset, including what InstantiateModularWeapon builds and what DatabaseWeapon uses for
        // its icon.
        return m_WeaponComponents;
    }

    /// <summary>
    /// Sets the weapon asset tag
    /// </summary>
    public void SetWeaponAssetTag(string a_WeaponTag)
    {
        // Only the stored value changes; no check or lookup is done here.
        m_WeaponTag = a_WeaponTag;
    }

    /// <summary>
    /// Adds a weapon component
    /// </summary>
    public void AddWeaponComponent(DatabaseWeaponComponent a_Component)
    {
        // Appends to the end; InstantiateModularWeapon walks components in this list order.
        m_WeaponComponents.Add(a_Component);
    }
    
    /// <summary>
    /// Applies the weapon silhouette shader.
    /// </summary>
    /// <param name="go">Go.</param>
    public static void ApplyWeaponSilhouetteShader(GameObject go)
    {
        // GetComponentsInChildren includes renderers on go itself as well as on its descendants.
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

        for (int rendererIdx = 0; rendererIdx < renderers.Length; ++rendererIdx)
        {
            // Particle systems ignore the replacement shader for some reason.
            ParticleSystem particleSystem = renderers[rendererIdx].GetComponent<ParticleSystem>();
            // Renderers on the same GameObject as a ParticleSystem are left untouched.
            if (particleSystem != null)
            {
                continue;
            }

            Renderer weaponRenderer = renderers[rendererIdx];
            for (int matCount = 0; matCount < weaponRenderer.materials.Length; matCount++)
			{
				Material matToUse = weaponRenderer.materials[matCount];
                // The render queue changes on every material in every scene; the shader swap and
                // colour setup below happen only in the scenes this condition lists.
                matToUse.renderQueue = 2505;
                // Restyling happens only in the room level, dungeon level, any multiplayer scene
                // or the courtyard scene; elsewhere materials keep their original shader.
                if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" || JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" || Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
                {
                    // The shader is looked up by its full name string, and the properties set next
                    // are written onto whichever shader this returns.
                    matToUse.shader = Shader.Find("Legacy Shaders/Self-Illumin/VertexLit");
                    matToUse.SetColor("_Color", Color.white);
                    matToUse.SetColor("_SpecColor", Color.white);
                    matToUse.SetColor("_Emission", new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    matToUse.SetFloat("_Shininess", 0.1f);
                    matToUse.SetColor("_SilhouetteColor", Combatant.PLAYER_SILHOUETTE_COLOUR);
                }
            }
        }
    }


    /// <summary>
    /// Instantiates the modular weapon
    /// </summary>
    /// <param name="a_RootWeaponObject"></param>
    public void InstantiateModularWeapon(GameObject a_RootWeaponObject)
    {
        // Maps each component tag to its instantiated clone; both loops below use this map to find
        // parents and children by tag.
        Dictionary<string, GameObject> kWeaponComponents = new Dictionary<string, GameObject>();

        // Iterate the list of components instatiating unparented versions of the component into a dictionary
        foreach (DatabaseWeaponComponent kWeaponComponent in GetWeaponComponents())
        {
            GameObject kComponentGameObject = kWeaponComponent.GetDatabase3DAsset().Asset3DGameObject;
            if (kComponentGameObject != null)
            {
                // Clones start unparented and are only joined into a hierarchy by the second loop.
                GameObject kComponentObject = UnityEngine.Object.Instantiate(kComponentGameObject) as GameObject;
                ApplyWeaponSilhouetteShader(kComponentObject);
                // Renaming the clone to its component tag makes the GameObject name equal the
                // dictionary key. Dictionary.Add throws on a repeated key, so component tags must
                // be unique within one asset.
                kComponentObject.name = kWeaponComponent.GetComponentTag();
                kWeaponComponents.Add(kComponentObject.name, kComponentObject);
            }
            else
            {
                // A component whose prefab is missing is skipped, so later components that name it
                // as parent hit the "component missing" branch.
                Debug.LogError("Couldnt get component [" + kWeaponComponent + "]...");
            }
        }

        // Parent the components together into a model
        for (int iWeaponComponent = 0; iWeaponComponent < GetWeaponComponents().Count; ++iWeaponComponent)
        {
            // The list is read again by index, so a component that failed to instantiate still
            // appears here even though it has no clone.
            DatabaseWeaponComponent kWeaponComponent = GetWeaponComponents()[iWeaponComponent];

            // Check for parent
            if (kWeaponComponent.GetParentTag() != string.Empty)
            {
                // Both child and parent must have been instantiated; otherwise the build stops at
                // the break, and the remaining components stay loose in the scene root.
                if (kWeaponComponents.ContainsKey(kWeaponComponent.GetComponentTag()) &&
                    kWeaponComponents.ContainsKey(kWeaponComponent.GetParentTag()))
                {
                    // The first failed attachment also ends the loop, so components later in the
                    // list are never parented.
                    if (!AttachChild(kWeaponComponents[kWeaponComponent.GetParentTag()].transform, kWeaponComponent.GetParentLocatorTag(),
                        kWeaponComponents[kWeaponComponent.GetComponentTag()].transform, kWeaponComponent.GetComponentLocatorTag()))
                    {
                        Debug.LogError("Unable to build weapon: component attachment failed");
                        break;
                    }
                }
                else
                {
                    Debug.LogError("Unable to build weapon: component missing");
                    break;
                }
            }
            else if (kWeaponComponents.ContainsKey(kWeaponComponent.GetComponentTag()))
            {
                // A component with an empty parent tag becomes a direct child of the root; all
                // others sit beneath a locator inside their parent component.
                kWeaponComponents[kWeaponComponent.GetComponentTag()].transform.parent = a_RootWeaponObject.transform;
            }
        }

        // Loop through all children and set their local rotation
        foreach (Transform kChildTransform in a_RootWeaponObject.transform)
        {
            // Only direct children of the root are rotated, which means the parentless components
            // and anything else already under the root. Attached components inherit the rotation
            // through the hierarchy.
            kChildTransform.localRotation = Quaternion.Euler(90.0f, 30.0f, 20.0f);
        }
    }

    /// <summary>
    /// Attaches the a child object to the parent via the specified locators
    /// </summary>
    public static bool AttachChild(Transform a_ParentObject, string a_ParentLocatorTag, Transform a_ChildObject, string a_ChildLocatorTag)
    {
        // Returns true only when both locators were found and the child was moved; a null child
        // returns false with no log.
        bool bresult = false;

        // If we have a non-null child object
        if (a_ChildObject != null)
        {
            // Get the parent locator object
            Transform parentLocatorObject = FindChildObject(a_ParentObject, a_ParentLocatorTag);
            // The parent locator is searched only among descendants of the parent, never the
            // parent transform itself.
            if (parentLocatorObject != null)
            {
                // Get the child locator object
                Transform childLocatorObject = FindChildObject(a_ChildObject, a_ChildLocatorTag);
                if (childLocatorObject != null)
                {
                    // Set the object parent
                    a_ChildObject.parent = parentLocatorObject;

                    // Translate the child object back by the distance between the two locator objects
                    Vector3 childPositionTranslateBack = a_ChildObject.position - childLocatorObject.position;
                    // Setting Transform.parent keeps world position, so this shift lands the child
                    // locator exactly on the parent locator. Example: child at (0,0,0) with its
                    // locator at (0,1,0) and parent locator at (2,3,0) gives an offset of
                    // (0,-1,0), a new position of (2,2,0), and the child locator at (2,3,0).
                    // Rotation is not aligned.
                    a_ChildObject.position = parentLocatorObject.position + childPositionTranslateBack;
                    bresult = true;
                }
                else
                {
                    Debug.LogError("Failed to locate child object [ " + a_ChildLocatorTag + " ] in parent object [ " + a_ChildObject.name + " ]");
                }
            }
            else
            {
                Debug.LogError("Failed to locate child object [ " + a_ParentLocatorTag + " ] in parent object [ " + a_ParentObject.name + " ]");
            }
        }

        return bresult;
    }

    /// <summary>
    /// Searches for an object within the specified parent hierarchy
    /// </summary>
    public static Transform FindChildObject(Transform a_ParentObject, string a_ObjectTag)
    {
        // Depth-first search: each child is compared, and on a mismatch its whole subtree is
        // searched before moving to the next sibling. The first match in that order wins, and
        // a_ParentObject itself is never compared.
        foreach(Transform kObject in a_ParentObject)
        {
            if (kObject.name != a_ObjectTag)
            {
                // Otherwise, recurse for descendant checking
                Transform kChild = FindChildObject(kObject, a_ObjectTag);
                if (kChild != null)
                    return kChild;
            }
            else
            {
                return kObject;
            }
        }

        // Returns null when no descendant has the name, including when the parent has no children.
        return null;
    }

    /// <summary>
    /// Searches for an object within the specified parent hierarchy
    /// </summary>
    private GameObject FindObjectOfType(Dictionary<string, Dictionary<string, List<GameObject>>> a_WeaponComponentsList, string a_ObjectTag)
    {
        // Linear search across every component kind, weapon type and prefab list, in dictionary
        // enumeration order, returning the first GameObject whose name matches exactly.
        foreach (KeyValuePair<string, Dictionary<string, List<GameObject>>> weaponComponentTypePair in a_WeaponComponentsList)
        {
            foreach (KeyValuePair<string, List<GameObject>> ComponentPair in weaponComponentTypePair.Value)
            {
                foreach (GameObject gameObject in ComponentPair.Value)
                {
                    if (gameObject.name == a_ObjectTag)
                    {
                        return gameObject;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Renames all child assets with no spaces
    /// </summary>
    public static bool RenameChildAssets(Transform a_ParentObject, string a_ParentPath)
    {
        // a_ParentPath appears only in the success log; the renaming is done entirely by the
        // single-argument overload.
        bool bresult = false;
        string sOldName = a_ParentObject.name;
        // The node's name is captured before this call because the call may trim it.
        if (DatabaseWeaponAsset.RenameChildAssets(a_ParentObject))
        {
            Debug.Log("Successfully fixed asset: [ " + sOldName + " ] at path [ Assets/Resources/" + a_ParentPath + " ]");
        }
        return bresult;
    }

    /// <summary>
    /// Renames all child assets with no spaces
    /// </summary>
    public static bool RenameChildAssets(Transform a_ParentObject)
    {
        // Becomes true if this node or any descendant was renamed.
        bool bresult = false;

        // Loop through all children
        foreach (Transform childObject in a_ParentObject)
        {
            // Recurse for descendant checking
            if (RenameChildAssets(childObject))
                bresult = true;
        }

        // Only a trailing space triggers a rename, and empty names are skipped by the length
        // check. Trim then removes leading and trailing whitespace together, so " Head_01 "
        // becomes "Head_01".
        if (a_ParentObject.name.Length > 0 && a_ParentObject.name[a_ParentObject.name.Length - 1] == ' ')
        {
            a_ParentObject.name = a_ParentObject.name.Trim();

            bresult = true;
        }

        return bresult;
    }

    /// <summary>
    /// Loads and populates an asset list at the given path into the given dictionary
    /// </summary>
    public static void PopulateComponentType(Dictionary<string, Dictionary<string, List<GameObject>>> a_WeaponComponents, string a_ComponentBaseType, string a_ComponentType, string a_ComponentPath)
    {
        // Resources.LoadAll loads every asset under this path relative to a Resources folder, of
        // any type.
        object[] kResources = Resources.LoadAll(a_ComponentPath);

        // An empty result creates no dictionary entries at all, so later lookups of that kind and
        // type key will not find them.
        if ( kResources.Length > 0 )
        {
            // Populate list of weapon components
            if (!a_WeaponComponents.ContainsKey(a_ComponentBaseType))
            {
                // A new component kind gets its inner dictionary with this weapon type's list
                // already created; an existing kind only gains the type list if it lacks it.
                Dictionary<string, List<GameObject>> kComponentTypeList = new Dictionary<string, List<GameObject>>();
                kComponentTypeList.Add(a_ComponentType, new List<GameObject>());
                a_WeaponComponents.Add(a_ComponentBaseType, kComponentTypeList);
            }
            else if (!a_WeaponComponents[a_ComponentBaseType].ContainsKey(a_ComponentType))
            {
                a_WeaponComponents[a_ComponentBaseType].Add(a_ComponentType, new List<GameObject>());
            }

            foreach (object kDataObject in kResources)
            {
                // Only GameObject assets are kept; textures, materials and other loaded types are
                // ignored.
                if ( kDataObject is GameObject )
                {
                    // Rename children
                    RenameChildAssets(((GameObject)kDataObject).transform, a_ComponentPath + "/" + ((GameObject)kDataObject).name);

                    // Repeated calls with the same keys append again, so the same prefab can
                    // appear more than once; InitialiseAssetLists clears first to avoid this.
                    a_WeaponComponents[a_ComponentBaseType][a_ComponentType].Add(((GameObject)kDataObject));
                }
            }
        }
        else
        {
            Debug.LogWarning("No assets at location [ " + a_ComponentPath + " ] ensure path is accurate and assets are present");
        }
    }

    /// <summary>
    /// Initialises all component structures
    /// </summary>
    /// <param name="a_WeaponComponents"></param>
    public static void InitialiseAssetLists(Dictionary<string, Dictionary<string, List<GameObject>>> a_WeaponComponents)
    {
        // Clearing first makes each call rebuild the lists from Resources instead of adding
        // duplicates to earlier results.
        a_WeaponComponents.Clear();

        PopulateComponentType(a_WeaponComponents, COMPONENT_Caps, TYPE_Generic, "3D-Assets/Weapons/Components/Caps/Caps_Generic");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Caps, TYPE_TypeAxes, "3D-Assets/Weapons/Components/Caps/Caps_Axes");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Handles, TYPE_Generic, "3D-Assets/Weapons/Components/Handles/Handles_Generic");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Handles, TYPE_TypeSwords, "3D-Assets/Weapons/Components/Handles/Handles_Swords");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Handles, TYPE_TypeDaggers, "3D-Assets/Weapons/Components/Handles/Handles_Daggers");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Handles, TYPE_TypeBows, "3D-Assets/Weapons/Components/Handles/Handles_Bows");

        // Axe heads are split between the "heads_left" and "heads_right" kinds instead of "heads",
        // so callers must look under those keys for axes.
        PopulateComponentType(a_WeaponComponents, COMPONENT_HeadsLeft, TYPE_TypeAxes, "3D-Assets/Weapons/Components/Heads/Heads_Axes/Heads_Axes_Left");
        PopulateComponentType(a_WeaponComponents, COMPONENT_HeadsRight, TYPE_TypeAxes, "3D-Assets/Weapons/Components/Heads/Heads_Axes/Heads_Axes_Right");
        // These six calls share the "heads" kind, each filling a separate weapon type list under
        // it.
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeMaces, "3D-Assets/Weapons/Components/Heads/Heads_Maces");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeStaves, "3D-Assets/Weapons/Components/Heads/Heads_Staves");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeSwords, "3D-Assets/Weapons/Components/Heads/Heads_Swords");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeDaggers, "3D-Assets/Weapons/Components/Heads/Heads_Daggers");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeSpears, "3D-Assets/Weapons/Components/Heads/Heads_Spears");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Heads, TYPE_TypeCrossBows, "3D-Assets/Weapons/Components/Heads/Heads_CrossBows");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Guards, TYPE_TypeSwords, "3D-Assets/Weapons/Components/Guards/Guards_Swords");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Guards, TYPE_TypeDaggers, "3D-Assets/Weapons/Components/Guards/Guards_Daggers");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Shafts, TYPE_Generic, "3D-Assets/Weapons/Components/Shafts/Shafts_Generic");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Shafts, TYPE_TypeStaves, "3D-Assets/Weapons/Components/Shafts/Shafts_Staves");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Shafts, TYPE_TypeSpears, "3D-Assets/Weapons/Components/Shafts/Shafts_Spears");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Pommels, TYPE_TypeSwords, "3D-Assets/Weapons/Components/Pommels/Pommels_Swords");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Pommels, TYPE_TypeDaggers, "3D-Assets/Weapons/Components/Pommels/Pommels_Daggers");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Pommels, TYPE_TypeSpears, "3D-Assets/Weapons/Components/Pommels/Pommels_Spears");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Decorations, TYPE_TypeSwords, "3D-Assets/Weapons/Components/Decorations/Decorations_Swords");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Decorations, TYPE_TypeDaggers, "3D-Assets/Weapons/Components/Decorations/Decorations_Daggers");
        PopulateComponentType(a_WeaponComponents, COMPONENT_Decorations, TYPE_TypeSpears, "3D-Assets/Weapons/Components/Decorations/Decorations_Spears");

        // Arms, bodies and sights each hold a single weapon type: bows for arms, crossbows for
        // bodies and sights.
        PopulateComponentType(a_WeaponComponents, COMPONENT_Arms, TYPE_TypeBows, "3D-Assets/Weapons/Components/Arms/Arms_Bows");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Bodies, TYPE_TypeCrossBows, "3D-Assets/Weapons/Components/Bodies/Bodies_Crossbows");

        PopulateComponentType(a_WeaponComponents, COMPONENT_Sights, TYPE_TypeCrossBows, "3D-Assets/Weapons/Components/Sights/Sights_Crossbows");
    }
}
