/*
 * Carries the current and proposed combo box index for an event raised before a selection change;
 * the inherited Cancel flag lets a handler refuse the change.
 */
using System.ComponentModel;

namespace Melmevan.Forms
{
	public class ComboBoxBeforeSelectedIndexChangeEventArgs:CancelEventArgs
	{
		public int CurrentIndex { get; protected set; }
		public int NextIndex { get; protected set; }

		public ComboBoxBeforeSelectedIndexChangeEventArgs(int currentIndex, int nextIndex) {
			this.CurrentIndex = currentIndex;
			this.NextIndex = nextIndex;
		}
	}
}
