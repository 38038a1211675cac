/*
 * Android event batch store that uses the file-based storage unchanged.
 */
namespace Cymetec
{
	public class AndroidEventBatchRepository : FileBasedEventBatchRepository
	{
		public AndroidEventBatchRepository()
			: base()
		{
		}
	}
}
