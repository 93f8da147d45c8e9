namespace FenvaVel
{
	/**
	 * @brief	CMService_PROTOCOL
	 */
	public enum ObraRo_PROTOCOL
	{
		/// <summary>
		/// Services are numbered 0 to 3 in declaration order.
		/// </summary>
		LOGIN    = 0, /**< login service */
		BILLING  = 1, /**< billing service */
		PURCHASE = 2, /**< check purchase service */
		SERVICE  = 3, /**< member service */
		/// <summary>
		/// MAX equals the count of services, 4, and names no service.
		/// </summary>
		MAX      = 4,
	}

	/**
	 * @brief	CMService_RESULT	
	 */
	public delegate void CMMessageDelegate(ObraRo_RESULT result, string value, string message);

	/**
	 * @brief	If login/payment panel is not available from the specified entrance，popup this callback to request a call-back action.
	 *			CMMessageCallback is to deliver the result of login/payment.
	 */
	public delegate void CMCloseDelegate();
}
