/*
 * Holds the characters of one text line, tracking its width as the sum of character widths and its
 * height as the tallest character.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 1行分のラベル情報
/// </summary>
public class TDScenarioLabelLine : MonoBehaviour
{
    List<TDScenarioLabelChar> _chars = new List<TDScenarioLabelChar>();

    public float fontSize = 1;

    public float height { get; private set; }
    public float width { get; private set; }


    public List<TDScenarioLabelChar> chars
    {
        get
        {
            return _chars;
        }
    }


    public void Awake()
    {
        width = 0;
        height = 0;
    }

    public void AddChar( TDScenarioLabelChar ch )
    {
        _chars.Add( ch );
        ch.transform.parent = transform;
        ch.transform.localRotation = Quaternion.Euler( Vector3.zero );
        // Characters are scaled by fontSize before their width and height are added, so the totals
        // include that scale.
        ch.transform.localScale = new Vector3( fontSize, fontSize, 1 );
        width += ch.width;
        height = Mathf.Max( height, ch.height );
    }

    /// <summary>
    /// Resets only the totals and the list; the characters stay parented to this line.
    /// </summary>
    public void Clear()
    {
        width = 0;
        height = 0;
        _chars.Clear();
    }
    
};
