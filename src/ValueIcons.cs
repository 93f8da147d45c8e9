/*
 * Shows a reward-type sprite and lays out a list of child transforms as a horizontal row centred
 * on this object. Setting data changes the sprite only when the reward type differs from the last
 * one applied, and requests a relayout. Reposition waits until Start has run; before that it only
 * sets repositionNow, which LateUpdate later consumes.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class ValueIcons : MonoBehaviour
{
    [SerializeField()]
    private UISprite _sprite;

    public List<Transform> children = new List<Transform>();

    /// <summary>
    /// Horizontal gap placed after each child.
    /// </summary>
    private float padding = 5.0f;
    public bool repositionNow = false;
    private bool mStarted = false;

    /// <summary>
    /// The getter returns the stored reward; the setter compares the new reward's type with
    /// _currentType.
    /// </summary>
    public TDRewardData data
    {
        set
        {
            _data = value;

            // Only a type change swaps the sprite, so a new reward of the same type leaves the
            // icon as it is.
            if (_currentType != _type)
            {
                if (_sprite != null)
                {
                    // A type with no mapping gets an empty sprite name.
                    TDGameObjectUtility.ChangeSpriteName(_sprite, this.GetSpriteName(_type));
                    repositionNow = true;
                }
                // Updated even when no sprite is assigned, so the type is not compared again.
                _currentType = _type;
            }
        }
        get
        {
            return _data;
        }
    }

    /// <summary>
    /// Null data counts as None, so clearing data after a typed reward changes the sprite to an
    /// empty name.
    /// </summary>
    private RewardType _type
    {
        get
        {
            if (_data != null)
            {
                return _data.type;
            }
            else
            {
                return RewardType.None;
            }
        }
    }

    private RewardType _currentType = RewardType.None;

    private TDRewardData _data;

    private string GetSpriteName(RewardType t)
    {

        switch (t)
        {
            case RewardType.VM:
                return "flame_ue_sol";
            case RewardType.Item:
                return "icon_skill";
            case RewardType.Orb:
                return "flame_ue_aube";
            case RewardType.Card:
                return "flame_ue_card";
            case RewardType.Skill:
                return "icon_skill";
            case RewardType.FriendPt:
                return "p15_icon_yujo";
            case RewardType.EventPoint:
                return "ep_icon";
            case RewardType.Exp:
                return "exp_icon";
            case RewardType.LivePoint:
                return "icon_lp";
        }
        return string.Empty;
    }

    /// <summary>
    /// Marks the component as started, so Reposition performs a layout instead of deferring one.
    /// </summary>
    void Start() 
	{
        mStarted = true;

        Reposition();
	}

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Each child's width is its BoxCollider size.x times its local scale.x; every child needs a
    /// BoxCollider.
    /// </summary>
    public void Reposition()
    {
        if (mStarted)
        {
            Transform myTrans = transform;
            if (children.Count > 0)
            {
                float totalWidth = 0;
                foreach (Transform child in children)
                {
                    Vector3 s = child.localScale;
                    BoxCollider c = child.collider as BoxCollider;
                    totalWidth += c.size.x * s.x;
                }
                // Starts at minus half the summed widths. For widths 100 and 50: total 150, start
                // -75, first x = -75 + 50 = -25, then -75 + 100 + 5 = 30, second x = 30 + 25 = 55.
                float tmp = totalWidth / 2f * -1f;
                foreach (Transform child in children)
                {
                    Vector3 pos = child.localPosition;
                    Vector3 s = child.localScale;
                    BoxCollider c = child.collider as BoxCollider;
                    float width = c.size.x * s.x;
                    pos.x = tmp + (width / 2f);
                    child.localPosition = pos;
                    tmp += width + padding;
                }
            }
        }
        else
        {
            // Called before Start, so the layout is deferred to the first LateUpdate after Start.
            repositionNow = true;
        }
    }
}
