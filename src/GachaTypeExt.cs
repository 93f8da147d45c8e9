using UnityEngine;

// Left out of the build: GachaType.cs holds the GachaType that the callers (GachaType.NONE) and protocolType() fit.
#if false
/// <summary>
/// The order of this enum is not the same as the protocol numbers. Use protocolType() to get the
/// number.
/// </summary>
public enum GachaType
{
    FRIEND,
    PAY,
    STEPUP,
    LIMITED,
    LIVE,
}
#endif

public static class GachaTypeExt
{
    /// <summary>
    /// These are the numbers sent over the protocol. Note that STEPUP is 4 even though it is third
    /// in the enum. An unknown type gives -1.
    /// </summary>
    public static int protocolType(this GachaType type)
    {
        switch (type)
        {
            case GachaType.FRIEND:
                return 0;
            case GachaType.PAY:
                return 1;
            case GachaType.LIMITED:
                return 2;
            case GachaType.LIVE:
                return 3;
            case GachaType.STEPUP:
                return 4;
            default:
                return -1;
        }
    }
    
    public static bool isPlay10Gacha(this GachaType type, BuyType buyType, int price)
    {
        switch (type)
        {
            case GachaType.FRIEND:
            case GachaType.PAY:
            case GachaType.LIMITED:
            case GachaType.LIVE:
            case GachaType.STEPUP:
                // A draw counts as a ten draw when the price allows ten or more runs, so more than
                // 9. Every type listed here uses the same rule.
                return (buyType.executeNum(price)) > 9;
            default:
                return false;
        }
    }

    public static string gachaTitle(this GachaType type)
    {
        switch (type)
        {
            case GachaType.FRIEND:
                return "友情召喚";
            case GachaType.PAY:
                return "稀有召喚";
            case GachaType.LIMITED:
                return "ＥＰ召喚";
            case GachaType.LIVE:
                return "ＬＰ召喚";
            case GachaType.STEPUP:
                return "階段提升召喚";
            default:
                return "召喚";
        }
    }

    public static string message(this GachaType type, BuyType buyType, int price)
    {
        // When the price is negative or buyType has no currency name, this gives an empty string.
        // The other text methods below follow the same rule.
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            return string.Format("確定繼續進行{0}？", type.gachaTitle());
        }

