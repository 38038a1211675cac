/*
 * Posts any number of PostParameter values to a URL.
 */
namespace Unibill.Impl {
	public interface IHTTPClient {

		void doPost(string url, params PostParameter[] parameters);

	}

}
