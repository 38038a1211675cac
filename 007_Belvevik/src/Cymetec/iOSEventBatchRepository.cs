/*
 * iOS event batch store that uses the file-based storage unchanged.
 */
using UnityEngine;
using Cymetec.Platform.MessagePack;

namespace Cymetec {
	public class iOSEventBatchRepository : FileBasedEventBatchRepository
	{
		public iOSEventBatchRepository() : base() {}
	}
}
