/*
 * Describes one web API call. protocolId and url identify the endpoint, requestObject hands out
 * the Request to be sent, and the responseObject setter stores the received result. Each instance
 * owns one Request and one Response, both created with the object.
 */
using ProtocolStruct;

namespace ProtocolService
{
    /// <summary>
    /// プロトコル設計仕様書：WEBAPI一覧
    /// No.85 連携チェック(RalbenorChain)
    /// </summary>
    public class RalbenorChain : ProtocolServiceBase
    {
        /// <summary>
        /// プロトコルID
        /// </summary>
        public override ProtocolId protocolId
        {
            get
            {
                return ProtocolId.RalbenorChain;
            }
        }

        /// <summary>
        /// リクエストURL
        /// </summary>
        public override string url
        {
            get
            {
                return "api/RalbenorChain";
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
                // The as cast stores null when the value is not a Response, so response can be
                // null after such a set.
                this.response = value as Response;
            }
        }

        public class Request
        {
            // アクセストークン
            public string accessToken;
        }

        public class Response
        {
            // 応動処理総括 1:成功 2:失敗
            public int status;

            // ユーザーID
            public long userId;

            // 連携成功存在確認 1:存在 2:不存在
            public int exist;
        }

        /// <summary>
        /// Created up front, so requestObject never returns null and callers can fill accessToken
        /// directly.
        /// </summary>
        public Request request = new Request();
        public Response response = new Response();
    }
}
