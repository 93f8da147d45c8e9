/*
 * A single web view opens SDK pages for login, billing, purchase and customer service, and passes
 * their results to callbacks registered per protocol. Init must run once before Open: it wires the
 * web view events, gives every protocol a logging default callback, and builds a live table and a
 * test table of page descriptions. Open picks a table by test mode and builds the URL with GameID.
 * Arguments go either into the query string or into a JavaScript call that runs after the page
 * loads. Results come back as page messages or JavaScript results, and OnReceived routes them by
 * path, invokes the matching callback and hides the view.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace FenvaVel
{
		public class ObraRo : UniWebView
		{
				public string userId;
				public string token;

				private string login_url = "http://sdk.example/login_sdk/signInSDK";
				private string billing_url = "http://sdk.example/login_sdk/billing";
				private string purchase_url = "http://sdk.example/login_sdk/Purchase";
				private string service_url = "http://sdk.example/login_sdk/customer_service";

				private string login_url_test = "http://sdk.example/login_sdk/signInSDK";
				private string billing_url_test = "http://sdk.example/login_sdk/billing";
				private string purchase_url_test = "http://sdk.example/login_sdk/Purchase";
				private string service_url_test = "http://sdk.example/login_sdk/customer_service";

                /// <summary>
                /// CM의 싱글턴 인스턴스, CM을 사용하기 위해서는 꼭 필요한, 유일무이 privilege.
                /// </summary>
		public static ObraRo Ins = null;
                /// <summary>
                /// 외부에서 넘어온 메시지를 받았을 때 동작하는 이벤트, CM에서 protocol 이벤트 이외에 추가적인 메시지를 받을 때.
                /// </summary>
		protected event CMMessageDelegate OnCallBackDefault = null;
                /// <summary>
                /// CM이 닫힐 때 동작하는 이벤트.
                /// </summary>
                public event CMCloseDelegate OnClose = null;
		/// <summary>
		/// Maps each protocol to exactly one delegate; RegisterCallBack overwrites entries and does
		/// not chain them.
		/// </summary>
		public System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMMessageDelegate> CallBack = new System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMMessageDelegate>();
		/// <summary>
		/// Live page descriptions per protocol; m_Funcs_test holds the same keys for test mode, and
		/// m_bTestMode picks between them.
		/// </summary>
		private System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMNetworkFunc> m_Funcs = new System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMNetworkFunc>();
		private System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMNetworkFunc> m_Funcs_test = new System.Collections.Generic.Dictionary<ObraRo_PROTOCOL, CMNetworkFunc>();

				private bool m_bInit = false;
				private bool m_bTestMode = false;

                private bool m_bShow = false;

                /// <summary>
                /// Game code given to Init, sent as GameID in every URL and as the first argument
                /// of JavaScript calls.
                /// </summary>
                private string m_code;
                /// <summary>
                /// Protocol whose page is currently open; MAX means none is in progress.
                /// </summary>
                private ObraRo_PROTOCOL m_curProcess;
                private string[] m_curMsg;

				/// <summary>
				/// The first instance becomes Ins and runs the base setup; any later instance logs
				/// an error and destroys itself, so only one stays active.
				/// </summary>
				protected override void Awake ()
				{
						if(null == Ins)
						{
								Ins = this;
								base.Awake();
						}
						else
						{
								Debug.LogError("CMSDK: There is only one CM Instance");
								UnityEngine.Object.Destroy(this);
						}
				}

                /// <summary>
                /// Cleanup runs only for the singleton, so destroying a duplicate does not clear
                /// the live instance's tables or reset Ins.
                /// </summary>
                protected override void OnDestroy()
                {
                        if (Ins == this)
                        {
                                Hide();
                                Ins = null;

                                CallBack.Clear();
                                m_Funcs.Clear();
								m_Funcs_test.Clear();

                                base.OnDestroy();
                        }
                }

                /// <summary>
                /// CM이 표시되고 있는지 여부.
                /// </summary>
                /// <returns></returns>
                public bool IsShow()
                {
                        return m_bShow;
                }

                public void Init(string a_code)
                {
						// Guarded so a second call neither subscribes the handlers twice nor
						// re-adds keys, which Dictionary.Add would reject with an exception.
						if(!m_bInit)
						{
							m_code = a_code;

							m_bInit = true;
	
							m_curProcess = ObraRo_PROTOCOL.MAX;
	
							OnReceivedMessage += OnReceived;
							OnLoadComplete += OnLoadCompleteDefault;
							OnWebViewShouldClose += OnWebViewShouldCloseDefault;
							OnEvalJavaScriptFinished += HandleOnEvalJavaScriptFinished;
							
							SetShowSpinnerWhenLoading(true);
							SetUseWideViewPort(true);
							HideToolBar(false);
							// Loading on start is disabled because a page loads only after Open
							// sets url and calls Load.
							loadOnStart = false;
							backButtonEnable = false;
	
							OnCallBackDefault += delegate(ObraRo_RESULT result, string value, string message) { 
									Debug.Log("CMSDK: Protocol receive: " + result + " " + value + " " + message);
							};
	
							// Every enum value from LOGIN up to, but not including, MAX gets the
							// logging default, so the lookups in OnReceived find a key even before
							// anything is registered.
							for(ObraRo_PROTOCOL i=ObraRo_PROTOCOL.LOGIN; i<ObraRo_PROTOCOL.MAX; ++i)
							{
									CallBack.Add(i, OnCallBackDefault);
							}
	
							m_Funcs.Add(ObraRo_PROTOCOL.LOGIN, new CMNetworkFunc(false, login_url, string.Empty));
							m_Funcs.Add(ObraRo_PROTOCOL.BILLING, new CMNetworkFunc(false, billing_url, string.Empty));
							// PURCHASE is the only entry with bUseJS, so its arguments reach
							// startPurchase after the load instead of going into the query string.
							m_Funcs.Add(ObraRo_PROTOCOL.PURCHASE, new CMNetworkFunc(true, purchase_url, "startPurchase", new string[]{"purchaseType"}));
							m_Funcs.Add(ObraRo_PROTOCOL.SERVICE, new CMNetworkFunc(false, service_url, string.Empty));
	
							m_Funcs_test.Add(ObraRo_PROTOCOL.LOGIN, new CMNetworkFunc(false, login_url_test, string.Empty));
							m_Funcs_test.Add(ObraRo_PROTOCOL.BILLING, new CMNetworkFunc(false, billing_url_test, string.Empty));
							m_Funcs_test.Add(ObraRo_PROTOCOL.PURCHASE, new CMNetworkFunc(true, purchase_url_test, "startPurchase", new string[]{"purchaseType"}));
							m_Funcs_test.Add(ObraRo_PROTOCOL.SERVICE, new CMNetworkFunc(false, service_url_test, string.Empty));
						}
                }

				public void SetTestMode(bool a_bTestMode)
				{
						m_bTestMode = a_bTestMode;
				}

                /// <summary>
                /// Open sets the current protocol and message, which OnLoadCompleteDefault needs
                /// later to build the JavaScript call. For example, code "G1" with SERVICE gives
                /// service_url + "?GameID=G1".
                /// </summary>
                public void Open(ObraRo_PROTOCOL a_protocol, string[] a_message = null)
                {
                        m_curProcess = a_protocol;
						m_curMsg = a_message;

						CMNetworkFunc func = m_bTestMode ? m_Funcs_test[a_protocol] : m_Funcs[a_protocol];

						url = func.URLName + "?GameID=" + m_code;

						// Query parameters are added only for protocols that do not use JavaScript
						// and have parameter names.
						if (!func.bUseJS && func.bUseParams)
						{
								// Stops at the shorter of the two arrays; names {"a","b"} with
								// message {"1"} append only "&a=1".
								for (int i = 0; i < func.ParamNames.Length && i < a_message.Length; ++i)
								{
										url = url + "&" + func.ParamNames[i] + "=" + a_message[i];
								}
						}

						m_bShow = true;

						Show();
						Load();
				}

				public void RegisterCallBack(ObraRo_PROTOCOL a_protocol, CMMessageDelegate a_func)
				{
						if(CallBack.ContainsKey(a_protocol))
						{
								CallBack[a_protocol] = a_func;	
						}	
						else
						{
								CallBack.Add(a_protocol, a_func);
						}

				}

				/// <summary>
				/// Resets the protocol to the logging default delegate set up in Init.
				/// </summary>
				public void UnRegisterCallBack(ObraRo_PROTOCOL a_protocol, CMMessageDelegate a_func)
				{
						CallBack[a_protocol] = OnCallBackDefault;
				}

				/// <summary>
				/// The message path selects the protocol. The "result" argument is parsed as an int
				/// and cast to ObraRo_RESULT, the value passed is always empty, and "message" is
				/// passed through.
				/// </summary>
				void OnReceived(UniWebView webView, UniWebViewMessage message)
				{
					switch(message.path)
					{
						case "Login":
						{
							// Login also stores user_id and token in the public fields before its
							// callback runs, so the callback can read them.
							string arg = message.args["user_id"];
							userId = arg;
							arg = message.args["token"];
							token = arg;
							CallBack[ObraRo_PROTOCOL.LOGIN].Invoke( (ObraRo_RESULT)System.Convert.ToInt32(message.args["result"]), string.Empty, message.args["message"] );
						}
							break;
						case "Billing":
							CallBack[ObraRo_PROTOCOL.BILLING].Invoke( (ObraRo_RESULT)System.Convert.ToInt32(message.args["result"]), string.Empty, message.args["message"] );
							break;
						case "Purchase":
							CallBack[ObraRo_PROTOCOL.PURCHASE].Invoke( (ObraRo_RESULT)System.Convert.ToInt32(message.args["result"]), string.Empty, message.args["message"] );
							break;
						case "Service":
							CallBack[ObraRo_PROTOCOL.SERVICE].Invoke( (ObraRo_RESULT)System.Convert.ToInt32(message.args["result"]), string.Empty, message.args["message"] );
							break;
						default:
							Debug.LogError("CMSDK: protocol error " + message.path);
							break;
					}

					// For every path, including unknown ones, the current process is cleared and
					// the view is hidden.
					m_curProcess = ObraRo_PROTOCOL.MAX;
					m_bShow = false;
					Hide();
				}

				/// <summary>
				/// After a successful load of a JavaScript protocol, builds a call such as
				/// startPurchase(G1, 3) for code "G1" and message {"3"}. Arguments are inserted as
				/// written, without quotes.
				/// </summary>
				private void OnLoadCompleteDefault(UniWebView webView, bool success, string errorMessage) {
						if (success) {
								if (m_Funcs[m_curProcess].bUseJS)
								{
										CMNetworkFunc func = m_bTestMode ? m_Funcs_test[m_curProcess] : m_Funcs[m_curProcess];

										StringBuilder strBuilder = new StringBuilder();
										strBuilder.Append(func.FuncName + "(" + m_code);
										if (func.bUseParams)
										{
												for (int i = 0; i < func.ParamNames.Length && i < m_curMsg.Length; ++i)
												{
														strBuilder.Append(", " + m_curMsg[i]);
												}
										}
										strBuilder.Append(")");

										EvaluatingJavaScript(strBuilder.ToString());
								}
						} else {
								Debug.Log("Something wrong in webview loading: " + errorMessage);
						}
				}

				/// <summary>
				/// The JavaScript result string is wrapped as a message and sent through the same
				/// routing as messages from the page.
				/// </summary>
				private void HandleOnEvalJavaScriptFinished(UniWebView webView, string result) {
						UniWebViewMessage message = new UniWebViewMessage(result);
						OnReceived(webView, message);
				}

                /// <summary>
                /// When the view asks to close, it notifies OnClose subscribers and hides itself.
                /// The method always returns false, so closing is handled by hiding.
                /// </summary>
                private bool OnWebViewShouldCloseDefault(UniWebView webView)
                {
                        if (webView == Ins)
                        {
		                        if (OnClose != null)
		                        {
		                                OnClose();
		                        }

                                Hide();
								m_bShow = false;
                        }

                        return false;
                }

                /// <summary>
                /// Every orientation gets zero insets on all four edges.
                /// </summary>
                public UniWebViewEdgeInsets InsetsForScreenOreitationDefault(UniWebView webView, UniWebViewOrientation orientation)
                {
                        int height = UniWebViewHelper.screenHeight;
                        if (orientation == UniWebViewOrientation.Portrait)
                        {
                                return new UniWebViewEdgeInsets(0, 0, 0, 0);
                        }
                        else
                        {
                                return new UniWebViewEdgeInsets(0, 0, 0, 0);
                        }
                }
		}
}
