/*
 * A code string plus a nested result that holds only st.
 */
namespace TORVATRA.Unity.Net
{
	public struct UserStResult
	{
		public struct Result
		{
			public string st;
		}
		public string code;
		public UserStResult.Result result;
	}
}
