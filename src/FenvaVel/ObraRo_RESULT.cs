namespace FenvaVel
{
	/**
	 * @brief	CMService_RESULT: the result code the SDK page sends with each callback
	 *			(message argument "result").
	 */
	public enum ObraRo_RESULT
	{
		/// <summary>
		/// Success is 0. OK is the same value under the name some callers use.
		/// </summary>
		SUCCESS = 0, /**< the login/payment/service finished */
		OK      = SUCCESS,
	}
}
