/*
 * Writes m_DefaultText into the target label on enable, start or disable, depending on which flags
 * are set. On first activation OnEnable runs before Start, so setting both flags writes twice. The
 * label must be assigned whenever any flag is on.
 */
using UnityEngine;

public class UILabelDefaultText : MonoBehaviour
{
    public UILabel m_TargetUILabel;

    public string m_DefaultText = string.Empty;
    public bool m_bSetToDefaultOnEnable = false;
    public bool m_bSetToDefaultOnStart = false;
    public bool m_bSetToDefaultOnDisable = false;

    void OnEnable()
    {
        if ( m_bSetToDefaultOnEnable )
        {
            m_TargetUILabel.text = m_DefaultText;
        }
    }

    void Start()
    {
        if ( m_bSetToDefaultOnStart )
        {
            m_TargetUILabel.text = m_DefaultText;
        }
    }

    void OnDisable()
    {
        if ( m_bSetToDefaultOnDisable )
        {
            m_TargetUILabel.text = m_DefaultText;
        }
    }
}
