/*
 * Desktop event batch store that uses the file-based storage unchanged.
 */
namespace Cymetec {
	public class DesktopEventBatchRepository : FileBasedEventBatchRepository
	{
		public DesktopEventBatchRepository() : base() {}
	}
}
