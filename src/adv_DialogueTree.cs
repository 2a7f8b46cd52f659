/*
 * Loads a dialogue graph from an XML text asset into a flat array of nodes, where index 0 is the
 * root and nodes refer to their successors by array index. LoadTree sizes the array from the
 * nodecount attribute, then walks each node element in order. It dispatches on the type attribute
 * to a reader method, which parses the node's children through a subtree reader and returns an
 * initialised node. StepOut realigns the outer reader on node boundaries between reads. Start runs
 * the load automatically, LoadTree can be called again after m_Dialogue changes, and ConvertToXML
 * rebuilds the document from each node's ToXML.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

[AddComponentMenu("Adventure Framework/Dialogue System/Dialogue Tree")]
public class adv_DialogueTree : MonoBehaviour 
{
	public String m_Identifier;
	
	//Editor variables
	public TextAsset m_Dialogue;
	[HideInInspector]
	public bool m_LoadSuccessful = false;
	/// <summary>
	/// Nodes in file order; the next, child and branch values inside nodes index into this array.
	/// It stays null until a dialoguetree element has been read.
	/// </summary>
	private adv_DialogueNode[] m_Nodes;
	
	[HideInInspector]
	public int m_CurrentDepth;
	/// <summary>
	/// Slot that receives the next parsed node; it is reset to 0 at the start of each load so a
	/// reload overwrites from the root.
	/// </summary>
	private int m_CurrentLoadPosition = 0;
	[HideInInspector]
	public adv_NonPlayerCharacter m_Owner;

	private void Start()
	{
		LoadTree();
	}
	
	public adv_DialogueNode GetNode(int a_Index)
	{
		return m_Nodes[a_Index];
	}
	
	/// <summary>
	/// Returns null when no tree has been parsed yet, which lets callers test whether dialogue is
	/// loaded.
	/// </summary>
	public adv_DialogueNode GetRoot()
	{
		return (m_Nodes == null ? null : m_Nodes[0]);
	}
	
	public int GetNodeCount()
	{
		return m_Nodes.Length;
	}
	
	/// <summary>
	/// A missing asset, or a dialoguetree element with no node children, returns false and clears
	/// m_LoadSuccessful. Malformed numbers such as a non-numeric nodecount make int.Parse throw
	/// instead. A document with no dialoguetree element still returns true and leaves m_Nodes as it
	/// was.
	/// </summary>
	public bool LoadTree()
	{
		//set up references
		m_Owner = gameObject.GetComponent<adv_NonPlayerCharacter>();
		m_CurrentLoadPosition = 0;
		
		if(m_Dialogue == null)
		{
			m_LoadSuccessful = false;
			return false;
		}

		StringReader sReader = new StringReader(m_Dialogue.text);
		XmlTextReader textReader = new XmlTextReader(sReader);
		// A null resolver stops the reader from fetching external DTDs or entities.
		textReader.XmlResolver = null;
		XmlReader reader = textReader;
		
		if(reader != null)
		{
			while(reader.Read())
			{
				if(reader.Name == "dialoguetree")
				{
					// The array is sized from the nodecount attribute, not from the node elements
					// actually present. Fewer nodes leave trailing null slots; more nodes throw
					// IndexOutOfRangeException.
					m_Nodes = new adv_DialogueNode[int.Parse(reader.GetAttribute("nodecount"))];
					bool hasNodes = reader.ReadToDescendant("node");
					// Depth of the node elements, which StepOut returns to after each reader
					// method.
					int nodeDepth = reader.Depth;
					if(hasNodes)
					{	
						do
						{
							// An unknown type leaves its slot null, but the position still
							// advances, so later indexes stay aligned with file order.
							switch (reader.GetAttribute("type"))
							{
								case "speech":
									m_Nodes[m_CurrentLoadPosition] = ReadSpeechNode(reader);
								break;
								case "choice":
									m_Nodes[m_CurrentLoadPosition] = ReadChoiceNode(reader);
								break;
								case "action":
									m_Nodes[m_CurrentLoadPosition] = ReadActionNode(reader);
								break;
								case "datacheck":
									m_Nodes[m_CurrentLoadPosition] = ReadDataCheckNode(reader);
								break;
								case "localcall":
									m_Nodes[m_CurrentLoadPosition] = ReadLocalCallNode(reader);
								break;
								case "wait":
									m_Nodes[m_CurrentLoadPosition] = ReadWaitNode(reader);
								break;
							}
							// Reading through a subtree reader also moves the outer reader into
							// the node. StepOut skips back out to node depth so that
							// ReadToNextSibling finds the next node element.
							m_CurrentLoadPosition ++;
							//skip to the next sibling
							StepOut(reader, nodeDepth);
						}while(reader.ReadToNextSibling("node"));
					}
					else
					{
						Debug.LogError("No nodes in this Dialogue Tree");
						Debug.LogError(gameObject.name + "'s Dialogue Tree failed to Load!");
						m_LoadSuccessful = false;
						return false;
					}
				}
			}
			
		}
		else
		{
			Debug.LogError("Read XML File" + m_Dialogue.name + "Failed!");
			Debug.LogError(gameObject.name + "'s Dialogue Tree failed to Load!");
			m_LoadSuccessful = false;
			return false;
		}
		
		//finish
		m_LoadSuccessful = true;
		return true;
	}
	
	/// <summary>
	/// Expected layout, found by name in this order: actor; then speeches, whose count attribute
	/// gives the number of speech elements, each holding texttag and audiotag; then next.
	/// </summary>
	private adv_DialogueSpeech ReadSpeechNode(XmlReader a_Reader)
	{
		adv_DialogueSpeech node = new adv_DialogueSpeech();
		XmlReader reader = a_Reader.ReadSubtree();	
		//Character
		reader.ReadToDescendant("actor");

		string actorString  = reader.ReadElementString();
		//texts
		int depth = reader.Depth;
		reader.ReadToNextSibling("speeches");
		int count;
		// A missing or non-numeric count logs an error and leaves count at 0, so no pairs are read
		// and the node gets an empty array.
		if(!int.TryParse(reader.GetAttribute("count"), out count))
		{
			Debug.LogError("Failed to parse count attribute of Speeches!");
		}
		reader.ReadToDescendant("speech");
		int depth2 = reader.Depth;
		adv_DialogueSpeech.TextAndAudio[] textAndAudio = new adv_DialogueSpeech.TextAndAudio[count];
		for(int i = 0; i < count; i ++)
		{
			adv_DialogueSpeech.TextAndAudio ta = new adv_DialogueSpeech.TextAndAudio();
			reader.ReadToDescendant("texttag");
			ta.m_TextI18nTag = reader.ReadElementString();
			reader.ReadToNextSibling("audiotag");
			ta.m_AudioTextTag = reader.ReadElementString();
			textAndAudio[i] = ta;
			// Returns to speech depth so the following sibling search moves to the next speech
			// instead of searching inside the current one.
			StepOut(reader, depth2);
			reader.ReadToNextSibling("speech");
		}
		// Climbs back to the level of actor and speeches before looking for next.
		StepOut(reader, depth);
		reader.ReadToNextSibling("next");
		// next is the index in m_Nodes of the node that follows this one.
		int child = int.Parse(reader.ReadElementString());
		node.Initialise(actorString, textAndAudio, this);
		node.SetNext(child);
		return node;
	}
	
	/// <summary>
	/// Expected layout: a speech element holding actor, text and audio; then choices, with count
	/// and default attributes, holding choice elements of text and child. Each child is a node
	/// index.
	/// </summary>
	private adv_DialogueChoice ReadChoiceNode(XmlReader a_Reader)
	{
		adv_DialogueChoice node = new adv_DialogueChoice();
		XmlReader reader = a_Reader.ReadSubtree();
		reader.ReadToDescendant("speech");
		int depth = reader.Depth;
		//SPEECH
		//actor
		reader.ReadToDescendant("actor");
		string actor = reader.ReadElementString();
		//text tag
		reader.ReadToNextSibling("text");
		string text = reader.ReadElementString();
		//audio tag
		reader.ReadToNextSibling("audio");
		string audio = reader.ReadElementString();
		
		//CHOICES
		StepOut(reader, depth);
		reader.ReadToNextSibling("choices");
		int count;
		if(!int.TryParse(reader.GetAttribute("count"), out count))
		{
			Debug.LogError("Failed to parse count attribute of Choices!");
			// A bad count returns a blank choice node that Initialise was never called on, so the
			// slot is filled but holds no choices.
			return new adv_DialogueChoice();
		}
			
		int def = int.Parse(reader.GetAttribute("default"));
		int[] children = new int[count];
		string[] choices = new string[count];
		reader.ReadToDescendant("choice");
		int depth2 = reader.Depth;
		for(int i = 0; i < count; i ++)
		{
			//Choice Text
			reader.ReadToDescendant("text");
			choices[i] = reader.ReadElementString();
			//NEXT
			reader.ReadToNextSibling("child");
			// ReadElementContentAsInt consumes the element, so the reader then sits after child,
			// and StepOut climbs from there to choice depth.
			children[i] = reader.ReadElementContentAsInt();	
			StepOut(reader, depth2);	
			reader.ReadToNextSibling("choice");
		}
		node.Initialise(actor, text, audio, choices, children, def, this);
		return node;
	}
	
	/// <summary>
	/// Expected layout: interface, function, then actions with a count attribute listing that many
	/// action strings, then next.
	/// </summary>
	private adv_DialogueAction ReadActionNode(XmlReader a_Reader)
	{
		adv_DialogueAction node = new adv_DialogueAction();
		XmlReader reader = a_Reader.ReadSubtree();
		reader.ReadToDescendant("interface");
		string iface = reader.ReadElementString();
		reader.ReadToNextSibling("function");
		string op = reader.ReadElementString();
		int next;
		// Taken at the function element, which sits at the same level as actions and next, so
		// StepOut can return there after the action list.
		int depth2 = reader.Depth;
		
		//actions - min 1 action
		reader.ReadToNextSibling("actions");
		
		string[] actions = new string[int.Parse(reader.GetAttribute("count"))];
		reader.ReadToDescendant("action");
		for(int i = 0; i < actions.Length; i ++)
		{
			actions[i] = reader.ReadElementString();
			reader.ReadToNextSibling("action");
		}
		
		StepOut(reader, depth2);
		reader.ReadToNextSibling("next");
		next = int.Parse(reader.ReadElementString());

		node.Initialise(iface, op, actions, this);
		node.SetNext(next);
		return node;
	}
	
	/// <summary>
	/// Expected layout, in order: interface, isVariableCheck, function, parameters, operator,
	/// valuetype, value, truechild, falsechild. It has two branch indexes instead of a single next,
	/// so SetNext is not called.
	/// </summary>
	private adv_DialogueDataCheck ReadDataCheckNode(XmlReader a_Reader)
	{
		adv_DialogueDataCheck node = new adv_DialogueDataCheck();
		XmlReader reader = a_Reader.ReadSubtree();
		reader.ReadToDescendant("interface");
		string iface = reader.ReadElementString();
		reader.ReadToNextSibling("isVariableCheck");
		bool isVariableCheck = reader.ReadElementContentAsBoolean();
		
		reader.ReadToNextSibling("function");
		string func = reader.ReadElementString();
		reader.ReadToNextSibling("parameters");
		string o_params = reader.ReadElementString();
		reader.ReadToNextSibling("operator");
		string operatorString = reader.ReadElementString();
		reader.ReadToNextSibling("valuetype");
		string valType = reader.ReadElementString();
		reader.ReadToNextSibling("value");
		string val = reader.ReadElementString();
		//truechild
		reader.ReadToNextSibling("truechild");
		int trueChild = reader.ReadElementContentAsInt();
		reader.ReadToNextSibling("falsechild");
		int falseChild = reader.ReadElementContentAsInt();
		
		node.Initialise(iface, isVariableCheck, func, o_params, operatorString, valType, val, trueChild, falseChild, this);
		return node;
	}
	
	/// <summary>
	/// Expected layout: objectIn, gameobject, function, parameters, next. objectIn is read as an
	/// XML Schema boolean, so only true, false, 1 or 0 parse.
	/// </summary>
	private adv_DialogueLocalCall ReadLocalCallNode(XmlReader a_Reader)
	{
		adv_DialogueLocalCall node = new adv_DialogueLocalCall();
		XmlReader reader = a_Reader.ReadSubtree();
		reader.ReadToDescendant("objectIn");
		bool objIn = reader.ReadElementContentAsBoolean();
		reader.ReadToNextSibling("gameobject");
		string go = reader.ReadElementString();
		reader.ReadToNextSibling("function");
		string func = reader.ReadElementString();
		reader.ReadToNextSibling("parameters");
		string param = reader.ReadElementString();
		reader.ReadToNextSibling("next");
		int next = int.Parse(reader.ReadElementString());
		
		node.Initialise(go, objIn, func, param, this);
		node.SetNext(next);
		return node;
	}
	
	/// <summary>
	/// Expected layout: timeToWait, realtime, then next. The float is read with XML number rules,
	/// which match the invariant-culture text that adv_DialogueWait.ToXML writes.
	/// </summary>
	private adv_DialogueWait ReadWaitNode(XmlReader a_Reader)
	{
		adv_DialogueWait node = new adv_DialogueWait();
		XmlReader reader = a_Reader.ReadSubtree();
		reader.ReadToDescendant("timeToWait");
		float time = reader.ReadElementContentAsFloat();
		reader.ReadToNextSibling("realtime");
		bool rt = reader.ReadElementContentAsBoolean();
		reader.ReadToNextSibling("next");
		int next = int.Parse(reader.ReadElementString());
		
		node.Initialise(time, rt, this);
		node.SetNext(next);
		return node;	
	}
	
	/// <summary>
	/// Skips at least once, then keeps skipping while the reader is deeper than a_Depth. Each Skip
	/// passes the current element and its children, so from inside a node the reader climbs out one
	/// level at a time.
	/// </summary>
	private void StepOut(XmlReader a_Reader, int a_Depth)
	{
		do
		{
			a_Reader.Skip();
		}while(a_Reader.Depth > a_Depth);
	}
		
	//---------------------------------
	//SAVING FUNCTIONS
	//---------------------------------
	public String ConvertToXML()
	{
		// nodecount is written from the array length so LoadTree sizes the array to match on
		// reload. Every slot must be non-null, because ToXML is called on each one.
		String xml = "<dialoguetree nodecount = \"" + m_Nodes.Length.ToString() + "\">\n";
		for(int i = 0; i < m_Nodes.Length; i ++)
		{			
			xml+= m_Nodes[i].ToXML();
		}
		xml+="</dialoguetree>";
		return xml;
	}
}
