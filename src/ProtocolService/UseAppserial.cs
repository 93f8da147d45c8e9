/*
 * Describes the serial-code use API call. The caller fills request with an AppserialData array and
 * an access token, requestObject hands that Request out, and the responseObject setter stores the
 * returned Response with its status and reward lists. One Request and one Response are created per
 * instance.
 */
using ProtocolStruct;

namespace ProtocolService
{
    /// <summary>
    /// プロトコル設計仕様書：WEBAPI一覧
    /// No.84 アプリ内資金課金シリアルコード入力(UseAppserial)
    /// </summary>
    public class UseAppserial : ProtocolServiceBase
    {
        /// <summary>
        /// プロトコルID
        /// </summary>
        public override ProtocolId protocolId
        {
            get
            {
                return ProtocolId.UseAppserial;
            }
        }

        /// <summary>
        /// リクエストURL
        /// </summary>
        public override string url
        {
            get
            {
                return "api/UseAppserial";
            }
        }

        /// <summary>
        /// リクエストパラメータ
        /// </summary>
        public override object requestObject
        {
            get
            {
                return this.request;
            }
        }

        /// <summary>
        /// レスポンスパラメータ
        /// </summary>
        public override object responseObject
        {
            get
            {
                return this.response;
            }
            set
            {
                // A value that is not a Response is stored as null by the as cast.
                this.response = value as Response;
            }
        }

        public class Request
        {
            // シリアルデータ配列
            public AppserialData[] appserials;

            // アクセストークン
            public string accessToken;
        }

        public class Response
        {
            // 応動処理総括 1:成功 2:失敗
            public int status;

            // 配布したステージの報酬リスト
            public stageRewards[] rewards;

            // 配布したカードの報酬リスト
            public CardInfo[] rewardCards;
        }

        /// <summary>
        /// In a freshly created Response, rewards and rewardCards stay null until a received
        /// response is stored.
        /// </summary>
        public Request request = new Request();
        public Response response = new Response();
    }
}
