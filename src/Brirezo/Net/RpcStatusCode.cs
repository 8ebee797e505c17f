/*
 * Named integer constants for RPC result status, such as OK, session timeout, version error and
 * maintenance.
 */
namespace Brirezo.Net
{
	public class RpcStatusCode
	{
		public const int OK = 200;
		public const int NOT_FOUND = 404;
		public const int ERROR = 500;
		public const int SESSION_TIMEOUT = 1001;
		public const int VERSION_ERROR = 1002;
		public const int CHANGE_DATE = 1003;
		public const int UPDATE_MASTER = 1004;
		public const int MAINTENANCE = 2000;
		public const int PAYMENT_ERROR = 3000;
	}
}
