// The game-server stand-in's card services beyond deck and sale: synthesis (MixingCardGetExp, MixingCard),
// evolution, learning a skill, transform into ruru and the card library. Plain bookkeeping of what the client
// sent: a synthesis material gives the base card the experience and costs the coins that services.json names
// for each material (MixingCardGetExp: expPerCard, vmPerCard), and each expPerLevel of experience (MixingCard)
// is a level, up to the card's maxLv; an evolved card becomes its card map's evolutionId as a new card of that
// id; a skill book teaches its item map's value; transform gives each card's ruruValue. The cards used go.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private void ServeCard(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "MixingCardGetExp":
			{
				MixingCardGetExp.Response r = (MixingCardGetExp.Response)call.response;
				int count = Materials(user, call).Count;
				r.getExp = count * (int)_serviceSeeds["MixingCardGetExp"]["expPerCard"];
				r.mixVm = count * (int)_serviceSeeds["MixingCardGetExp"]["vmPerCard"];
				break;
			}
			case "MixingCard":
			{
				MixingCard.Response r = (MixingCard.Response)call.response;
				CardInfo card = user.cards.Find(o => o.seqId == call.Get<int>("baseId"));
				List<CardInfo> materials = Materials(user, call);
				if (card == null || materials.Count == 0)
				{
					r.status = 1;
					break;
				}
				int expPerLevel = (int)_serviceSeeds["MixingCard"]["expPerLevel"];
				int maxLv = (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "maxLv") ?? card.level;
				int level = card.level;
				card.exp += materials.Count * (int)_serviceSeeds["MixingCardGetExp"]["expPerCard"];
				while (card.exp >= expPerLevel && card.level < maxLv)
				{
					card.exp -= expPerLevel;
					card.level++;
				}
				r.successLv = card.level - level;
				user.userInfo.vm -= materials.Count * (int)_serviceSeeds["MixingCardGetExp"]["vmPerCard"];
				user.cards.RemoveAll(o => materials.Contains(o));
				r.card = card;
				r.vm = user.userInfo.vm;
				r.matIds = materials.ConvertAll(o => o.seqId).ToArray();
				break;
			}
			case "EvolutionCard":
			{
				EvolutionCard.Response r = (EvolutionCard.Response)call.response;
				CardInfo card = user.cards.Find(o => o.seqId == call.Get<int>("baseId"));
				CardInfo material = user.cards.Find(o => o.seqId == call.Get<int>("matId"));
				int evolutionId = card != null ? (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "evolutionId") ?? 0 : 0;
				if (material == null || material == card || evolutionId == 0)
				{
					r.status = 1;
					break;
				}
				card.cardId = evolutionId;
				card.level = 1;
				card.exp = 0;
				MapStats(card);
				user.cards.Remove(material);
				r.card = card;
				r.vm = user.userInfo.vm;
				break;
			}
			case "LearnCardSkill":
			{
				LearnCardSkill.Response r = (LearnCardSkill.Response)call.response;
				CardInfo card = user.cards.Find(o => o.seqId == r.seqId);
				ItemInfo item = user.items.Find(o => o.itemId == r.itemId && o.itemCnt > 0);
				if (card == null || item == null)
				{
					r.status = 1;
					break;
				}
				if (--item.itemCnt == 0)
				{
					user.items.Remove(item);
				}
				r.skillId = card.normalSkId = (int?)MapValue(ItemMap.FileName, "itemId", item.itemId, "value") ?? 0;
				break;
			}
			case "TransformCard":
			{
				TransformCard.Response r = (TransformCard.Response)call.response;
				List<int> taken = new List<int>();
				foreach (int seqId in call.Get<int[]>("cards") ?? new int[0])
				{
					CardInfo card = user.cards.Find(o => o.seqId == seqId);
					if (card != null)
					{
						r.ruruTransform += (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "ruruValue") ?? 0;
						user.cards.Remove(card);
						taken.Add(seqId);
					}
				}
				user.userInfo.ruru += r.ruruTransform;
				r.ruru = user.userInfo.ruru;
				r.cards = taken.ToArray();
				break;
			}
			case "GetCardLibrary":
			{
				// The kinds of the user's cards are gotten, at their first card's date; the seed's others as it has them.
				GetCardLibrary.Response r = (GetCardLibrary.Response)call.response;
				List<GetCardLibrary.Card> library = new List<GetCardLibrary.Card>();
				foreach (CardInfo card in user.cards)
				{
					if (library.Find(o => o.cardId == card.cardId) == null)
					{
						library.Add(new GetCardLibrary.Card { cardId = card.cardId, type = CardLibraryType.Gotten, createTime = card.createDate });
					}
				}
				foreach (GetCardLibrary.Card seen in r.cardIds)
				{
					if (library.Find(o => o.cardId == seen.cardId) == null)
					{
						library.Add(seen);
					}
				}
				r.cardIds = library.ToArray();
				break;
			}
		}
	}

	/// <summary>
	/// The synthesis materials the client sent (matIds) among the user's cards, the base card left out.
	/// </summary>
	private static List<CardInfo> Materials(User user, Call call)
	{
		int[] matIds = call.Get<int[]>("matIds") ?? new int[0];
		int baseId = call.Get<int>("baseId");
		return user.cards.FindAll(o => o.seqId != baseId && Array.IndexOf(matIds, o.seqId) >= 0);
	}
}
