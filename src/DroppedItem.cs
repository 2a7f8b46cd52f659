/*
 * Puts a pickup in the world and hands it to the player's inventory. Spawn loads the item's model
 * as a child, then a coroutine moves the pickup by a random offset onto the ground and grows it
 * in. Touching the player counts only after that. Collecting shows a named notice and a
 * rarity-coloured popup for ordinary items, adds the item to the inventory and destroys the
 * pickup.
 */
using System;
using UnityEngine;
using System.Collections;

public class DroppedItem : MonoBehaviour
{
    public  string      m_ItemTag = string.Empty;
    public  int         m_ItemCount = 1;
    private GameObject  m_ItemPrefab;

    private bool        m_HasSpawned;

    private void GiveItem()
    {
		// Tags containing COINSTACK or XP_TOKEN skip the notices but still reach the inventory. An
		// empty tag or a count of zero or less adds nothing, yet the pickup is destroyed either
		// way.
		if (m_ItemCount > 0 && !string.IsNullOrEmpty(m_ItemTag))
		{

			if(!m_ItemTag.Contains("COINSTACK") && !m_ItemTag.Contains("XP_TOKEN"))
			{
				DatabaseItem item = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(m_ItemTag);

				adv_Item i = null;
				Texture t = null;

				if(item != null)
				{
					i = item.ToItem();
				}

				if(i != null)
				{
					// A missing icon falls back to a text-only notice and logs an error.
					t = bfsResources.Load(i.GetFormatted2DString()) as Texture;
				}

				if(i != null)
				{
					if(t != null)
					{
						NotificationSystem.instance.SubmitSprite("Item found! (" + i.m_Name + ")", t);
					}
					else
					{
						NotificationSystem.instance.Submit("Item found! (" + i.m_Name + ")");
						Debug.LogError("Couldn't find icon for item: " + m_ItemTag);
					}

					Color c = Color.white;
					// Rarities not listed here keep white.
					switch(i.m_Rarity)
					{
						case adv_ItemStructs.Rarity.COMMON:
							c = Color.white;
							break;
						case adv_ItemStructs.Rarity.RARE:
							c = Color.cyan;
							break;
						case adv_ItemStructs.Rarity.UNIQUE:
							c = Color.yellow;
							break;
						case adv_ItemStructs.Rarity.LEGENDARY:
							c = Color.magenta;
							break;
					}

					PopupTextManager.ShowMessage("Found " + i.m_Name + "!", c, PopupTextType.FLOATUP, PlayerCombatant.m_Instance.m_Transform.position, 0.8f);
				}
			}

	        adv_InventoryManager.m_InventManager.AddItem(m_ItemTag, m_ItemCount, false);
		}
        
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider a_Other)
    {
        if (m_HasSpawned && a_Other.gameObject.tag == "Player")
        {
            GiveItem();
        }
    }

    private void OnTriggerStay(Collider a_Other)
    {
        if (m_HasSpawned && a_Other.gameObject.tag == "Player")
        {
            // Standing still on the pickup does nothing: the squared speed must exceed 0.1, that
            // is, a speed above about 0.32 units per second.
            if (a_Other.gameObject.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0.1f)
            {
                GiveItem();
            }
        }
    }

    public void Spawn(adv_Item a_ItemToSpawn, int a_Count, string a_AssetPathToUse = "")
    {
        m_ItemTag = a_ItemToSpawn.m_ItemTag;
        m_ItemCount = a_Count;

        string path = a_ItemToSpawn.m_3DDataID;
        if (a_AssetPathToUse != string.Empty)
        {
            path = a_AssetPathToUse;
        }
        // Turns an asset path into a load path, e.g. Assets/Resources/Items/Sword.prefab becomes
        // Items/Sword.
        path = path.Replace("Assets/Resources/", string.Empty);
        path = path.Replace("Assets/ResourcesNotUsedInBuild/", string.Empty);
        path = path.Replace(".prefab", string.Empty);
        
        m_ItemPrefab = Instantiate(bfsResources.Load(path)) as GameObject;
        m_ItemPrefab.transform.parent = transform;
        m_ItemPrefab.transform.localPosition = Vector3.zero;
        
        StartCoroutine(PlaySpawnAnimation());
    }
    public void Spawn(string a_ItemToSpawn, int a_Count, string a_AssetPathToUse = "")
    {
        m_ItemTag = a_ItemToSpawn;
        m_ItemCount = a_Count;

        adv_Item a = adv_ItemDatabaseInterface.GetItem(m_ItemTag);
		
		string path = a.m_3DDataID;
        if (a_AssetPathToUse != string.Empty)
        {
            path = a_AssetPathToUse;
        }
        path = path.Replace("Assets/Resources/", string.Empty);
        path = path.Replace("Assets/ResourcesNotUsedInBuild/", string.Empty);
        path = path.Replace(".prefab", string.Empty);
		
        // If nothing loads, only a log is written; the spawn animation never runs, so m_HasSpawned
        // stays false and the pickup can never be collected.
        if(bfsResources.Load(path) != null)
		{
			m_ItemPrefab = Instantiate(bfsResources.Load(path)) as GameObject;
			m_ItemPrefab.transform.parent = transform;
			m_ItemPrefab.transform.localPosition = Vector3.zero;
			
			StartCoroutine(PlaySpawnAnimation());
		}
		else
		{
			Debug.Log("Couldn't find asset: " + path);
		}
    }

    /// <summary>
    /// Runs the scatter and grow-in without loading a model, which still enables pickup when it
    /// finishes.
    /// </summary>
    public void JustPlaySpawnAnimation()
    {
        StartCoroutine(PlaySpawnAnimation());
    }

    private IEnumerator PlaySpawnAnimation()
    {
        float _SpawnRadius = 1.0f;
        Vector2 _SpawnDir = UnityEngine.Random.insideUnitCircle;
        Vector3 _SpawnV3 = default(Vector3).FromVector2(_SpawnDir, true) * _SpawnRadius;

        transform.position += _SpawnV3;
        transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
        
        transform.localScale = Vector3.zero;
        float _TransitionTime = 0.25f;
        float _PrevTime = 0.0f;
        // Grows the scale linearly over 0.25 seconds of scrTimeKeeper time. With steps of 0.1 the
        // scale goes 0.4, then 0.8; the loop then exits because 0.3 is not below 0.25, and the
        // scale snaps to 1.
        while (_PrevTime + scrTimeKeeper.Instance.f_deltaTime < _TransitionTime)
        {
            _PrevTime += scrTimeKeeper.Instance.f_deltaTime;
            transform.localScale = Vector3.one * (_PrevTime / _TransitionTime);
            yield return 0;
        }
        transform.localScale = Vector3.one;

        // Set last so the trigger handlers ignore the player until the model is full size.
        m_HasSpawned = true;
    }
}
