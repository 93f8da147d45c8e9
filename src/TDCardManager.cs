using UnityEngine;

/// <summary>
/// カード生成管理.
/// Makes the card widgets of the quest hand: a copy of the card prefab under the given parent,
/// on the parent's layer, that starts loading its artwork at once. The caller waits on
/// Card.isLoadComplete before it moves the card.
/// </summary>
public class TDCardManager : MonoBehaviour
{
	private static TDCardManager _instance;
	public static TDCardManager instance { get { return _instance; } }

	[SerializeField] private Card _cardPrefab;

	private void Awake()
	{
		// Keeps a single manager; a later copy destroys its own game object.
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Card of the size's standard scale (Card.GetCardSize).
	/// </summary>
	public GameObject AddCard(int cardId, GameObject parent, Card.CardSize size)
	{
		return AddCard(cardId, parent, Card.GetCardSize(size), size);
	}

	/// <summary>
	/// Card drawn at the given scale.
	/// </summary>
	public GameObject AddCard(int cardId, GameObject parent, Vector2 scale, Card.CardSize size)
	{
		var card = TDGameObjectUtility.CreateObjectFromPrefab<Card>(_cardPrefab, parent.transform);
		if (card == null)
		{
			return null;
		}
		var go = card.gameObject;
		go.name = string.Format("Card{0:D5}", cardId);
		TDGameObjectUtility.SetLayerRecursively(go, parent.layer);
		go.SetActiveRecursively(true);
		card.LoadTexture(cardId, scale, size);
		return go;
	}
}
