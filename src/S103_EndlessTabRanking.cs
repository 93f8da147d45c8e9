/*
 * Shows a paged endless-event ranking in a table, switching between a top list and a window around
 * the player's own rank. Every page change goes through RequestGetEndlessRanking, which clamps the
 * range to the known rank count, sets the prev and next buttons and sends a GetEndlessRanking
 * request unless the range is unchanged. OnReceiveGetEndlessRanking stores the result and fills
 * the table. _isRequesting blocks further tab and button presses until a response arrives or the
 * object is re-enabled.
 */
using UnityEngine;
using System.Collections;
using System;

public class S103_EndlessTabRanking : MonoBehaviour
{
    [SerializeField]
    private TDUITableContainer container;
    [SerializeField]
    private UILabel            top10;
    [SerializeField]
    private UILabel            top10s;
    [SerializeField]
    private GameObject         TabTop10;
    [SerializeField]
    private GameObject         TabMyRanking;
    [SerializeField]
    private UILabel            time;
    [SerializeField]
    private UIButton           prevButton;
    [SerializeField]
    private UIButton           nextButton;

    enum Tab
    {
        None    = 0,
        Top10   = 1,
        MyRank  = 2
    }

    private Tab current = Tab.None;

    private ProtocolStruct.RankingInfo[] rankingInfo               = null;
    private TDEndlessData                data;
    // 現在のキャンペーンのランキングの 開始順位と終了順位を表す
    private int                          currentMin;
    private int                          currentMax;

    private bool                         _isRequesting = false;

