/*
 * Holds one RPC method name, its arguments and result callbacks. command defaults to empty, which
 * RpcCaller checks before treating a 404 body as null.
 */
namespace Brirezo.Net
{
	public class RpcCommand
	{
		public string command = string.Empty;
		public object args;
		public OnRpcResultDelegate onSucceed;
		public OnRpcResultDelegate onFailed;
		
		public RpcCommand(string command, object args, OnRpcResultDelegate onSucceed, OnRpcResultDelegate onFailed) {
			this.command = command;
			this.args = args;
			this.onSucceed = onSucceed;
			this.onFailed = onFailed;
		}
		~RpcCommand() {
			command = null;
			args = null;
			onSucceed = null;
			onFailed = null;
		}
	}
}
