/*
 * Handler receiving an HttpRequest together with its HttpResponse.
 */
namespace Or.Net
{
	public delegate void HttpResponseDelegate(HttpRequest request, HttpResponse response);
}
