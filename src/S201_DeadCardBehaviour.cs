/*
 * Animates a defeated unit's card returning. A light-ball sprite cycles while the object flies at
 * a fixed speed to the card's position. The card then morphs in, spins back to face up and is
 * attached to the container, while a frame flash plays alongside. _completeCount collects finish
 * signals. Update destroys the object when the count reaches two and re-enables drag and touch on
 * the card. With no card, a non-guest unit goes straight back into the deck. Guest cards shrink
 * away instead of being attached.
 */
using UnityEngine;
using System.Collections;

public class S201_DeadCardBehaviour : MonoBehaviour {
    public UISprite lightBall;
    public UISprite morph;
    public UISprite flashFrame;

    /// <summary>
    /// Travel speed in local units per second.
    /// </summary>
    public static readonly float speed = 1000f;

    private bool _isPlayAnimation;
    private bool _moveComplete;
    private int _completeCount;
    private Vector3 _targetPosition;

    public S201_UnitData data { get; set; }

    public CardContainer cardContainer { get; set; }

    public Card card { get; set; }

    public Vector3 targetPosition
    {
        set { _targetPosition = value; }
        get
        {
            // With a card, the target is the card's current local position, so the flight follows
            // the card if it moves.
            if (card != null)
            {
                return card.gameObject.transform.localPosition;
            }
            return _targetPosition;
        }
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        if (_isPlayAnimation && !_moveComplete)
        {
            if (targetPosition != transform.localPosition)
            {
                Vector3 direction = (targetPosition - transform.localPosition);
                direction.Normalize();

                // Moves speed * deltaTime toward the target; at 60 fps that is about 16.7 units.
                transform.localPosition = transform.localPosition + (direction * speed * Time.deltaTime);
                float distanceLastVec = Vector3.Distance(targetPosition, transform.localPosition);

                // Once the remaining distance is within one frame's step, the object snaps to the
                // target and finishes, so it never overshoots.
                if (distanceLastVec <= speed * Time.deltaTime)
                {
                    transform.localPosition = targetPosition;
                    MoveComplete();
                }
            }
        }
        // Two completions are needed: the flash, plus either the card rotation or the direct deck
        // add.
        if (_completeCount >= 2)
        {
            if (card != null)
            {
                card.dragable = true;
                card.touchEnabled = true;
            }

            Destroy(gameObject);
        }
    }

    public void MoveComplete()
    {
        // CoLightBall was started on TDSystemSetting, not here, so this stop call does not end
        // that loop. It ends itself once the move is complete or this object is destroyed.
        StopCoroutine("CoLightBall");
        lightBall.enabled = false;
        lightBall.gameObject.SetActiveRecursively(false);
        if (card != null)
        {
            StartCoroutine(CoMorphCard());
        }
        else
        {
			// Guest units are not returned to the deck, but they still count one completion.
			if( !data.IsGuest )
			{
				TDQuestManager.instance.userData.AddDeck(data);
			}
            _completeCount++;
        }
        StartCoroutine(FlashFrame(1f));
        _moveComplete = true;
    }

    private IEnumerator RotateCard(float dura)
    {
        float duration = dura;
        float currentTime = 0;
        while (currentTime < duration)
        {
            if (S201_QuestUtil.Pause)
            {
                yield return 0;
                continue;
            }
            currentTime += Time.deltaTime;
			// t falls from 1 to 0 and is cubed, so the turn is fast at first and slow at the end.
			// For example, halfway t is 0.5 and the angle is 22.5 degrees.
			float t = ( 1 - Mathf.Clamp(currentTime / duration,0,1));
            float value = t ;
			float cube = value * value * value;
            card.gameObject.transform.eulerAngles = new Vector3(0, 180f * cube, 0);

            yield return 0;
        }

        if (!card.unitData.IsGuest)
        {
            card.dragable = true;
			Debug.Log("Container Count:" + cardContainer.Count + "/" + cardContainer.maxCount );
			cardContainer.reserveCount--;
            cardContainer.AttachCard(card);
            _completeCount++;
        }
        else
        {
			// Guest cards are not attached. They scale from full size to zero over 0.3 seconds
			// instead.
			currentTime = 0;
			duration = 0.3f;
			while (currentTime < duration)
			{
				if (S201_QuestUtil.Pause)
				{
					yield return 0;
					continue;
				}
				currentTime += Time.deltaTime;
			float t = ( 1 - Mathf.Clamp(currentTime / duration,0,1));
			float value = t ;
			float cube = value * value * value;
			card.gameObject.transform.localScale = new Vector3(t, t, t);
				yield return 0;
			}
            _completeCount++;
        }
    }

    private IEnumerator FlashFrame(float duration)
    {
        if (flashFrame != null)
        {
            float currentTime = 0;
            // Half the total duration, so t runs from 1 to -1, and alpha = (sin t + 1) / 2 falls
            // from about 0.92 to about 0.08 before being set to 0.
            float flashDuration = duration / 2f;            
            while (currentTime < duration)
            {
                if (S201_QuestUtil.Pause)
                {
                    yield return 0;
                    continue;
                }
                currentTime += Time.deltaTime;
                float t = 1f - (currentTime / flashDuration);
                float value = Mathf.Clamp((Mathf.Sin(t) + 1) / 2, 0, 1);
                flashFrame.alpha = value;
                yield return 0;
            }

            flashFrame.alpha = 0;
        }
        // Counted even without a flash frame, so completion never waits on it.
        _completeCount++;
    }

    public void PlayAnimation()
    {
        lightBall.enabled = true;
        morph.enabled = false;
        TDSystemSetting.instance.StartCoroutine(CoLightBall());
        _isPlayAnimation = true;

    }

    private IEnumerator CoLightBall()
    {
        float duration = 0.05f;
        float currentTime = 0;
        float flushTime = 0;

        int index = 0;
        while (this != null && !_moveComplete)
        {
            if (S201_QuestUtil.Pause)
            {
                yield return 0;
                continue;
            }
            currentTime += Time.deltaTime;
            flushTime += Time.deltaTime;
            // Steps to the next frame each time more than 0.05 seconds have gathered, cycling
            // light_000 to light_009 and then wrapping back.
            if (flushTime > duration)
            {
                string spriteName = string.Format("light_{0:000}", index);
                lightBall.spriteName = spriteName;
                index++;
                if (index > 9)
                {
                    index = 0;
                }
                flushTime = 0;
            }
            yield return 0;
        }
    }

    private IEnumerator CoMorphCard()
    {
        float duration = 0.05f;
        float currentTime = 0;
        float flushTime = 0;

        // Shows morph_000 first, then morph_001 to morph_010, about one every 0.05 seconds. After
        // a 0.3 second hold, the card is shown and RotateCard starts.
        int index = 1;

        morph.spriteName = "morph_000";
        morph.enabled = true;

        while (index < 11)
        {
            if (S201_QuestUtil.Pause)
            {
                yield return 0;
                continue;
            }
            currentTime += Time.deltaTime;
            flushTime += Time.deltaTime;
            if (flushTime > duration)
            {
                string spriteName = string.Format("morph_{0:000}", index);
                morph.spriteName = spriteName;
                index++;
                flushTime = 0;
            }
            yield return 0;
        }

        yield return new WaitForSeconds(0.3f);

        morph.enabled = false;

        // The card stays undraggable until RotateCard or Update turns dragging back on.
        card.dragable = false;
        card.gameObject.SetActiveRecursively(true);

        StartCoroutine(RotateCard(1));
    }
}
