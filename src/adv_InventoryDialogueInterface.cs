/*
 * Exposes inventory queries and actions to the dialogue system by name. The constructor hands the
 * base class parallel arrays of names, return types and item-picker windows, and registers itself
 * in a static. Only while the game is playing does it bind those names to the inventory manager's
 * methods.
 */
using UnityEngine;

public class adv_InventoryDialogueInterface : adv_DialogueNodeInterface 
{
	#region Public Variables
	public static adv_InventoryDialogueInterface m_InventInterface;
	#endregion
	// made to protect the integrety of the arrays in the plugin object
	// so that they cannot be altered at run time.
	#region Private Variables
	private string [] _AvailableVariables 
		= new string[1] 
		{"Bags Full"};
	
	/// <summary>
	/// Parallel to _AvailableVariables by index: "Bags Full" is a BOOL.
	/// </summary>
	private string [] _VariableTypes 
		= new string [1]
		{ "BOOL" };
	
	private string [] _AvailableMethods 
		= new string[2]
		{"HasItem", "ItemCount"};
	
	/// <summary>
	/// Index-matched to _AvailableMethods: HasItem returns BOOL and ItemCount returns INT.
	/// </summary>
	private string [] _MethodReturnTypes
		= new string [2]
		{ "BOOL", "INT" };
	
	private CustomWindows [] _OpenCustomWindowM
		= new CustomWindows[2]
		{ CustomWindows.ITEM_PICKER, 
		CustomWindows.ITEM_PICKER};
	
	private string [] _Actions
		= new string [2]
		{"GiveItem", 
		"RemoveItem"};
	
	private CustomWindows [] _OpenCustomWindowA
		= new CustomWindows[2]
		{ CustomWindows.ITEM_PICKER, 
		CustomWindows.ITEM_PICKER};
	#endregion
	
	#region Constructors
	public adv_InventoryDialogueInterface()
	{
		m_AvailableVariables = _AvailableVariables;
		m_VariableTypes = _VariableTypes;
		m_AvailableMethods = _AvailableMethods;
		m_MethodReturnTypes = _MethodReturnTypes;
		m_ActionList = _Actions;
		
		m_OpenCustomWindowM = _OpenCustomWindowM;
		m_OpenCustomWindowA = _OpenCustomWindowA;
		
		// Set before PopulateFunctions runs, so the static is already available while population
		// runs.
		m_InventInterface = this;
		
		// Outside play mode only the name arrays are set, and no delegates are bound.
		if( Application.isPlaying )
		{
			m_InterfaceObject = adv_InventoryManager.m_InventManager;
			
			PopulateFunctions();
		}
	}
	#endregion
	
	#region Manipulation Calls
	protected override void PopulateFunctions()
	{
		base.PopulateFunctions();
		
		if( m_InterfaceObject != null )
		{
			adv_InventoryManager tmp = (adv_InventoryManager)m_InterfaceObject;
			
			m_Actions.Add(_Actions[0], 
			              new System.Action<string>(tmp.AddItem));
			m_Actions.Add(_Actions[1], 
			              new System.Action<string>(tmp.RemoveItem));

			// The "ItemCount" name is bound to the manager's CountItem, which sums the count over
			// all containers.
			m_IntFunctions.Add(_AvailableMethods[1], 
			                   new System.Func<string, int>(tmp.CountItem));

			// IsFull ignores its string argument and is true only when every container reports
			// full.
			m_BoolFunctions.Add(_AvailableVariables[0],
			                    new System.Func<string, bool>(tmp.IsFull));
			
			m_BoolFunctions.Add(_AvailableMethods[0],
			                    new System.Func<string, bool>(tmp.HasItem));
			
			m_Populated = true;
		}
		else
		{
			// Without a registered inventory manager, nothing is bound and m_Populated stays
			// false.
			Debug.LogError("Population failed! InterfaceObject is null!");
			m_Populated = false;
		}
	}
	#endregion
}
