/*
 * Maps a segment's type and layout to the lanes (-1, 0, 1) that can hold an obstacle, coin or
 * powerup. GetPositionForObstacle picks one such lane at random, and IsLineEmpty tests a given
 * lane. For road and for the named pit and bridge layouts, every lane the picker returns is one
 * the test accepts. Any other layout or type makes the picker return lane 0 while the test rejects
 * every lane.
 */
using UnityEngine;

public class TrackSegment : MonoBehaviour 
{
    /// <summary>
    /// Set on each prefab. TrackGenerator filters prefabs by Type, matches Layout across a pit or
    /// bridge run, and uses Plot to pick Start, Middle and End pieces.
    /// </summary>
    public TrackSegmentType Type;
    public Layout Layout;
    public Plot Plot;

    /// <summary>
    /// Random.Range with ints excludes the maximum, so Range(-1, 2) gives -1, 0 or 1 and Range(0,
    /// 2) gives 0 or 1. Pit layouts return lanes beside the pit, for example 0 or 1 for Left.
    /// Bridge layouts return the single lane the bridge carries.
    /// </summary>
    public int GetPositionForObstacle()
    {
        int position;

        if (Type == TrackSegmentType.Road)
        {
            position = Random.Range(-1, 2);
        }
        else if (Type == TrackSegmentType.Pit)
        {
            if (Layout == Layout.Left)
            {
                position = Random.Range(0, 2);
            }
            else if (Layout == Layout.Right)
            {
                position = Random.Range(-1, 1);
            }
            else if (Layout == Layout.Center)
            {
				if (Random.value < 0.5f)
				{
					position = -1;
				}
				else
				{
					position = 1;
				}
            }
            else if (Layout == Layout.DoubleLeft)
            {
                position = 1;
            }
            else if (Layout == Layout.DoubleRight)
            {
                position = -1;
            }
            else
            {
                position = 0;
            }
        }
        else if (Type == TrackSegmentType.Bridge)
        {
            if (Layout == Layout.Left)
            {
                position = -1;
            }
            else if (Layout == Layout.Right)
            {
                position = 1;
            }
            else if (Layout == Layout.Center)
            {
                position = 0;
            }
            else
            {
                position = 0;
            }
        }
        else
        {
            position = 0;
        }

        return position;
    }

    /// <summary>
    /// Road keeps all lanes open. For a pit, the open lanes are those beside it; for a bridge, only
    /// the lane it carries. For example, a Center pit accepts -1 and 1, and a Left bridge accepts
    /// only -1.
    /// </summary>
    public bool IsLineEmpty(int line)
    {
        bool isEmpty;

        if (Type == TrackSegmentType.Road)
        {
            isEmpty = true;
        }
        else if (Type == TrackSegmentType.Pit)
        {
            if (Layout == Layout.Left)
            {
                if (line == 0 || line == 1)
                {
                    isEmpty = true;
                }
                else
                {
                    isEmpty = false;
                }
            }
            else if (Layout == Layout.Right)
            {
                if (line == -1 || line == 0)
                {
                    isEmpty = true;
                }
                else
                {
                    isEmpty = false;
                }
            }
            else if (Layout == Layout.Center)
            {
                if (line == -1 || line == 1)
                {
                    isEmpty = true;
                }
                else
                {
                    isEmpty = false;
                }
            }
            else if (Layout == Layout.DoubleLeft && line == 1)
            {
                isEmpty = true;
            }
            else if (Layout == Layout.DoubleRight && line == -1)
            {
                isEmpty = true;
            }
            else
            {
                isEmpty = false;
            }
        }
        else if (Type == TrackSegmentType.Bridge)
        {
            if (Layout == Layout.Left && line == -1)
            {
                isEmpty = true;
            }
            else if (Layout == Layout.Right && line == 1)
            {
                isEmpty = true;
            }
            else if (Layout == Layout.Center && line == 0)
            {
                isEmpty = true;
            }
            else
            {
                isEmpty = false;
            }
        }
        else
        {
            isEmpty = false;
        }

        return isEmpty;
    }
}
