/*
 * Wraps the UILabel for one character together with the delay and fade time used when it is
 * revealed. Colour, alpha, text and depth are forwarded to the label, and the component's own
 * enabled state is mirrored onto it.
 */
using UnityEngine;

/// <summary>
/// ラベルの文字列と、表示時間をまとめて保持するクラス
/// </summary>
[RequireComponent( typeof(UILabel))]
public class TDScenarioLabelChar : MonoBehaviour
{
	public float delay;
	public float fadeAlphaDuration;
	
	[SerializeField]
	private UILabel _uiLabel;
	
	public Color color
	{
		get
		{
			return ( _uiLabel.color );
		}
		set
		{
			_uiLabel.color = value;
		}
	}
	
	
	public float alpha
	{
		get
		{
			return _uiLabel.alpha;
		}
		set
		{
			_uiLabel.alpha = value;
		}
	}
	
	public string text
	{
		get
		{
			return _uiLabel.text;
		}
		set
		{
			_uiLabel.text = value;
		}
	}
	
	public int depth
	{
		get
		{
			return _uiLabel.depth;
		}
		set
		{
			_uiLabel.depth = value;
		}
	}
	
	/// <summary>
	/// Size in the parent's units: the label's relative size times its local scale.
	/// </summary>
	public float width
	{
		get
		{
			return ( _uiLabel.relativeSize.x * _uiLabel.cachedTransform.localScale.x);
		}
	}
	
	
	public float height
	{
		get
		{
			return ( _uiLabel.relativeSize.y * _uiLabel.cachedTransform.localScale.y);
		}
	}
    
    public void OnEnable()
    {
        _uiLabel.enabled = true;
    }
    
    public void OnDisable()
    {
        _uiLabel.enabled = false;
    }

};
