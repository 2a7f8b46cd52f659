using UnityEngine;

/* Inherit from this class to create new Dialog Nodes
 * 
 * This is a prototype class. All methods should be virtual or abstract, so they can be overriden later.
 * */
public abstract class adv_DialogueNode
{
    /// <summary>
    /// Reference to the current DialogTree.
    /// </summary>
    protected adv_DialogueTree m_Tree;
    /// <summary>
    /// The sibling the system will advance to.
    /// </summary>
    protected int m_Sibling;


    //Method that gets called by the Dialog System Runner; Got to open new Windows? GetInputs?
    public virtual void Process()
    {
    }

    //Sets the desired sibling.
    public void SetNext(int a_Next)
    {
        m_Sibling = a_Next;
    }

    public virtual string ToXML()
    {
        return string.Empty;
    }

    /// <summary>
    /// Determines which sibling to follow next.
    /// </summary>
    /// <returns>int value of the desired sibling.</returns>
    public virtual int GetNext()
    {
        return m_Sibling;
    }

    /// <summary>
    /// Determines wether a node has completed its task. Has to be implemented in the child classes for complexer nodes.
    /// </summary>
    /// <returns>true: node is finished, false: node is not done yet.</returns>
    public virtual bool FinishedProcessing()
    {
        return true;
    }

    public virtual void Reset()
    {
    }
}
