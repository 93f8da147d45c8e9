/*
 * Lays out text one character at a time as pooled per-character labels arranged in lines, then
 * reveals, fades and positions them. AppendText takes a hidden label from the _labelStack pool,
 * wraps to a new line when the next character would pass _maxWidth, and leaves the label hidden.
 * StartShowLabels then activates the characters in order with per-character delays and fade-ins,
 * FadeOutLabels fades them out, and Refresh aligns the lines and anchors the whole block.
 * _workingStack is a first-in-first-out queue of tokens that orders these coroutines: each waits
 * until its own token is at the head, and the label counts as busy while any token remains.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シナリオのラベル
/// </summary>
public class TDScenarioLabel : MonoBehaviour
{
    #region Delegates

    public delegate void TDScenarioLabelEventHandler( TDScenarioLabel label );

    #endregion

    #region Private Fields

    [ SerializeField ]
    TDScenarioLabelChar _prefabChar;

    [ SerializeField ]
    TDScenarioLabelLine _prefabLine;

    [ SerializeField ]
    float _maxWidth = 870;

    [ SerializeField ]
    float _fontSize = 18;

    [ SerializeField ]
    int _reserveSize = 100;

    [ SerializeField ]
    public TextAlignment textAlignment= TextAlignment.Left;

    [ SerializeField ]
    public TextAnchor textAnchor = TextAnchor.UpperLeft;

    [ SerializeField ]
    public float delay = 0.01f;

    [ SerializeField ]
    public float fadeAlphaDuration = 0.01f;

    [ SerializeField ]
    public Color color = new Color( 1,1,1 );

    [ SerializeField ]
    public bool isWaitDelay = true;

    /// <summary>
    /// Tokens of waiting or running work. When reserve labels are to be created, Awake queues a
    /// null token first, so the label stays busy until CoStartCreateReserveLabels removes it.
    /// </summary>
    private Queue<object> _workingStack;
    private List<TDScenarioLabelLine> _showLines = new List<TDScenarioLabelLine>();
    /// <summary>
    /// Every character label ever created; it is used only to give each new label a distinct depth
    /// and name.
    /// </summary>
    private List<TDScenarioLabelChar> _labels = new List<TDScenarioLabelChar>();
    /// <summary>
    /// Characters appended since the last ClearText, in display order; CoShowLabels walks this
    /// list.
    /// </summary>
    private List<TDScenarioLabelChar> _showChars = new List<TDScenarioLabelChar>();

    /// <summary>
    /// Index into _showChars where the next CoShowLabels run starts.
    /// </summary>
    private int _currentShowIndex = 0;

    [ SerializeField ]
    private GameObject _showRoot;

    [ SerializeField ]
    private GameObject _labelStack;

    #endregion

    #region Public Methods

    public float width { get; private set; }
    public float height { get; private set; }

    #endregion

    #region Event Handler

    public event Action<TDScenarioLabel> onShowFinished;
    public event Action<TDScenarioLabel> onRefreshed;
    public event Action<TDScenarioLabel> onFadeOutFinished;

    #endregion


    #region MonoBehaviour Methods

    /// <summary>
    /// Creates the pool and show roots if none were assigned, opens the first line, and reserves
    /// the head of the queue for the reserve-label coroutine.
    /// </summary>
    void Awake()
    {
        if ( _labelStack == null )
        {
            _labelStack = new GameObject( "LabelStack" );
            _labelStack.transform.parent = this.transform;
            _labelStack.transform.localScale = Vector3.one;
            _labelStack.transform.localPosition = Vector3.zero;
        }

        if ( _showRoot == null )
        {
            _showRoot = new GameObject( "ShowRoot" );
            _showRoot.transform.parent = this.transform;
            _showRoot.transform.localScale = Vector3.one;
            _showRoot.transform.localPosition = Vector3.zero;
        }

        _workingStack = new Queue<object>();

        AddLine();

        if ( _reserveSize > 0 )
        {
            _workingStack.Enqueue( null );
        }

    }


    /// <summary>
    /// ラベルの待機コルーチン
    /// </summary>
    public IEnumerator CoStartCreateReserveLabels()
    {
        // Creates _reserveSize hidden labels in the pool and yields a frame after every twelve:
        // createCount reaches 11 on the twelfth label, is set to -1 and then incremented back to
        // 0. With the default of 100, that is eight yields. The final Dequeue removes the null
        // token that Awake queued.
        if ( _reserveSize > 0 )
        {
            int count = 0;
            int createCount = 0;
            while ( count < _reserveSize )
            {
                TDScenarioLabelChar label = AddLabel( _labelStack.transform );
                label.gameObject.SetActive( false );
                label.enabled = false;
                if ( createCount > 10 )
                {
                    createCount = -1;
                    yield return 0;
                }
                count++;
                createCount++;
            }
            _workingStack.Dequeue();
        }
    }


    TDScenarioLabelChar AddLabel( Transform parent )
    {
        TDScenarioLabelChar label = TDGameObjectUtility.CreateObjectFromPrefab<TDScenarioLabelChar>( _prefabChar, parent );
        label.gameObject.layer = gameObject.layer;
        // Depth follows creation order, so a later label gets a higher NGUI depth than earlier
        // ones; names come out as label_0001, label_0002 and so on.
        label.depth = _labels.Count;
        _labels.Add( label );

        label.name = string.Format( "label_{0:D4}", _labels.Count );

        return label;
    }

    /// <summary>
    /// Hands out the first pooled label. AppendText moves it under a line, which takes it out of
    /// the pool. Returns null when the pool is empty.
    /// </summary>
    TDScenarioLabelChar GetStackLabel()
    {
        if ( _labelStack.transform.childCount > 0 )
        {
            return _labelStack.transform.GetChild( 0 ).GetComponent<TDScenarioLabelChar>();
        }
        return null;
    }



    /// <summary>
    /// Each new line sits under the previous one. It is lower by the previous line's height, or by
    /// _fontSize when that line has no characters and so a height of zero. Example: a previous line
    /// at y = 0 with height 22 puts the new line at y = -22.
    /// </summary>
    TDScenarioLabelLine AddLine()
    {
        TDScenarioLabelLine line = ( TDScenarioLabelLine )Instantiate( _prefabLine );
        line.gameObject.layer = gameObject.layer;
        line.fontSize = _fontSize;
        line.name = "line_" + ( _showLines.Count + 1 );
        line.transform.parent = _showRoot.transform;
        line.transform.localPosition = Vector3.zero;
        line.transform.localScale = Vector3.one;
        if ( _showLines.Count > 0 )
        {
            TDScenarioLabelLine prevLine = _showLines[ _showLines.Count - 1 ];
            if ( prevLine.height > 0.0f )
            {
                line.transform.localPosition = new Vector3( 0, prevLine.transform.localPosition.y - prevLine.height, 0 );
            }
            else
            {
                line.transform.localPosition = new Vector3( 0, prevLine.transform.localPosition.y - _fontSize, 0 );
            }
        }
        _showLines.Add( line );
        return line;
    }

    TDScenarioLabelLine currentLine
    {
        get
        {
            return( _showLines.Count > 0 )? _showLines[_showLines.Count - 1] : null;
        }
    }


    public void LineBreak()
    {
        StartCoroutine( CoLineBreak() );
    }

    private IEnumerator CoLineBreak()
    {
        // 改行は待機する
        if ( _workingStack.Count > 0 )
        {
            // The break waits for all work queued before it, so a break requested while characters
            // are still being shown takes effect after them.
            object reserve = new object();
            _workingStack.Enqueue( reserve );
            while ( _workingStack.Count > 0 && _workingStack.Peek() != reserve )
            {
                yield return 0;
            }
            // ClearText emptied the queue: the break belonged to the cleared text.
            if ( _workingStack.Count == 0 )
            {
                yield break;
            }
            _workingStack.Dequeue();
        }
        AddLine();
    }


    public void ClearText()
    {
        // Coroutines are stopped and the queue cleared first, so no pending work resumes against
        // the cleared state.
        StopCoroutine( "CoShowLabels" );
        StopCoroutine( "CoFadeOutLabels" );
        StopCoroutine( "CoLock" );
        _workingStack.Clear();
        foreach ( TDScenarioLabelChar label in _showChars )
        {
            label.gameObject.SetActive( false );
            label.enabled = false;
            // Labels are moved back to the pool before the lines are destroyed, because destroying
            // a line's GameObject would also destroy its child labels.
            label.transform.parent = _labelStack.transform;
        }
        _showChars.Clear();

        _showLines.ForEach( l=>Destroy( l.gameObject ) );
        _showLines.Clear();

        _currentShowIndex = 0;

        width = 0.0f;
        height = 0.0f;

        AddLine();
    }





    #endregion


    #region Public Methods

    public Coroutine FadeOutLabels( float duration=0.2f )
    {
        return StartCoroutine( "CoFadeOutLabels", duration );
    }

    public Coroutine WaitForBusy()
    {
        return StartCoroutine( "CoWaitForBusy" );
    }

    /// <summary>
    /// True before Awake has created the queue, and whenever any token is queued.
    /// </summary>
    public bool isBusy
    {
        get
        {
            if ( _workingStack == null )
            {
                return true;
            }
            return( _workingStack.Count > 0 );
        }
    }

    #endregion

    #region Lock methods


    private IEnumerator CoWaitForBusy()
    {
        while ( isBusy )
        {
            yield return 0;
        }
    }


    /// <summary>
    /// Completes when this call's token reaches the head of the queue. The caller must call Unlock
    /// once afterwards, which dequeues the head, taken to be that token.
    /// </summary>
    private Coroutine Lock()
    {
        return StartCoroutine( CoLock() );
    }


    private void Unlock()
    {
        _workingStack.Dequeue();
    }


    private IEnumerator CoLock()
    {
        object waitKey = new object();
        _workingStack.Enqueue( waitKey );
        while ( _workingStack.Count > 0 && _workingStack.Peek() != waitKey )
        {
            yield return 0;
        }
    }

    #endregion


    #region Coroutine Methods


    private IEnumerator CoFadeOutLabels( float duration )
    {
        if ( _showLines.Count > 0 )
        {
            yield return this.Lock();

            // With isWaitDelay, each character starts its own fade 0.01 s after the previous one.
            // Otherwise both loops exit at once and the branch below hides everything instantly.
            foreach ( TDScenarioLabelLine line in _showLines )
            {
                foreach ( TDScenarioLabelChar label in line.chars )
                {
                    if ( isWaitDelay )
                    {
                        TweenAlpha.Begin( label.gameObject, duration, 0.0f );
                        yield return new WaitForSeconds( 0.01f );
                    }
                    else
                    {
                        break;
                    }
                }
                if ( !isWaitDelay )
                {
                    break;
                }
            }

            if ( isWaitDelay )
            {
                // Lets the last character's fade finish. With a duration of 0.2, 0.01 s has
                // already passed since it started, so 0.19 s more is waited.
                if ( duration > 0.01f )
                {
                    yield return new WaitForSeconds( duration - 0.01f );
                }
            }
            else
            {
                foreach ( TDScenarioLabelLine line in _showLines )
                {
                    foreach ( TDScenarioLabelChar label in line.chars )
                    {
                        // Any running alpha tween is disabled first, so it cannot raise the alpha
                        // again after it is set to 0.
                        TweenAlpha tween = label.GetComponent<TweenAlpha>();
                        if ( tween != null )
                        {
                            tween.enabled = false;
                        }
                        label.alpha = 0;
                    }
                }
            }

            this.Unlock();
        }
        // Raised even when there were no lines to fade.
        if ( onFadeOutFinished != null )
        {
            onFadeOutFinished( this );
        }
    }



    public Coroutine StartShowLabels()
    {
        return StartCoroutine( "CoShowLabels" );
    }

    public void StopShowLabels()
    {
        StopCoroutine( "CoShowLabels" );
    }


    private IEnumerator CoShowLabels()
    {
        yield return this.Lock();

        // The length is read once, so characters appended during this run are shown by a later
        // run.
        int length = _showChars.Count;
        int index = _currentShowIndex;
        while ( index < length )
        {
            TDScenarioLabelChar label = _showChars[ index ];
            // Each label waits its own delay before appearing. Its fade-in is not awaited, so the
            // next label's delay overlaps the previous fade.
            if ( isWaitDelay && label.delay > 0 )
            {
                yield return new WaitForSeconds( label.delay );
            }
            // Records the label being shown rather than the next one, so a later run begins with
            // this label again.
            _currentShowIndex = index;
            label.gameObject.SetActive( true );
            label.enabled = true;
            if ( isWaitDelay  && label.fadeAlphaDuration > 0.0f )
            {
                label.alpha = 0;
                TweenAlpha tweenAlpha = TweenAlpha.Begin( label.gameObject, label.fadeAlphaDuration, 1.0f );
                tweenAlpha.method = UITweener.Method.EaseInOut;
            }
            else
            {
                label.alpha = 1.0f;
            }
            index++;
        }

        this.Unlock();

        if ( onShowFinished != null )
        {
            onShowFinished( this );
        }
    }
 
    /// <summary>
    /// Characters are added hidden; nothing appears until CoShowLabels reaches them.
    /// </summary>
    public void AppendText( char value )
    {
        TDScenarioLabelChar label = GetStackLabel();
        if ( label == null )
        {
            label = AddLabel( _labelStack.transform );
        }

        label.color = color;
        label.delay = delay;
        label.fadeAlphaDuration = fadeAlphaDuration;
        label.text = value.ToString();

        Vector3 pos = new Vector3( currentLine.width, 0, 0 );
        // The wrap test uses the label's width at its current scale, before AddChar applies
        // fontSize. Example: with _maxWidth 870, a line width of 860 and a character width of 18,
        // the total of 878 exceeds 870, so the character starts a new line at x = 0.
        if ( _maxWidth < pos.x + label.width )
        {
            AddLine();
            pos.x = 0;
        }
        currentLine.AddChar( label );
        _showChars.Add( label );

        label.transform.localPosition = pos;

        // width is the widest line so far, which Refresh uses for alignment and anchoring.
        width = Mathf.Max( width, currentLine.width );

        label.gameObject.SetActive( false );
        label.enabled = false;
    }


    /// <summary>
    /// Refresh this instance.
    /// width、height の更新
    /// </summary>
    public void Refresh()
    {
        // height is the sum of all line heights; lines without characters add nothing.
        height = 0.0f;
        foreach ( TDScenarioLabelLine line in _showLines )
        {
            height += line.height;
        }

        Vector3 pos = Vector3.zero;
        switch ( textAlignment )
        {
            case TextAlignment.Left:
                break;

            // Centre and right alignment shift each line within the overall width; left alignment
            // leaves line positions as they are.
            case TextAlignment.Center:
                foreach ( TDScenarioLabelLine line in _showLines )
                {
                    pos = line.transform.localPosition;
                    pos.x = ( width - line.width ) * 0.5f;
                    line.transform.localPosition = pos;
                }
                break;

            case TextAlignment.Right:
                foreach ( TDScenarioLabelLine line in _showLines )
                {
                    pos = line.transform.localPosition;
                    pos.x = ( width - line.width );
                    line.transform.localPosition = pos;
                }
                break;
        }

        pos = Vector3.zero;
        // Lines grow down from y = 0 and right from x = 0, so the anchor moves the show root left
        // by part of the width and up by part of the height. Example: width 400, height 60 and
        // MiddleCenter give (-200, 30).
        switch ( textAnchor )
        {
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                pos.x = -this.width * 0.5f;
                break;
                
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                pos.x = -this.width;
                break;
        }

        switch ( textAnchor )
        {
            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleCenter:
            case TextAnchor.MiddleRight:
                pos.y = +this.height * 0.5f;
                break;
                
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerLeft:
            case TextAnchor.LowerRight:
                pos.y = +this.height;
                break;
        }

        _showRoot.transform.localPosition = pos;


        if ( onRefreshed != null )
        {
            onRefreshed( this );
        }
    }

    #endregion
}
