/*
 * xUnit tests that build Melmevan.Forms dialogs, input boxes, combo boxes, history pop-ups, menus
 * and download windows in real shown windows, then check their behaviour. Each test drives the
 * controls through button clicks, Win32 character messages, protected members reached through
 * small subclasses, and direct property sets, and asserts what the controls then hold. Host, Find,
 * Click and Later are shared helpers. Later answers modal dialogs: a timer is queued before the
 * blocking call and fires inside the dialog's own message loop. Some tests change process-wide
 * state and put it back in finally blocks: FormEx.HelpHandler, the HistoryColorComboBox loader and
 * saver, InputHistories.Instance and an environment variable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melmevan;
using Melmevan.Forms;
using Melmevan.Net;
using Xunit;

namespace Tests
{
    /// <summary>Melmevan.Forms: dialogs, input boxes, combo boxes, input history and menus, in real windows.</summary>
    public class FormsTests
    {
        /// <summary>
        /// Only the form's top-level controls are passed in, while combo and skipped sit inside a
        /// panel, so the listener has to descend into child controls to hear combo at all.
        /// </summary>
        [Fact]
        public void GuiValueChangedListener_HearsEveryInputButTheSkippedOnes()
        {
            var text = new TextBox();
            var check = new CheckBox();
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(new object[] { "a", "b" });
            var skipped = new TextBox();
            var inner = new Panel();
            inner.Controls.Add(combo);
            inner.Controls.Add(skipped);
            var f = Host(text, check, inner);
            var heard = new List<object>();
            // The third argument is a predicate that returns true for controls to leave out, so
            // skipped is the only control excluded.
            GuiValueChangedListener.Listen(new List<Control>(f.Controls.Cast<Control>()), (s, e) => heard.Add(s), c => c == skipped);
            text.Text = "x";
            check.Checked = true;
            combo.SelectedIndex = 1;
            skipped.Text = "y";
            f.Close();
            // Assert.Equal on sequences also checks order and count, so each control must be heard
            // exactly once, in the order its value was changed, and skipped never.
            Assert.Equal(new object[] { text, check, combo }, heard);
        }

        /// <summary>
        /// Stacks the controls top to bottom with a 4-pixel gap, then shows the form and pumps
        /// messages so handles exist before the test touches them; heights 20 and 30 give tops 0
        /// and 24.
        /// </summary>
        static Form Host(params Control[] ctrls)
        {
            var f = new Form { Width = 700, Height = 500 };
            var y = 0;
            foreach (var c in ctrls) { c.Top = y; y += c.Height + 4; f.Controls.Add(c); }
            // Focus calls and pop-up visibility in later tests only work on a visible form, so
            // Show must come before the form is returned.
            f.Show();
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// Searches all nested children by control name; with no match, indexing [0] throws, and a
        /// control of the wrong type makes the cast throw.
        /// </summary>
        static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true)[0];

        static void Click(Control root, string name)
        {
            // DoEvents runs after the click so messages posted by the click handler are handled
            // before the caller checks DialogResult or IsDisposed.
            Find<Button>(root, name).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Runs act from the message loop a little later (inside a modal dialog's loop).</summary>
        static void Later(int ms, Action act)
        {
            // A Windows Forms timer ticks on the UI thread inside whatever message loop is
            // running, including a modal dialog's, so act can reach a dialog opened by a blocking
            // call; stopping and disposing first makes act run once.
            var t = new System.Windows.Forms.Timer { Interval = ms };
            t.Tick += (s, e) => { t.Stop(); t.Dispose(); act(); };
            t.Start();
        }

        class Keyed : FormEx
        {
            /// <summary>
            /// A default Message is passed, so the test relies on FormEx deciding from the Keys
            /// value alone.
            /// </summary>
            public bool Key(Keys k) { var m = new Message(); return ProcessCmdKey(ref m, k); }
            public void F1() => OnHelpRequested(new HelpEventArgs(Point.Empty));
        }

        class NumOnlyBox : FilterTextBox
        {
            /// <summary>
            /// 0x0102 is the Win32 WM_CHAR message, so each character takes the same WndProc path a
            /// typed key would, filter included.
            /// </summary>
            public void Type(string s) { foreach (var c in s) { var m = Message.Create(Handle, 0x0102, (IntPtr)c, IntPtr.Zero); WndProc(ref m); } }
        }

        class MailBox : EmailTextBox
        {
            /// <summary>
            /// Same WM_CHAR feed as NumOnlyBox, here so the e-mail box's character filter sees
            /// every typed character.
            /// </summary>
            public void Type(string s) { foreach (var c in s) { var m = Message.Create(Handle, 0x0102, (IntPtr)c, IntPtr.Zero); WndProc(ref m); } }
        }

        class DatePicker : DateTimePickerEx
        {
            /// <summary>
            /// Raises the protected key-down handler directly, with no real keyboard input.
            /// </summary>
            public void Key(Keys k) => OnKeyDown(new KeyEventArgs(k));
        }

        class EnterHistoryTextBox : HistoryTextBox
        {
            /// <summary>
            /// Calls the box's own key handler on its inner combo with Return, as if the user
            /// pressed Enter after typing.
            /// </summary>
            public void PressEnter() => ComboBox_KeyDown(ComboBox, new KeyEventArgs(Keys.Return));
        }

        class PickTextHistory : TextInputHistoryForm
        {
            public PickTextHistory(TextBox tb) : base(tb) { }
            /// <summary>
            /// Raises the protected selection handler as if the user picked the highlighted entry.
            /// </summary>
            public void Pick() => OnItemSelected();
        }

        class HelpPanel : Panel
        {
            /// <summary>
            /// The help lookup tests expect this value to be found from a child control nested
            /// inside the panel.
            /// </summary>
            public int HelpId => 42;
        }

        [Fact]
        public void OkCancelForm_ClosesOnlyWhenTheValidatorAgrees_AndKeepsDontShowAgain()
        {
            var msg = new MsgPanel { Msg = "保存しますか" };
            var tries = 0;
            // The validator counts its calls: the first call makes tries 1 and returns false, the
            // second makes it 2 and returns true, so only the second OK closes the dialog.
            var f = new OkCancelForm("確認", msg, () => ++tries > 1);
            f.Show();
            Application.DoEvents();
            Assert.Equal("確認", f.Text);
            // Ticked before OK, so the later HideNextTime check shows the checkbox state is passed
            // to the MsgPanel when the dialog closes.
            Find<CheckBox>(f, "chkHide").Checked = true;

            var ok = Find<OkCancelPanel>(f, "btnPnl").OkButton;
            ok.PerformClick();
            Application.DoEvents();
            Assert.False(f.IsDisposed);   // the validator refused the first time

            ok.PerformClick();
            Application.DoEvents();
            Assert.Equal(DialogResult.OK, f.DialogResult);
            Assert.True(f.IsDisposed);
            Assert.True(msg.HideNextTime);

            // Cancel that the cancel validator refuses keeps the dialog open
            var mayCancel = false;
            // No OK validator, and a cancel validator that reads the captured local, so flipping
            // mayCancel changes its answer between clicks.
            var g = new OkCancelForm("確認", new TextBox(), null, () => mayCancel);
            g.Show();
            Application.DoEvents();
            Click(g, "btnCancel");
            Assert.False(g.IsDisposed);
            mayCancel = true;
            Click(g, "btnCancel");
            Assert.Equal(DialogResult.Cancel, g.DialogResult);
            Assert.True(g.IsDisposed);
        }

        [Fact]
        public void WizardForm_StepsNextBackAndFinish()
        {
            var firstDone = false;
            // The first step's validator reads firstDone through the closure, so the first Next is
            // refused until the test sets it.
            var w = new WizardForm(new List<WizardStep> {
                new WizardStep("一", new Panel { Width = 300, Height = 100 }, () => firstDone),
                new WizardStep("二", new Panel { Width = 300, Height = 100 }, () => true),
            });
            w.Show();
            Application.DoEvents();
            // The window title follows the current step's title, which is how each assertion here
            // finds the step shown.
            Assert.Equal("一", w.Text);

            Click(w, "btnNext");
            Assert.Equal("一", w.Text);   // the step's validator holds it back

            firstDone = true;
            Click(w, "btnNext");
            Assert.Equal("二", w.Text);
            Assert.True(Find<Button>(w, "btnReturn").Visible);
            Assert.Equal(Resource.BtnOK, Find<Button>(w, "btnNext").Text);

            Click(w, "btnReturn");
            Assert.Equal("一", w.Text);
            Assert.False(Find<Button>(w, "btnReturn").Visible);
            Assert.Equal(Resource.BtnNext, Find<Button>(w, "btnNext").Text);

            // The first click moves to step two, and the second, now on the last step, finishes
            // with OK and disposes the wizard.
            Click(w, "btnNext");
            Click(w, "btnNext");
            Assert.Equal(DialogResult.OK, w.DialogResult);
            Assert.True(w.IsDisposed);
        }

        [Fact]
        public void Confirmations_ReturnTheButtonPressed()
        {
            // Each pair is a button name and the DialogResult it must produce; a new form is made
            // every pass because each click disposes the last one.
            foreach (var (button, result) in new[] { ("btnAll", DialogResult.OK), ("btnCurrent", DialogResult.Yes), ("btnCancel", DialogResult.Cancel) })
            {
                var f = new AllCurrentCancelForm("確認", null) { Msg = "全て置き換えますか" };
                f.Show();
                Application.DoEvents();
                Click(f, button);
                Assert.Equal(result, f.DialogResult);
                Assert.True(f.IsDisposed);
            }

            var big = new ConfirmLargeTextForm("一覧", "一行目\n二行目");
            big.Show();
            Application.DoEvents();
            // The message was given with bare line feeds, and the text box is expected to show
            // CRLF line ends.
            Assert.Equal("一行目\r\n二行目", Find<TextBoxEx>(big, "txtMsg").Text);
            Click(big, "btnCancel");
            Assert.Equal(DialogResult.Cancel, big.DialogResult);
        }

        [Fact]
        public void FormEx_RestoresItsPlace_ClosesOnEscape_HidesOnClose_AndOpensHelp()
        {
            var store = new StatusStore();
            // f and g share one StatusStore; Manual start position keeps Windows Forms from
            // choosing its own place, so the restored bounds can be compared exactly.
            var f = new Keyed { FormStatusStore = store, StartPosition = FormStartPosition.Manual };
            f.Show();
            f.Bounds = new Rectangle(120, 80, 320, 240);
            Application.DoEvents();
            // Closing f is what the test expects to write its bounds into the store that g reads
            // on Show.
            f.Close();

            var g = new Keyed { FormStatusStore = store, StartPosition = FormStartPosition.Manual, CloseOnEscapeKey = true };
            g.Show();
            Application.DoEvents();
            Assert.Equal(new Rectangle(120, 80, 320, 240), g.Bounds);
            // True means the key was handled; with CloseOnEscapeKey set, Escape closes and
            // disposes the form.
            Assert.True(g.Key(Keys.Escape));
            Assert.True(g.IsDisposed);

            var h = new Keyed { HideOnUserClose = true };
            h.Show();
            // With HideOnUserClose the close only hides the form, so h can be shown again for the
            // help check.
            h.Close();
            Assert.False(h.IsDisposed);
            Assert.False(h.Visible);

            // F1 reaches the help file through FormEx.HelpHandler and ChmHelper (Mono starts MONO_HELP_VIEWER)
            var chm = Path.Combine(Path.GetTempPath(), "FormsTests-" + Guid.NewGuid().ToString("N") + ".chm");
            var viewer = Environment.GetEnvironmentVariable("MONO_HELP_VIEWER");
            // touch creates the file named by its argument, and the test never writes the chm
            // itself, so the file existing proves the viewer was started with that path.
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "/usr/bin/touch");
            FormEx.HelpHandler = () => new ChmHelper(chm).Show(h);
            try
            {
                h.Show();
                h.F1();
                // The viewer runs as a separate process, so the test polls up to 50 times at 100
                // ms, about 5 seconds.
                for (var i = 0; i < 50 && !File.Exists(chm); i++) Thread.Sleep(100);
                Assert.True(File.Exists(chm));
            }
            finally
            {
                // The static handler and the environment variable are process-wide, so they are
                // put back even if the assertion fails; HideOnUserClose is cleared first so this
                // Close really disposes h.
                FormEx.HelpHandler = null;
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
                File.Delete(chm);
                h.HideOnUserClose = false;
                h.Close();
            }

            // the help id is looked up from the control upwards
            var inner = new TextBox();
            var panel = new HelpPanel();
            panel.Controls.Add(inner);
            // The lookup starts at inner, which has no help id, and finds 42 on its parent panel.
            Assert.Equal(42, AbstractHelper.FindHelpId(inner));
            // The dialog takes its help id from the control it was built around.
            Assert.Equal(42, new OkCancelForm("", panel).HelpId);
            // a dialog made without a control has no help id, and the lookup goes on past it
            Assert.Equal(0, AbstractHelper.FindHelpId(new AllCurrentCancelForm()));
        }

        [Fact]
        public void TypedInputBoxes_TakeWhatFitsAndRefuseHarmlessMistakes()
        {
            // The expected texts below assume a culture with a comma group separator and a dot as
            // the decimal mark.
            var num = new NumTextBox { Maximum = 100000, DecimalPlaces = 1 };
            var money = new MoneyInputBox();
            var filter = new NumOnlyBox { AllowKind = FilterTextBox.AllowKindType.Num };
            var mail = new MailBox();
            var tbx = new TextBoxEx { Text = "hello" };
            var date = new DatePicker();
            var f = Host(num, money, filter, mail, tbx, date);

            num.Value = 1234.5m;
            Assert.Equal("1,234.5", num.Text);
            num.Value = 250000;
            // 250000 is over Maximum 100000, so the value is held at 100000.
            Assert.Equal(100000m, num.Value);      // clamped to Maximum
            num.Text = "12a";                       // a letter typed into a number
            // The whole text is rejected and the value becomes 0, not the leading 12.
            Assert.Equal(0m, num.Value);

            // 10,000,000,000 is above int.MaxValue of 2,147,483,647, so the value must be held in
            // a wider type to round-trip.
            money.Value = 10000000000m;             // beyond int, within Int64
            Assert.Equal(10000000000m, money.Value);
            Assert.Equal("10,000,000,000", money.Text);

            // With only numbers allowed, the letters in a7b3 are dropped and the digits kept in
            // order.
            filter.Type("a7b3");
            Assert.Equal("73", filter.Text);
            // The full-width at sign is U+FF20; only it is dropped, and every other character
            // passes.
            mail.Type("taro＠x.jp");                // the full-width at sign is refused
            Assert.Equal("tarox.jp", mail.Text);

            // Focusing another box first makes tbx gain focus anew, and it is then expected to
            // select all five characters of hello.
            filter.Focus();
            tbx.Focus();
            Application.DoEvents();
            Assert.Equal(5, tbx.SelectionLength);

            var changes = 0;
            date.Value2Changed += (s, e) => changes++;
            // The original format is saved so the test can check it comes back after the blank
            // format used for an empty date.
            var format = date.Format;
            date.Value2 = new DateTime(2024, 5, 1);
            date.Key(Keys.Delete);
            Assert.Null(date.Value2);
            Assert.Equal(" ", date.CustomFormat);
            date.Value2 = new DateTime(2024, 6, 1);
            Assert.Equal(format, date.Format);
            Assert.Equal(new DateTime(2024, 6, 1), date.Value);
            // Three changes: setting May 1, Delete clearing it to null, and setting June 1.
            Assert.Equal(3, changes);
            f.Close();
        }

        [Fact]
        public void TypedComboBoxes_CancelASelection_AndRoundPanelShowsItsSample()
        {
            var kn = new KeyNameComboBox<int>();
            var round = new RoundPanel();
            var f = Host(kn, round);
            // SelectedItem is the key of a pair, not its index: key 1 is index 0, and key 3 is
            // index 2.
            kn.SetItems(new List<KeyValuePair<int, string>> { new(1, "一"), new(2, "二"), new(3, "三") });
            kn.SelectedItem = 1;
            var changed = 0;
            kn.SelectedIndexChanged += (s, e) => changed++;
            // Cancels any user move to index 2, which holds key 3.
            kn.BeforeSelectedIndexChanged += (s, e) => e.Cancel = e.NextIndex == 2;

            // Refused, so key 1 stays selected and SelectedIndexChanged does not fire.
            kn.ComboBox.SelectedIndex = 2;          // as the user picks it
            Assert.Equal(1, kn.SelectedItem);
            Assert.Equal(0, changed);
            // Index 1 holds key 2; this move is allowed and counted once.
            kn.ComboBox.SelectedIndex = 1;
            Assert.Equal(2, kn.SelectedItem);
            Assert.Equal(1, changed);
            kn.SelectedItem = 3;                    // set from code: no event
            Assert.Equal(3, kn.SelectedItem);
            Assert.Equal(1, changed);

            var sample = Find<Label>(round, "lblResult");
            // The panel starts with a sample value shown in lblResult.
            Assert.Equal("0.444444444", sample.Text);
            Find<RoundComboBox>(round, "cmbKind").ComboBox.SelectedIndex = 2;   // 切り上げ
            // The sample moves from 0.444444444 to 1, as rounding that value up to a whole number
            // would.
            Assert.Equal("1", sample.Text);
            // Setting data pushes both the kind and the decimal places into the panel's controls,
            // and the second sample is redrawn with two places.
            round.SetDataValueToForm(new Round(RoundKind.Round, 2));
            Assert.Equal(RoundKind.Round, round.RoundKind);
            Assert.Equal("0.56", Find<Label>(round, "lblResult2").Text);
            f.Close();
        }

        [Fact]
        public void InputHistory_PopupsFillTheBox_AndHistoriesOutliveARestart()
        {
            var htb = new EnterHistoryTextBox { RestoreKey = "FormsTests.City" };
            var hnum = new HistoryNumComboBox { DecimalPlaces = 2 };
            var hcol = new HistoryColorComboBox();
            var tb = new TextBox();
            var other = new TextBox();
            var f = Host(htb, hnum, hcol, tb, other);
            // e.Tag is the box that raised the event; its items are stored under its RestoreKey in
            // the shared InputHistories.
            htb.HistoryUpdated += (s, e) => InputHistories.Instance.Set(e.Tag.RestoreKey, ((HistoryTextBox)e.Tag).GetItems());
            // The colour box reads and writes its history only through these static hooks, which
            // the finally block clears.
            HistoryColorComboBox.HistoryLoader = k => InputHistories.Instance.Get<Argb>(k);
            HistoryColorComboBox.HistorySaver = (k, v) => InputHistories.Instance.Set(k, v);
            try
            {
                htb.ComboBox.Text = "東京";
                htb.PressEnter();
                htb.ComboBox.Text = "大阪";
                htb.PressEnter();
                htb.ComboBox.Text = "東京";
                htb.PressEnter();
                // Entering 東京 again keeps one copy and moves it to the front, newest first.
                Assert.Equal(new[] { "東京", "大阪" }, htb.GetItems());

                hnum.ComboBox.Text = "12.5";
                hnum.ComboBox.Text = "abc";             // not a number: ignored
                // A text that does not parse leaves the value at the last number, 12.5.
                Assert.Equal(12.5m, hnum.Value);

                var teal = Color.FromArgb(255, 0, 128, 128);
                hcol.SelectedItem = teal;
                // Colours are compared by ToArgb because Color equality also looks at whether a
                // colour is named, not just its channels.
                Assert.Contains(InputHistories.Instance.Get<Argb>(hcol.RestoreKey), a => a.Color.ToArgb() == teal.ToArgb());

                // the pop-up under a text box: newest first, no repeats, at most MaxCount
                var pop = new PickTextHistory(tb) { MaxCount = 2 };
                // With MaxCount 2: a, then b, then a again moves a to the front, leaving a, b; c
                // then pushes out b, the oldest.
                pop.SaveItem("a");
                pop.SaveItem("b");
                pop.SaveItem("a");
                Assert.Equal(new[] { "a", "b" }, pop.Items.Cast<string>());
                pop.SaveItem("c");
                Assert.Equal(new[] { "c", "a" }, pop.Items.Cast<string>());
                // Focusing another box first makes tb gain focus anew, which is when the pop-up is
                // expected to open.
                other.Focus();
                tb.Focus();
                Application.DoEvents();
                Assert.True(pop.Visible);
                pop.SelectedItem = "a";
                // Picking copies the chosen entry into the text box and hides the pop-up.
                pop.Pick();
                Assert.Equal("a", tb.Text);
                Assert.False(pop.Visible);

                // the program ends: InputHistories saves itself to the file it loads from
                var file = Path.Combine(Util.GetUseAppDataPath(""), "InputHistories");
                var main = new Form();
                // The message loop runs and is ended by Application.Exit, and the test expects
                // InputHistories to save itself to the file during that exit.
                main.Load += (s, e) => Later(50, Application.Exit);
                Application.Run(main);
                // Reading the file back shows the city list and the teal entry survived the save.
                var reloaded = InputHistories.Load(file);
                Assert.Equal(new[] { "東京", "大阪" }, reloaded.Get<string>("FormsTests.City"));
                Assert.Contains(reloaded.Get<Argb>(hcol.RestoreKey), a => a.Color.ToArgb() == teal.ToArgb());
                File.Delete(file);
            }
            finally
            {
                // The hooks are static and shared with other tests, so they are reset even if an
                // assertion fails.
                HistoryColorComboBox.HistoryLoader = null;
                HistoryColorComboBox.HistorySaver = null;
                f.Dispose();
            }
        }

        [Fact]
        public void MenuConfig_BuildsTheMenu_AndAClickReachesItsHandler()
        {
            var open = new MenuItemConfig("開く(&O)", Keys.Control | Keys.O);
            object clicked = null;
            open.Clicked += (s, e) => clicked = s;
            // The top item wraps three children: open, a separator, and an item built disabled by
            // its false argument.
            var file = new MenuConfig(new MenuItemConfig("ファイル(&F)"), new List<IToolStripItemConfig> {
                open, new MenuSeparator(), new MenuItemConfig("閉じる", false) });
            var strip = new MenuStrip();
            strip.Items.Add(file.Create());
            var f = Host(strip);

            var top = (ToolStripMenuItem)strip.Items[0];
            // The built top-level menu item keeps its MenuConfig in Tag.
            Assert.Same(file, top.Tag);
            Assert.Equal(3, top.DropDownItems.Count);
            Assert.IsType<ToolStripSeparator>(top.DropDownItems[1]);
            Assert.False(top.DropDownItems[2].Enabled);
            Assert.Equal(Keys.Control | Keys.O, ((ToolStripMenuItem)top.DropDownItems[0]).ShortcutKeys);

            top.DropDownItems[0].PerformClick();
            // The sender handed to Clicked is the built ToolStripMenuItem, not the MenuItemConfig.
            Assert.Same(top.DropDownItems[0], clicked);
            f.Close();
        }

        [Fact]
        public void ColoursPerNodeAndTab_RowsStack_AndTheColourButtonPicks()
        {
            var a = new Label { Height = 20 };
            var b = new TextBox();
            var c = new Button { Height = 30 };
            // The first row is placed from 10, and bot receives where that row ends.
            new ControlRow(new List<Control> { a, b }).LayoutToUp(10, out var bot);
            new ControlRow(c, new Padding(0, 5, 0, 0)).LayoutToUp(bot, out var bot2);
            Assert.Equal(13, a.Top);
            // The second row starts at bot plus its 5-pixel top padding, so bot was the lower
            // bottom of a and b.
            Assert.Equal(Math.Max(a.Bottom, b.Bottom) + 5, c.Top);
            // With no bottom padding, the row ends exactly at c.Bottom.
            Assert.Equal(c.Bottom, bot2);

            var tree = new TreeViewEx { Width = 200, Height = 100 };
            tree.Nodes.Add("一");
            tree.Nodes.Add("二");
            // The setter gets the tree, the node and the default colour; it returns orange for 二
            // and passes the default through for every other node.
            tree.NodeBgColorSetter = (t, n, col) => n.Text == "二" ? Color.Orange : col;
            var tabs = new TabControlEx { Width = 300, Height = 100, HorizontalTabText = true };
            tabs.TabPages.Add("one");
            tabs.TabPages.Add("two");
            tabs.TabBgColorGetter = (p, col) => p.Text == "two" ? Color.Teal : col;
            var btn = new PickupColorButton(Color.Black);
            var f = Host(tree, tabs, btn);

            using (var bmp = new Bitmap(tree.Width, tree.Height))
            {
                tree.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                var r = tree.Nodes[1].Bounds;
                // One pixel in from the node's right and top edges, inside the node's own bounds.
                Assert.Equal(Color.Orange.ToArgb(), bmp.GetPixel(r.Right - 1, r.Top + 1).ToArgb());
            }
            using (var bmp = new Bitmap(tabs.Width, tabs.Height))
            {
                tabs.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                var r = tabs.GetTabRect(1);
                // Two pixels in from the tab's left and top corner, inside the second tab's
                // header.
                Assert.Equal(Color.Teal.ToArgb(), bmp.GetPixel(r.Left + 2, r.Top + 2).ToArgb());
            }

            var picked = 0;
            btn.ColorSelected += (s, e) => picked++;
            // The hook gets the colour dialog before it is shown; it presets orange and queues the
            // OK, because PerformClick blocks until the dialog closes.
            PickupColorButton.InitSelectedColor = dlg =>
            {
                dlg.Color = Color.Orange;
                // The test relies on the colour dialog being the last entry in
                // Application.OpenForms.
                Later(200, () => Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.OK);
            };
            try
            {
                btn.PerformClick();
            }
            finally
            {
                PickupColorButton.InitSelectedColor = null;
            }
            Assert.Equal(Color.Orange.ToArgb(), btn.SelectedColor.ToArgb());
            Assert.Equal(1, picked);

            // Setting the cursor and pumping messages loads it from its bitmap resource; the test
            // only checks that nothing throws.
            btn.Cursor = CursorsEx.Instance.BlackArrow;   // the cursor is built from its bitmap resource
            Application.DoEvents();
            f.Close();
        }

        [Fact]
        public void PdfViewForm_ShowsTheFile()
        {
            // Mono's WebBrowser has no engine here, so the page stays blank; the form still comes up
            var pdf = Path.Combine(Path.GetTempPath(), "FormsTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            // A PDF header and end marker, just enough for a file with a pdf name and content.
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            var v = new PdfViewForm();
            try
            {
                v.LoadFile(pdf);
                Application.DoEvents();
                Assert.True(v.Visible);
                v.SetBlank();
            }
            finally
            {
                v.Close();
                File.Delete(pdf);
            }
        }

        [Fact]
        public void XhrDownload_ShowsProgress_AndCanBeCancelled()
        {
            // 256 KiB of bytes from a fixed seed, so every run serves the same data.
            var data = new byte[256 * 1024];
            new Random(7).NextBytes(data);
            var port = FreePort();
            using var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            // The server answers exactly two requests: a fast /file, then /slow, which sleeps 60
            // ms per 8 KiB chunk, 32 chunks or about 1.9 seconds, leaving time to cancel.
            var server = Task.Run(() =>
            {
                for (var n = 0; n < 2; n++)
                {
                    var ctx = http.GetContext();
                    var slow = ctx.Request.Url.AbsolutePath == "/slow";
                    ctx.Response.ContentLength64 = data.Length;
                    try
                    {
                        for (var o = 0; o < data.Length; o += 8192)
                        {
                            ctx.Response.OutputStream.Write(data, o, Math.Min(8192, data.Length - o));
                            if (slow) Thread.Sleep(60);
                        }
                        ctx.Response.Close();
                    }
                    catch (Exception) { }   // the client hung up
                }
            });
            // The GUID folder does not exist yet, so a successful download must create it.
            var dst = Path.Combine(Path.GetTempPath(), "FormsTests-" + Guid.NewGuid().ToString("N"), "file.bin");
            try
            {
                // A full download returns true and writes the exact bytes served.
                Assert.True(new Xhr().DownloadByGet($"http://127.0.0.1:{port}/file", dst));
                Assert.Equal(data, File.ReadAllBytes(dst));

                // Cancel while it runs, and answer OK to the question
                var asked = false;
                // Declared first and assigned after, so the lambda can schedule itself again.
                Action cancel = null;
                cancel = () =>
                {
                    var dlg = Application.OpenForms.OfType<XhrDownloadFileForm>().FirstOrDefault();
                    // The progress dialog may not be open yet, so the check comes back every 100
                    // ms until it is.
                    if (dlg == null) { Later(100, cancel); return; }
                    // The answer is queued before Cancel is clicked, because the confirmation that
                    // the click opens blocks this handler.
                    Later(200, () => { asked = true; Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.OK; });
                    Find<Button>(dlg, "btnCancel").PerformClick();
                };
                Later(400, cancel);
                // A cancelled download returns false and leaves a partial file shorter than the
                // data.
                Assert.False(new Xhr().DownloadByGet($"http://127.0.0.1:{port}/slow", dst));
                Assert.True(asked);
                Assert.True(new FileInfo(dst).Length < data.Length);
                // Waits up to 10 seconds for the server loop to finish its second request.
                server.Wait(10000);
            }
            finally
            {
                // Removes the whole GUID folder together with the partial file.
                Directory.Delete(Path.GetDirectoryName(dst), true);
            }
        }

        static int FreePort()
        {
            // Binding to port 0 makes the operating system assign an unused port, which is read
            // back before the listener stops.
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ResourceStrings_ReadAsTheCodesOwnJapanese()
        {
            var w = new WizardForm(new List<WizardStep> { new WizardStep("一", new Panel(), () => true), new WizardStep("二", new Panel(), () => true) });
            w.Show();
            Application.DoEvents();
            Click(w, "btnNext");
            // On the last step the Next button shows the OK text and on the first the Next text,
            // both read from Resource.
            Assert.Equal("&OK", Find<Button>(w, "btnNext").Text);
            Click(w, "btnReturn");
            Assert.Equal("次へ(&N)", Find<Button>(w, "btnNext").Text);
            w.Close();
            Assert.Equal(("確認", "エラー"), (Resource.TitleConfirm, Resource.TitleError));
        }

        [Fact]
        public void FixTypeComboBox_ARefusedPickGoesBackToTheFirstItem()
        {
            var cmb = new FixTypeComboBox<string>();
            var f = Host(cmb);
            cmb.SetItems(new List<string> { "一", "二", "三" });
            var olds = new List<int>();
            // Records the index the combo held before each move, then refuses every move.
            cmb.BeforeSelectedIndexChanged += (s, e) => { olds.Add(e.CurrentIndex); e.Cancel = true; };
            cmb.ComboBox.SelectedIndex = 2;         // as the user picks it
            // The refused pick goes back to index 0, and the handler ran only once, so the revert
            // raised no second event.
            Assert.Equal(0, cmb.SelectedIndex);
            Assert.Equal(new[] { 0 }, olds);
            f.Close();
        }

        [Fact]
        public void RoundPanel_UpdateDataHandsBackThePlacesItShows()
        {
            var round = new RoundPanel();
            var f = Host(round);
            round.SetDataValueToForm(new Round(RoundKind.Round, 2));
            Assert.Equal("0.56", Find<Label>(round, "lblResult2").Text);
            // UpdateData hands back the same two decimal places the panel was given and shows.
            Assert.Equal(2, round.UpdateData(null).DecimalPlaces);
            f.Close();
        }

        [Fact]
        public void HistoryTextBox_ReportsTheEntriesTheUserTypes_NotThoseLoaded()
        {
            // While LoadingHistory is true, entries are taken as put back from the store and raise
            // no HistoryUpdated.
            var htb = new EnterHistoryTextBox { LoadingHistory = true };
            var f = Host(htb);
            var updates = 0;
            htb.HistoryUpdated += (s, e) => updates++;
            htb.ComboBox.Text = "札幌";               // put back from the store: not reported
            htb.PressEnter();
            htb.LoadingHistory = false;
            foreach (var city in new[] { "東京", "大阪", "東京" })
            {
                htb.ComboBox.Text = city;
                htb.PressEnter();
            }
            // Three entries are typed but only two are reported: entering 東京 again is not counted.
            Assert.Equal(2, updates);
            f.Close();
        }

        [Fact]
        public void TextInputHistory_LeavingAnEmptyBoxAddsNoEntry()
        {
            var tb = new TextBox();
            var other = new TextBox();
            var f = Host(tb, other);
            var pop = new TextInputHistoryForm(tb) { MaxCount = 3 };
            // Saved oldest first, so the list reads newest first: delta, gamma, alpha.
            foreach (var s in new[] { "alpha", "gamma", "delta" }) pop.SaveItem(s);
            other.Focus();
            tb.Focus();
            Application.DoEvents();
            Assert.True(pop.Visible);
            // The box is left empty, so losing focus hides the pop-up and adds nothing to its
            // three entries.
            other.Focus();
            Application.DoEvents();
            Assert.False(pop.Visible);
            Assert.Equal(new[] { "delta", "gamma", "alpha" }, pop.Items.Cast<string>());
            pop.Dispose();
            f.Close();
        }

        [Fact]
        public void HistoryColorComboBox_ShowsTheStoredColours_AndAPickStoresNoCopy()
        {
            var teal = Color.FromArgb(255, 0, 128, 128);
            var orange = Color.FromArgb(255, 255, 128, 0);
            // The colour box is expected to read and write this same key, which the last assertion
            // reads back.
            InputHistories.Instance.Set("SelectedColor", new List<Argb> { new(teal), new(orange) });
            HistoryColorComboBox.HistoryLoader = k => InputHistories.Instance.Get<Argb>(k);
            HistoryColorComboBox.HistorySaver = (k, v) => InputHistories.Instance.Set(k, v);
            var hcol = new HistoryColorComboBox();
            var f = Host(hcol);
            try
            {
                Assert.Equal(new[] { teal.ToArgb(), orange.ToArgb() }, hcol.GetItems().Select(c => c.ToArgb()));
                hcol.ComboBox.DroppedDown = true;       // the list is read again: transparent, teal, orange, new colour…
                // With the list as the existing comment gives it, index 2 is orange.
                hcol.ComboBox.SelectedIndex = 2;
                hcol.ComboBox.DroppedDown = false;
                // "new colour…": the dialog opens on orange and the user presses OK
                var asked = false;
                Later(200, () => { asked = true; Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.OK; });
                // Index 3 opens the colour dialog; the OK queued above closes it, keeping orange.
                hcol.ComboBox.SelectedIndex = 3;
                Assert.True(asked);
                Assert.Equal(orange.ToArgb(), hcol.SelectedItem.ToArgb());
                // The stored history still holds teal and orange once each; picking an already
                // stored colour adds no copy.
                Assert.Equal(new[] { teal.ToArgb(), orange.ToArgb() }, InputHistories.Instance.Get<Argb>("SelectedColor").Select(a => a.Value));
            }
            finally
            {
                HistoryColorComboBox.HistoryLoader = null;
                HistoryColorComboBox.HistorySaver = null;
                // InputHistories.Instance is shared, so the seeded key is removed for later tests.
                InputHistories.Instance.AllValues.Remove("SelectedColor");
                f.Dispose();
            }
        }

        [Fact]
        public void SchedulePanel_DayCountCanBeLowered()
        {
            var pnl = new SchedulePanel();
            var f = Host(pnl);
            pnl.DayCount = 40;
            // Lowering the count after raising it must shrink the grid to 10 columns as well.
            pnl.DayCount = 10;
            Assert.Equal(10, pnl.DayCount);
            Assert.Equal(10, Find<DataGridView>(pnl, "monGrid").ColumnCount);
            f.Close();
        }

        class KeyedNumBox : NumTextBox
        {
            /// <summary>
            /// Writes straight into the inner editor and raises key-up, as if the key had just
            /// replaced the whole text.
            /// </summary>
            public void TypeOver(string text, Keys k) { Editor.Text = text; OnKeyUp(new KeyEventArgs(k)); }
        }

        [Fact]
        public void NumTextBox_FloatInfinityForcedDisabledTextAndLoneMinusReadBack()
        {
            var num = new KeyedNumBox();
            var f = Host(num);
            num.FloatValue = float.PositiveInfinity;
            // Infinities round-trip through FloatValue, and DoubleValue reads the same infinity
            // widened to double.
            Assert.Equal((float.PositiveInfinity, double.PositiveInfinity), (num.FloatValue, num.DoubleValue));
            num.FloatValue = float.NegativeInfinity;
            Assert.Equal((float.NegativeInfinity, double.NegativeInfinity), (num.FloatValue, num.DoubleValue));

            // A value over a nonzero one, all selected, replaced by a lone minus stays a minus.
            num.Value = 5;
            // The box held 5, and the lone minus is expected to stay as typed rather than be read
            // back as a number.
            num.TypeOver("-", Keys.OemMinus);
            Assert.Equal("-", num.Text);

            // A box that always shows its disabled text keeps the value set on it.
            var changes = 0;
            // The counter is attached only now, so earlier changes are not counted.
            num.ValueChanged += (s, e) => changes++;
            num.ForceDisaledText = true;
            num.Value = 7;
            num.Value = 7;
            // The text stays at the disabled text "-" while Value keeps 7, and setting the same 7
            // twice fires ValueChanged once.
            Assert.Equal(("-", 7m, 1), (num.Text, num.Value, changes));
            f.Close();
        }

        class AdjustTextHistory : TextInputHistoryForm
        {
            public AdjustTextHistory(TextBox tb) : base(tb) { }
            /// <summary>
            /// Exposes the protected positioning step so the test can run it twice.
            /// </summary>
            public void Adjust() => AdjustPosSize();
        }

        [Fact]
        public void InputHistory_OpensRightAboveAnInputAtTheScreenBottom()
        {
            var tb = new TextBox { Multiline = true, BorderStyle = BorderStyle.None, Height = 20, Width = 200 };
            // A borderless window at y 976 with a 20-pixel client area, so the input spans y 976
            // to 996.
            var f = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(0, 976), ClientSize = new Size(200, 20) };
            f.Controls.Add(tb);
            f.Show();
            Application.DoEvents();
            Assert.Equal(976, tb.PointToScreen(Point.Empty).Y);   // the input spans y 976-996
            var pop = new AdjustTextHistory(tb);
            pop.SaveItem("a");
            pop.SaveItem("b");
            pop.Adjust();
            // The pop-up ends at 976, exactly where the input starts, so it opens above the input,
            // 42 pixels tall.
            Assert.Equal((934, 976), (pop.Top, pop.Bottom));
            pop.Adjust();
            // A second call gives the same place, so positioning depends on the input rather than
            // on where the pop-up already sits.
            Assert.Equal((934, 976), (pop.Top, pop.Bottom));
            pop.Dispose();
            f.Close();
        }
    }
}
