using System.Collections.ObjectModel;

namespace daw.Collections {
	// A list that several threads may fill at once: each item is added under a lock.
	public class SyncList<T> : Collection<T> {
		protected override void InsertItem(int index, T item) {
			// Add and Insert both pass through InsertItem, so both take this lock.
			lock (this) {
				base.InsertItem(index, item);
			}
		}
	}
}