        return string.Empty;
    }

    public static string messageCount(this GachaType type, BuyType buyType, int price, int count)
    {
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            return string.Format("{0}或{1}次連續召喚", type.gachaTitle(), count);
        }

        return string.Empty;
    }
    
    public static string needString(this GachaType type, BuyType buyType, int price, int count)
    {
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            // The shown cost is the unit price times the count. For example, price 50 and count 10
            // gives 500. The result is not checked for int overflow.
            return string.Format("{0}：{1}", buyType.buyTypeString(), price * count);
        }

        return string.Empty;
    }
    
    public static string needStepupString(this GachaType type, BuyType buyType, int price, int count)
    {
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            return string.Format("{0}：{1}", buyType.buyTypeString(), price * count);
        }

        return string.Empty;
    }
    
    public static string afterString(this GachaType type, BuyType buyType, int price, int count)
    {
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            // This shows the balance before and after. For example, with a balance of 1000, price
            // 50 and count 10, it reads "1000→500". The after value can go below zero.
            return string.Format("{0}：{1}→{2}", buyType.buyTypeString(), buyType.userCurrentPoint(), buyType.userCurrentPoint() - (price * count));
        }

        return string.Empty;
    }
    
    public static string afterStepupString(this GachaType type, BuyType buyType, int price, int count)
    {
        if (price >= 0 && !string.IsNullOrEmpty(buyType.buyTypeString()))
        {
            return string.Format("{0}：{1}→{2}", buyType.buyTypeString(), buyType.userCurrentPoint(), buyType.userCurrentPoint() - (price * count));
        }

        return string.Empty;
    }

    /// <summary>
    /// This builds the request for the draw type and registers gameObject to receive
    /// "OnReceivePlayGacha". The caller still has to send it. Step-up sends stepId and not cnt, and
    /// cnt is ignored. An unknown type gives null and registers nothing.
    /// </summary>
    public static ProtocolService.ProtocolServiceBase CreteRequest(this GachaType type, GameObject gameObject, int gachaId, int cnt, int stepId)
    {
        switch (type)
        {
            case GachaType.FRIEND:
            {
                ProtocolService.PlayFriendshipGacya pfg = new ProtocolService.PlayFriendshipGacya();
                pfg.request.count = cnt;
                pfg.request.gachaId = gachaId;
                TDProtocolManager.AddProtocolListener(pfg.protocolId, gameObject, "OnReceivePlayGacha");
                return pfg;
            }
            case GachaType.PAY:
            {
                ProtocolService.PlayPayGacya pg = new ProtocolService.PlayPayGacya();
                pg.request.count = cnt;
                pg.request.gachaId = gachaId;
                TDProtocolManager.AddProtocolListener(pg.protocolId, gameObject, "OnReceivePlayGacha");
                return pg;
            }
            case GachaType.STEPUP:
            {
                ProtocolService.PlayStepupGacha psg = new ProtocolService.PlayStepupGacha();
                psg.request.stepupGachaId = gachaId;
                psg.request.stepupStepId = stepId;
                TDProtocolManager.AddProtocolListener(psg.protocolId, gameObject, "OnReceivePlayGacha");
                return psg;
            }
            case GachaType.LIMITED:
            {
                ProtocolService.PlayEventGacya eg = new ProtocolService.PlayEventGacya();
                eg.request.count = cnt;
                eg.request.gachaId = gachaId;
                // LIMITED and LIVE use the same event request. Only pointType tells them apart: 3
                // here and 4 for LIVE.
                eg.request.pointType = 3;
                TDProtocolManager.AddProtocolListener(eg.protocolId, gameObject, "OnReceivePlayGacha");
                return eg;
            }
            case GachaType.LIVE:
            {
                ProtocolService.PlayEventGacya eg = new ProtocolService.PlayEventGacya();
                eg.request.count = cnt;
                eg.request.gachaId = gachaId;
                eg.request.pointType = 4;
                TDProtocolManager.AddProtocolListener(eg.protocolId, gameObject, "OnReceivePlayGacha");
                return eg;
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// This saves the response into the user data and returns the drawn cards. The service has to
    /// be the request class that CreteRequest made for the same type. If it is not, the cast gives
    /// null and this throws.
    /// </summary>
    public static ProtocolStruct.CardInfo[] RecieveResponse(this GachaType type, ProtocolService.ProtocolServiceBase service)
    {
        switch (type)
        {
            case GachaType.FRIEND:
            {
                ProtocolService.PlayFriendshipGacya pfg = service as ProtocolService.PlayFriendshipGacya;
                TDDataManager.instance.userData.SetPlayFriendshipGacyaResponse(pfg);
                return pfg.response.cardInfo;
            }
            case GachaType.PAY:
            {
                ProtocolService.PlayPayGacya pg = service as ProtocolService.PlayPayGacya;
                TDDataManager.instance.userData.SetPlayPayGacyaResponse(pg);
                return pg.response.cardInfo;
			}
			case GachaType.STEPUP:
			{
				ProtocolService.PlayStepupGacha psg = service as ProtocolService.PlayStepupGacha;
				TDDataManager.instance.userData.SetPlayStepupGacyaResponse(psg);
				return psg.response.cardInfo;
			}
			case GachaType.LIMITED:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				TDDataManager.instance.userData.SetPlayEventGacyaResponse(eg);
				return eg.response.cardInfo;
			}
			case GachaType.LIVE:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				TDDataManager.instance.userData.SetPlayEventGacyaResponse(eg);
				return eg.response.cardInfo;
			}
			default:
				return null;
		}
	}

	/// <summary>
	/// An unknown type gives status 0. The same class-matching rule as RecieveResponse applies
	/// here.
	/// </summary>
	public static int GetProtocolStatus(this GachaType type, ProtocolService.ProtocolServiceBase service)
	{
		switch (type)
		{
			case GachaType.FRIEND:
			{
				ProtocolService.PlayFriendshipGacya pfg = service as ProtocolService.PlayFriendshipGacya;
				return pfg.response.status;
			}
			case GachaType.PAY:
			{
				ProtocolService.PlayPayGacya pg = service as ProtocolService.PlayPayGacya;
				return pg.response.status;
			}
			case GachaType.STEPUP:
			{
				ProtocolService.PlayStepupGacha psg = service as ProtocolService.PlayStepupGacha;
				return psg.response.status;
			}
			case GachaType.LIMITED:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				return eg.response.status;
			}
			case GachaType.LIVE:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				return eg.response.status;
			}
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// This returns the presents that came with the draw and does not save anything. An unknown
	/// type gives null.
	/// </summary>
	public static ProtocolStruct.GachaPresent[] RecieveResponsePresents(this GachaType type, ProtocolService.ProtocolServiceBase service)
	{
		switch (type)
		{
			case GachaType.FRIEND:
			{
				ProtocolService.PlayFriendshipGacya pfg = service as ProtocolService.PlayFriendshipGacya;
				return pfg.response.presents;
			}
			case GachaType.PAY:
			{
				ProtocolService.PlayPayGacya pg = service as ProtocolService.PlayPayGacya;
				return pg.response.presents;
			}
			case GachaType.STEPUP:
			{
				ProtocolService.PlayStepupGacha psg = service as ProtocolService.PlayStepupGacha;
				return psg.response.presents;
			}
			case GachaType.LIMITED:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				return eg.response.presents;
			}
			case GachaType.LIVE:
			{
				ProtocolService.PlayEventGacya eg = service as ProtocolService.PlayEventGacya;
				return eg.response.presents;
			}
			default:
				return null;
		}
	}
}
