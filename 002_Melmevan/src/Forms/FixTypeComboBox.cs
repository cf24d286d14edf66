/*
 * Wraps an owner-drawn combo box in a user control so that items, selection and lookups are typed
 * as T. Programmatic changes through SelectedItem, SelectedIndex and SetItems raise _suspendEvent,
 * so the inner combo's change events are not passed on to subscribers. A change the inner combo
 * reports while events are not suspended goes through OnComboBoxSelectedIndexChanged. That handler
 * first offers the old and new index to BeforeSelectedIndexChanged and, on cancel, reverts to
 * _preSelectedIndex. Subclasses supply display member, value member and initial items through the
 * virtual hooks, which the constructor calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms {
	public class FixTypeComboBox<T> : UserControl, IComboBoxWrapper {
		/// <summary>
		/// While true, the inner-combo handlers and Fire methods return without raising anything;
		/// it is set around each programmatic selection or item change.
		/// </summary>
		protected bool _suspendEvent;
		/// <summary>
		/// Index of the last accepted selection (-1 for none); used as the "before" index for
		/// BeforeSelectedIndexChanged and as the target when a change is cancelled.
		/// </summary>
		protected int _preSelectedIndex = -1;

		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public event EventHandler<ComboBoxBeforeSelectedIndexChangeEventArgs> BeforeSelectedIndexChanged;
		public event EventHandler TextChanged;

		public string DisableText {
			get { return ComboBoxEx.DisableText; }
			set { ComboBoxEx.DisableText = value; }
		}
		public bool DisableTextEnabled {
			get { return ComboBoxEx.DisableTextEnabled; }
			set { ComboBoxEx.DisableTextEnabled = value; }
		}

		protected OwnerDrawComboBoxEx ComboBoxEx { get; set; }

		public ComboBox ComboBox {
			get { return this.ComboBoxEx; }
		}

		public virtual T SelectedItem {
			get {
				// With nothing selected this returns default(T), so a reference T gives null and a
				// value type gives its zero value rather than throwing on the cast.
				if (this.SelectedIndex != -1) {
					return (T)this.ComboBoxEx.SelectedItem;
				}
				return default(T);
			}
			set {
				_suspendEvent = true;
				this.ComboBoxEx.SelectedItem = value;
				// Recording the new index here means a later user change is compared against, and
				// can be reverted to, this programmatic choice.
				_preSelectedIndex = ComboBoxEx.SelectedIndex;
				_suspendEvent = false;
			}
		}
		public virtual int SelectedIndex {
			get { return this.ComboBoxEx.SelectedIndex; }
			set {
				_suspendEvent = true;
				// An index past the end clears the selection instead of throwing; with 3 items,
				// setting 5 gives -1.
				this.ComboBoxEx.SelectedIndex = value >= ComboBoxEx.Items.Count ? -1 : value;
				_preSelectedIndex = ComboBoxEx.SelectedIndex;
				_suspendEvent = false;
			}
		}
		public virtual int ItemCount { get { return ComboBoxEx.Items.Count; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string DisplayMember {
			get { return ComboBoxEx.DisplayMember; }
			set { ComboBoxEx.DisplayMember = GetDisplayMember(); }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string ValueMember {
			get { return ComboBoxEx.ValueMember; }
			set { ComboBoxEx.ValueMember = GetValueMember(); }
		}
		public virtual ComboBoxStyle DropDownStyle {
			get { return this.ComboBoxEx.DropDownStyle; }
			set { this.ComboBoxEx.DropDownStyle = value; }
		}

		public FixTypeComboBox() {
			this.ComboBoxEx = new OwnerDrawComboBoxEx();
			this.ComboBoxEx.SelectedIndexChanged += this.OnComboBoxSelectedIndexChanged;
			this.ComboBoxEx.SelectedValueChanged += this.OnComboBoxSelectedValueChanged;
			this.ComboBoxEx.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboBoxEx.DisplayMember = GetDisplayMember();

			SetItems(GetDefaultItems());

			this.SuspendLayout();
			// The control's height follows the inner combo, which is docked to fill; OnLayout
			// reapplies this on every layout pass.
			this.Height = ComboBoxEx.Height;

			this.Margin = new Padding(0);
			this.Padding = new Padding(0);

			this.Controls.Add(this.ComboBoxEx);
			this.ComboBoxEx.Dock = DockStyle.Fill;
			this.ResumeLayout();
		}

		new public bool Enabled {
			get { return base.Enabled; }
			set {
				base.Enabled = value;
				ComboBoxEx.Enabled = value;
			}
		}

		/// <summary>
		/// Replaces all items and selects the first one, or nothing when the list is empty, without
		/// raising any change event to subscribers.
		/// </summary>
		virtual public void SetItems(List<T> items) {
			_suspendEvent = true;
			ComboBoxEx.Items.Clear();
			ComboBoxEx.DisplayMember = GetDisplayMember();

			var arg = new object[items.Count];
			for (int i = 0; i < items.Count; i++) {
				arg[i] = items[i];
			}
			ComboBoxEx.Items.AddRange(arg);
			ComboBoxEx.SelectedIndex = items.Count > 0 ? 0 : -1;
			_preSelectedIndex = ComboBoxEx.SelectedIndex;
			_suspendEvent = false;
		}

		virtual public List<T> GetItems() {
			var items = new List<T>();
			for (int i = 0; i < ItemCount; i++) {
				items.Add(GetItem(i));
			}
			return items;
		}
		virtual public T GetItem(int idx) {
			if (idx >= 0 && idx < ComboBoxEx.Items.Count) {
				return (T)ComboBoxEx.Items[idx];
			}
			return default(T);
		}
		/// <summary>
		/// Selects the first item the selector accepts, scanning in list order; if none matches,
		/// the selection is cleared.
		/// </summary>
		virtual public void SelectItem(Func<T, bool> selector) {
			_suspendEvent = true;
			for (int i = 0; i < ComboBoxEx.Items.Count; i++) {
				if (selector((T)ComboBoxEx.Items[i])) {
					SelectedIndex = i;
					_suspendEvent = false;
					return;
				}
			}
			SelectedIndex = -1;
			_suspendEvent = false;
		}

		virtual protected void OnComboBoxTextChanged(object sender, EventArgs e) {
			if (_suspendEvent) return;

			FireTextChanged(e);
		}
		virtual protected void OnComboBoxSelectedValueChanged(object sender, EventArgs e) {
			if (_suspendEvent) return;

			FireSelectedValueChanged(e);
		}
		/// <summary>
		/// Handles changes made in the inner combo: if a BeforeSelectedIndexChanged handler
		/// cancels, the previous index is restored and SelectedIndexChanged is not raised.
		/// </summary>
		virtual protected void OnComboBoxSelectedIndexChanged(object sender, EventArgs e) {
			if (_suspendEvent) return;
			if (BeforeSelectedIndexChanged != null) {
				var arg = new ComboBoxBeforeSelectedIndexChangeEventArgs(_preSelectedIndex, SelectedIndex);
				BeforeSelectedIndexChanged(this, arg);
				if (arg.Cancel) {
					RestorePreSelectedIndex();
					return;
				}
			}
			FireSelectedIndexChanged(e);
			// Only an accepted change moves the remembered index forward, so repeated cancels keep
			// reverting to the same earlier selection.
			_preSelectedIndex = ComboBoxEx.SelectedIndex;
		}

		virtual protected void RestorePreSelectedIndex() {
			_suspendEvent = true;
			// Restoring under suspension keeps the revert itself from raising events or being
			// offered again to BeforeSelectedIndexChanged.
			this.SelectedIndex = _preSelectedIndex;
			_suspendEvent = false;
		}

		protected void FireTextChanged(EventArgs e) {
			if(_suspendEvent) {
				return;
			}
			TextChanged?.Invoke(this, e);
		}

		protected void FireSelectedValueChanged(EventArgs e) {
			if (_suspendEvent) {
				return;
			}
			SelectedValueChanged?.Invoke(this, e);
		}

		protected void FireSelectedIndexChanged(EventArgs e) {
			if (_suspendEvent) {
				return;
			}
			SelectedIndexChanged?.Invoke(this, e);
		}

		protected override void OnLayout(LayoutEventArgs e) {
			this.Height = ComboBoxEx.Height;

			base.OnLayout(e);
		}

		/// <summary>
		/// The hooks return an empty member name and an empty default list unless a subclass
		/// overrides them.
		/// </summary>
		virtual protected string GetDisplayMember() {
			return "";
		}
		virtual protected string GetValueMember() {
			return "";
		}
		virtual protected List<T> GetDefaultItems() {
			return new List<T>();
		}
	}
}