    /// <summary>
    /// -1 until OnSelectedTab copies it from the endless data; zero or less turns off clamping in
    /// RequestGetEndlessRanking.
    /// </summary>
    private int                          maxRankCnt = -1;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        // Redisplays the last received page and clears the request flag, so tabs and buttons
        // respond after re-enabling even if a request was pending.
        container.SetContents(rankingInfo);
        _isRequesting = false;
        container.table.repositionNow = true;
    }

    public void OnSelectedTab()
    {
        data       = TDDataManager.instance.currentEndlessData;
        maxRankCnt = data.maxRankCnt;
        // Zeroing the range makes the first request differ from the stored one, so it is actually
        // sent.
        currentMin = 0;
        currentMax = 0;
        top10.text = "TOP" + data.rankingCount.ToString();
        top10s.text = "TOP" + data.rankingCount.ToString();
        OnSelectedTop10();
    }

    public void OnSelectedTop10()
    {
        if (_isRequesting)
            return;
            
        current = Tab.Top10;
        TabTop10.SetActiveRecursively(true);
        TabMyRanking.SetActiveRecursively(false);
        RequestGetEndlessRanking(1, data.rankingCount);
    }

    public void OnSelectedMyRanking()
    {
        if (_isRequesting)
            return;
            
        current = Tab.MyRank;
        TabTop10.SetActiveRecursively(false);
        TabMyRanking.SetActiveRecursively(true);

        // Centres a window on the player's sequence: with rankingCount 10 and myRankSeq 25, half
        // is 5 and the request is 20 to 30; for myRankSeq 3 the start drops below 1 and the first
        // page 1 to 10 is used.
        int halfCount = data.rankingCount / 2;
        int minRankSeq = data.myRankSeq - halfCount;
        int maxRankSeq = data.myRankSeq + halfCount;
        if (minRankSeq < 1)
        {
            minRankSeq = 1;
            maxRankSeq = data.rankingCount;
        }

        RequestGetEndlessRanking(minRankSeq, maxRankSeq);
    }

    public void OnClickPrevButton()
    {
        if (_isRequesting)
            return;
            
        // Steps back one page from the current start: rankingCount 10 and currentMin 21 request 11
        // to 20; a start below 1 snaps to 1 to 10.
        int tmpMinRank = currentMin - data.rankingCount;
        int tmpMaxRank = currentMin - 1;
        if (tmpMinRank < 1)
        {
            tmpMinRank = 1;
            tmpMaxRank = data.rankingCount;
        }
        RequestGetEndlessRanking(tmpMinRank, tmpMaxRank);
    }

    public void OnClickNextButton()
    {
        if (_isRequesting)
            return;
            
        int tmpMinRank = currentMax + 1;
        int tmpMaxRank = currentMax + data.rankingCount;
        RequestGetEndlessRanking(tmpMinRank, tmpMaxRank);
    }

    public void RequestGetEndlessRanking(int minRankNo, int maxRankNo)
    {
        if (_isRequesting)
            return;

        _isRequesting = true;

        // Copy Current Values
        int current_currentMin = currentMin;
        int current_currentMax = currentMax;

        // 新しい範囲を登録
        currentMin = minRankNo;
        currentMax = maxRankNo;

        // 値の調整
        if (currentMin <= 1)
        {
            prevButton.isEnabled = false;
        }
        else
        {
            prevButton.isEnabled = true;
        }
        // With a known count of 95, a request for 91 to 100 becomes 91 to 95 and the next button
        // is disabled.
        if (maxRankCnt > 0 && currentMin >= maxRankCnt)
        {
            currentMin = maxRankCnt;
        }

        if (maxRankCnt > 0 && currentMax >= maxRankCnt)
        {
            currentMax = maxRankCnt;
            nextButton.isEnabled = false;
        }else{
            nextButton.isEnabled = true;
        }
		
		// Compared with the range saved before clamping; if both ends match, nothing is sent and
		// the flag is cleared at once.
		if(current_currentMin != currentMin || current_currentMax != currentMax){
	        container.SetContents(null);
	        container.table.repositionNow = true;
	
	        // The response is routed by method name to OnReceiveGetEndlessRanking on this object;
	        // default status handling is off so that method deals with errors.
	        TDProtocolManager.AddProtocolListener(ProtocolId.GetEndlessRanking, this.gameObject, "OnReceiveGetEndlessRanking", 0, false);
	
	        var service = new ProtocolService.GetEndlessRanking();
	        service.isUseDefaultStatusErrorHandler = false;
	        service.request.questId                      = data.questId;
	        service.request.minRankSeq                   = currentMin;
	        service.request.maxRankSeq                   = currentMax;
	
	        TDProtocolManager.Request(service, IndicatorPosition.Center);
		}else{
			_isRequesting = false;
		}
    }

    public IEnumerator OnReceiveGetEndlessRanking(CommonProtocolEvent prt_event)
    {
        yield return 0;

        // Removed before the status is read, so the listener is gone after success and failure
        // alike.
        TDProtocolManager.RemoveProtocolListener( this.gameObject );

        var service = prt_event.protocolService as ProtocolService.GetEndlessRanking;
        // GetEndlessRanking プロトコル応答情報（レスポンス）＞ステータス
        int status = service.response.status;
        switch ( status )
        {
            case 0:
				maxRankCnt = data.maxRankCnt = service.response.maxRankCnt;
                DateTime dt = TDTimeUtil.ParseExact(service.response.date);
                time.text = dt.ToString("MM月dd日HH時mm分 時間");

                // GetEndlessRanking プロトコル応答情報（レスポンス）＞キャンペーンランキング情報
                data.myRankNo                     = service.response.myRankNo;
                data.myRankSeq                    = service.response.myRankSeq;
                rankingInfo = service.response.rankingInfo;
                break;

            // Any non-zero status disables paging and sets a no-results time label; status 3001
            // also opens an alert whose close callback does nothing.
            default:
                if (status == 3001)
                {
                    TDSceneManager.instance.ShowAlertDialog( DialogStyle.AlertDialog, "OnCloseAlert", this.gameObject, "沒有排行結果", "未統計", false );
                }
                nextButton.isEnabled = false;
                prevButton.isEnabled = false;
                time.text = "沒有統計結果";
                break;
        }
        // On failure rankingInfo still holds the previous page, which is shown again; the flag is
        // cleared in both cases.
        container.SetContents(rankingInfo);
        _isRequesting = false;
        container.table.repositionNow = true;
    }

    public void OnCloseAlert( Dialog dialog )
    {
        
    }
}
