/*
 * Describes the serial-code registration API call. protocolId and url name the endpoint,
 * requestObject returns the Request holding campKey, serialStatus and appSerial, and the
 * responseObject setter keeps the result. The Request and Response exist from construction, so a
 * caller fills request before sending and reads response after.
 */
namespace ProtocolService
{
    /// <summary>
    /// プロトコル設計仕様書：WEBAPI一覧
    /// No.83 アプリ内資金課金シリアルコード登録(RegistAppserial)
    /// </summary>
    public class RegistAppserial : ProtocolServiceBase
    {
        /// <summary>
        /// プロトコルID
        /// </summary>
        public override ProtocolId protocolId
        {
            get
            {
                return ProtocolId.RegistAppserial;
            }
        }

        /// <summary>
        /// リクエストURL
        /// </summary>
        public override string url
        {
            get
            {
                return "api/RegistAppserial";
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
                // A value of any other type becomes null through the as cast and replaces the
                // existing response.
                this.response = value as Response;
            }
        }

        public class Request
        {
            // cam_key
            public string campKey;
            // シリアルコードステータス
            public int serialStatus;
            // シリアルコード
            public string appSerial;

        }

        public class Response
        {
            // 応答処理総括 1:成功 2:失敗
            public int status;
        }

        /// <summary>
        /// Both objects are created eagerly, so requestObject and responseObject are non-null until
        /// a mismatched set.
        /// </summary>
        public Request request = new Request();
        public Response response = new Response();
    }
}
