/*
 * Tests MainForm end to end, as a user would. Each test rewrites the application's exe config
 * file, builds a fresh form, and clicks context-menu items by their text path. It then checks the
 * time label, the menu check marks, the window and the saved appSettings. Modal dialogs opened by
 * a click are answered by a WinForms timer that ticks inside the dialog's own message loop. Timing
 * is checked by pumping that loop with Wait or Pump. Parallel runs are turned off because every
 * test shares one config file, the screen and the UI thread.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PPTimer
{
	/// <summary>
	/// Drives the real MainForm through its context menu, as a user does; each test starts from
	/// default settings, and modal dialogs are answered from Application.OpenForms.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// The form under test: Reopen replaces it, and Dispose releases it after each test, since
		/// xUnit calls Dispose on the test-class instance it creates for each test.
		/// </summary>
		private MainForm form;

		public void Dispose()
		{
			if (this.form != null)
				this.form.Dispose();
		}

		private static System.Configuration.Configuration Config()
		{
			// The configuration is opened afresh on each call, so reads see whatever the form has
			// saved since the last call.
			return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
		}

		private static string Setting(string name)
		{
			KeyValueConfigurationElement element = Config().AppSettings.Settings[name];
			// A missing key gives null, so a test can tell an absent setting apart from one stored
			// as "".
			return element == null ? null : element.Value;
		}

		/// <summary>Starts from default settings, plus the given name/value pairs.</summary>
		private void Open(params string[] settings)
		{
			// Deleting the file resets everything to defaults; the arguments are name/value pairs,
			// so Open("times", "1:02") adds times=1:02.
			File.Delete(Config().FilePath);
			System.Configuration.Configuration config = Config();
			for (int i = 0; i < settings.Length; i += 2)
				config.AppSettings.Settings.Add(settings[i], settings[i + 1]);
			config.Save(ConfigurationSaveMode.Modified);
			this.Reopen();
		}

		/// <summary>A new MainForm on the settings the last one saved, as at the next start.</summary>
		private void Reopen()
		{
			if (this.form != null)
				this.form.Dispose();
			// The constructor reads the saved settings; Show followed by DoEvents lets load and
			// layout messages run before any test asserts.
			this.form = new MainForm();
			this.form.Show();
			Application.DoEvents();
		}

		private Label Time
		{
			// Relies on the time label being the form's first control.
			get { return (Label)this.form.Controls[0]; }
		}

		private MenuItem Item(params string[] path)
		{
			// Walks one menu level per text, ignoring & mnemonic markers. If a step finds no item,
			// the menu stays where it was, and the test then fails on the cast or on the check of
			// the last text.
			Menu menu = this.form.ContextMenu;
			foreach (string text in path)
				foreach (MenuItem item in menu.MenuItems)
					if (item.Text.Replace("&", "") == text) {
						menu = item;
						break;
					}
			Assert.Equal(path[path.Length - 1], ((MenuItem)menu).Text.Replace("&", ""));
			return (MenuItem)menu;
		}

		private void Click(params string[] path)
		{
			this.Item(path).PerformClick();
			// PerformClick runs the handler synchronously; DoEvents then handles any messages that
			// the handler posted.
			Application.DoEvents();
		}

		private void Space()
		{
			// Calls the protected OnKeyDown through reflection, so the form's key handling gets a
			// Space press without the form needing focus.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(this.form, new object[] { new KeyEventArgs(Keys.Space) });
		}

		/// <summary>Runs the message loop until the condition holds or the seconds pass.</summary>
		private static bool Wait(double seconds, Func<bool> condition)
		{
			// The condition is checked first, so this returns true at once if it already holds.
			// Otherwise it pumps messages every 20 ms until the wall-clock deadline passes and
			// then returns false.
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return true;
		}

		private static void Pump(double seconds)
		{
			// The condition never holds, so this just runs the message loop for the full time,
			// letting the form's timers tick.
			Wait(seconds, () => false);
		}

		private void ClickAnswering(string[] path, params Action<Form>[] answers)
		{
			this.Answering(() => this.Click(path), answers);
		}

		/// <summary>Does the action, and answers each modal dialog it opens in turn.</summary>
		private void Answering(Action action, params Action<Form>[] answers)
		{
			// The action blocks inside ShowDialog, so this timer ticks within the dialog's modal
			// loop. Each tick answers the first visible form other than the main one, using the
			// next answer in order. For example, Editor, Message, Editor, Message, Editor answers
			// five dialogs one after another.
			int answered = 0;
			Exception failure = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += (sender, e) => {
				// OpenForms is copied first because answering closes forms and would change the
				// collection during the loop.
				foreach (Form open in new System.Collections.ArrayList(Application.OpenForms))
					if (open != this.form && open.Visible) {
						// Stopped while an answer runs, so a tick cannot re-enter while that
						// answer's own dialog work is going on.
						timer.Stop();
						try {
							if (answered == answers.Length)
								throw new Xunit.Sdk.XunitException("An unexpected dialog opened: " + open.GetType().FullName);
							answers[answered++](open);
						}
						catch (Exception ex) {
							// Only the first failure is kept. Setting answered to the full count
							// makes any later dialog count as unexpected, so that dialog is just
							// closed and the modal loop can return.
							failure = failure ?? ex;
							answered = answers.Length;
							open.Close();
						}
						timer.Start();
						return;
					}
			};
			timer.Start();
			action();
			timer.Dispose();
			// The failure is rethrown only after the action returns, because throwing inside the
			// tick would land in the dialog's message loop.
			if (failure != null)
				throw failure;
			// Catches any answer whose dialog never opened.
			Assert.Equal(answers.Length, answered);
		}

		private static Control Find(Control parent, Func<Control, bool> match)
		{
			// Depth-first search in Controls order; it returns the first match, or null when
			// nothing matches.
			foreach (Control child in parent.Controls) {
				if (match(child))
					return child;
				Control found = Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Press(Form dialog, string button)
		{
			((Button)Find(dialog, c => c is Button && c.Text.Replace("&", "") == button)).PerformClick();
		}

		private static Action<Form> Editor(string text, string button)
		{
			// The cast fails if some other dialog opened, and that failure is reported through
			// Answering.
			return dialog => {
				((TimeEditor)dialog).TimesTextBox.Text = text;
				Press(dialog, button);
			};
		}

		private static Action<Form> Message(string button)
		{
			return dialog => {
				// A message box is recognised by its type's full name.
				Assert.Contains("MessageBox", dialog.GetType().FullName);
				Press(dialog, button);
			};
		}

		private void CountDown(string time)
		{
			// The time must already be on the Set time list, which is why those tests store it in
			// "times" through Open.
			this.Click("Set time", time);
			this.Click("Start");
		}

		private string[] SetTimeTexts()
		{
			MenuItem setTime = this.Item("Set time");
			string[] texts = new string[setTime.MenuItems.Count];
			// The list holds every submenu entry in order, including the "-" separator and "Edit
			// times...".
			for (int i = 0; i < texts.Length; i++)
				texts[i] = setTime.MenuItems[i].Text.Replace("&", "");
			return texts;
		}

		[Fact]
		public void StartShowsThirtyMinutesAtTopRightOnTop()
		{
			this.Open();
			Assert.Equal("30:00", this.Time.Text);
			// The default place is the top-right corner of the primary screen.
			Assert.Equal(new Point(Screen.PrimaryScreen.Bounds.Width - this.form.Width, 0), this.form.Location);
			Assert.True(this.form.TopMost);
			Assert.True(this.Item("Start").Enabled);
			Assert.False(this.Item("Pause").Enabled);
			Assert.Equal(new string[] { "5:00", "10:00", "15:00", "20:00", "30:00", "45:00", "60:00", "-", "Edit times..." }, this.SetTimeTexts());
			Assert.True(this.Item("On timeout", "Stop").Checked);
			Assert.True(this.Item("Opacity", "75%").Checked);
			Assert.Equal(0.75, this.form.Opacity);
		}

		[Fact]
		public void EditTimesRebuildsTheSubmenuAndSavesIt()
		{
			this.Open();
			// Surrounding spaces are trimmed and minutes may exceed 60; the list is saved joined
			// by commas.
			this.ClickAnswering(new string[] { "Set time", "Edit times..." }, Editor("1:00\r\n 2:30 \r\n100:05", "OK"));
			Assert.Equal(new string[] { "1:00", "2:30", "100:05", "-", "Edit times..." }, this.SetTimeTexts());
			Assert.Equal("1:00,2:30,100:05", Setting("times"));

			this.ClickAnswering(new string[] { "Set time", "Edit times..." }, dialog => {
				// The editor shows the current list one entry a line; Cancel changes neither the
				// setting nor the five submenu entries.
				Assert.Equal("1:00\r\n2:30\r\n100:05", ((TimeEditor)dialog).TimesTextBox.Text);
				Editor("9:00", "Cancel")(dialog);
			});
			Assert.Equal("1:00,2:30,100:05", Setting("times"));
			Assert.Equal(5, this.Item("Set time").MenuItems.Count);

			this.Reopen();
			Assert.Equal(new string[] { "1:00", "2:30", "100:05", "-", "Edit times..." }, this.SetTimeTexts());
		}

		[Fact]
		public void AboutShowsTheBuild()
		{
			this.Open();
			this.ClickAnswering(new string[] { "About..." }, dialog => {
				// The build line starts with "Build " followed by a three-part number.
				Assert.Matches(@"^Build \d+\.\d+\.\d+", ((AboutDialog)dialog).BuildLabel.Text);
				Press(dialog, "OK");
			});
		}

		[Fact]
		public void StartCountsDown()
		{
			this.Open();
			this.Click("Start");
			// Reaching 29:58 within 3 seconds means at least two ticks have passed.
			Assert.True(Wait(3, () => this.Time.Text == "29:58"));
			Assert.False(this.Item("Start").Enabled);
			Assert.True(this.Item("Pause").Enabled);
			Assert.True(this.Item("Hide until").Enabled);
		}

		[Fact]
		public void PauseAndSpaceGoOnFromTheTimeLeft()
		{
			this.Open();
			// Space on a stopped timer starts it, the same as Start.
			this.Space();
			Assert.True(Wait(3, () => this.Time.Text != "30:00"));
			this.Click("Pause");
			string left = this.Time.Text;
			Pump(1.5);
			Assert.Equal(left, this.Time.Text);
			Assert.True(this.Item("Start").Enabled);
			this.Space();
			Assert.True(Wait(3, () => this.Time.Text != left));
			// Both texts have the same m:ss width here, so ordinal order matches time order:
			// "29:57" sorts before "29:58".
			Assert.True(string.CompareOrdinal(this.Time.Text, left) < 0);
			// Space on a running timer pauses it.
			this.Space();
			Assert.False(this.Item("Pause").Enabled);
			left = this.Time.Text;
			Pump(1.5);
			Assert.Equal(left, this.Time.Text);
			this.Click("Start");
			Assert.True(Wait(3, () => this.Time.Text != left));
			Assert.True(string.CompareOrdinal(this.Time.Text, left) < 0);
		}

		[Fact]
		public void SetTimeStopsTheTimerAndShowsThatTime()
		{
			this.Open();
			this.Click("Start");
			Pump(1.2);
			// Choosing a time while running stops the count and shows the new time unchanged.
			this.Click("Set time", "10:00");
			Pump(1.5);
			Assert.Equal("10:00", this.Time.Text);
			Assert.True(this.Item("Start").Enabled);
			Assert.False(this.Item("Pause").Enabled);
		}

		[Fact]
		public void HideUntilMinimizesTheTimerUntilLessIsLeft()
		{
			this.Open("times", "1:02");
			this.CountDown("1:02");
			// With 1:02 set, the form stays minimised through 1:01 and is restored once less than
			// a minute is left, showing 0:59.
			this.Click("Hide until", "1 minute remaining");
			Assert.Equal(FormWindowState.Minimized, this.form.WindowState);
			Pump(1.2);
			Assert.Equal(FormWindowState.Minimized, this.form.WindowState);
			Assert.True(Wait(4, () => this.form.WindowState == FormWindowState.Normal));
			Assert.Equal("0:59", this.Time.Text);
		}

		[Fact]
		public void TimeoutStopStopsInRedAtZero()
		{
			this.Open("times", "0:01");
			this.CountDown("0:01");
			// Stop mode turns the label red at 0:00 and keeps it there and visible.
			Assert.True(Wait(4, () => this.Time.ForeColor == Color.Red));
			Assert.Equal("0:00", this.Time.Text);
			Pump(1.5);
			Assert.Equal("0:00", this.Time.Text);
			Assert.True(this.Time.Visible);
		}

		[Fact]
		public void TimeoutBlinkBlinksInRedAndSetTimeThenCountsDown()
		{
			this.Open("times", "0:01,0:05");
			this.Click("On timeout", "Blink");
			Assert.True(this.Item("On timeout", "Blink").Checked);
			Assert.False(this.Item("On timeout", "Stop").Checked);
			this.CountDown("0:01");
			// Blink mode hides and shows the red label in turn.
			Assert.True(Wait(4, () => !this.Time.Visible));
			Assert.Equal(Color.Red, this.Time.ForeColor);
			Assert.True(Wait(1, () => this.Time.Visible));
			Assert.Equal("0:00", this.Time.Text);

			// Space pauses the blinking; a time set then counts down when started.
			this.Space();
			this.Click("Set time", "0:05");
			this.Space();
			Assert.True(Wait(3, () => this.Time.Text != "0:05"));
			Assert.True(this.Time.Visible);
			Assert.Equal(Color.Black, this.Time.ForeColor);
		}

		[Fact]
		public void TimeoutCountUpCountsUpInRed()
		{
			this.Open("times", "0:01");
			this.Click("On timeout", "Count up");
			this.CountDown("0:01");
			Assert.True(Wait(4, () => this.Time.ForeColor == Color.Red));
			// Count up keeps counting in red past zero, reaching 0:02.
			Assert.True(Wait(3, () => this.Time.Text == "0:02"));
		}

		[Fact]
		public void TimeoutRestartCountsDownFromTheSetTimeAgain()
		{
			this.Open("times", "0:03");
			this.Click("On timeout", "Restart");
			this.CountDown("0:03");
			Assert.True(Wait(3, () => this.Time.Text != "0:03"));
			// Pause and resume mid-count; after zero the display returns to 0:03 and counts down
			// again, not in red.
			this.Space();
			this.Space();
			Assert.True(Wait(5, () => this.Time.Text == "0:03"));
			Assert.True(Wait(3, () => this.Time.Text != "0:03"));
			Assert.NotEqual(Color.Red, this.Time.ForeColor);
		}

		[Fact]
		public void PlaySoundSavesTheFileAndPlaysItAtTimeout()
		{
			string wav = Path.Combine(Path.GetTempPath(), "pptimer-test.wav");
			using (BinaryWriter writer = new BinaryWriter(File.Create(wav))) {
				// Writes a minimal PCM WAV: a 16-byte fmt chunk for mono 8000 Hz 8-bit, so the
				// byte rate is 8000 and the block align is 1. It is followed by 800 bytes of
				// samples, which is 0.1 s. The RIFF size is 36 + 800, where 36 covers "WAVE", the
				// fmt chunk with its 8-byte header, and the data chunk header.
				writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
				writer.Write(36 + 800);
				writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
				writer.Write(16);
				writer.Write((short)1);
				writer.Write((short)1);
				writer.Write(8000);
				writer.Write(8000);
				writer.Write((short)1);
				writer.Write((short)8);
				writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
				writer.Write(800);
				writer.Write(new byte[800]);
			}
			// With the system notify.wav there, "No sound" is still kept at the next start.
			string notify = Environment.SystemDirectory + @"\..\Media\notify.wav";
			File.Copy(wav, notify);
			try {
				this.Open("times", "0:01");
				this.Click("On timeout", "No sound");
				this.Reopen();
			}
			finally {
				File.Delete(notify);
			}
			Assert.True(this.Item("On timeout", "No sound").Checked);
			// "No sound" is stored as an empty value rather than as a missing key.
			Assert.Equal("", Setting("timeoutSound"));
			this.ClickAnswering(new string[] { "On timeout", "Play sound..." }, dialog => {
				// Types the path into the file dialog's editable file-name combo box and presses
				// Open.
				Find(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown).Text = wav;
				Press(dialog, "Open");
			});
			Assert.Equal(wav, Setting("timeoutSound"));
			Assert.True(this.Item("On timeout", "Play sound...").Checked);
			Assert.False(this.Item("On timeout", "No sound").Checked);

			this.Reopen();
			// Reads the private SoundPlayer field: its location stays empty until the timeout and
			// is set to the chosen file when the timeout comes.
			System.Media.SoundPlayer player = (System.Media.SoundPlayer)typeof(MainForm)
				.GetField("sp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form);
			Assert.Equal("", player.SoundLocation);
			this.CountDown("0:01");
			Assert.True(Wait(4, () => this.Time.ForeColor == Color.Red));
			Assert.Equal(wav, player.SoundLocation);
		}

		[Fact]
		public void OpacityIsTheChosenOneOrFadesIntoIt()
		{
			this.Open("times", "0:05");
			// A fixed opacity applies at once and is saved in invariant form, "0.25".
			this.Click("Opacity", "25%");
			Assert.Equal(0.25, this.form.Opacity);
			Assert.True(this.Item("Opacity", "25%").Checked);
			Assert.False(this.Item("Opacity", "75%").Checked);
			Assert.Equal("0.25", Setting("opacity"));

			this.Click("Opacity", "During countdown", "Fade into selected opacity");
			Assert.False(this.Item("Opacity", "During countdown", "Selected opacity").Checked);
			this.CountDown("0:05");
			Assert.True(Wait(3, () => this.Time.Text != "0:05"));
			double faded = this.form.Opacity;
			// When fading, the opacity starts near zero once counting begins, then rises while
			// staying below the chosen 25%.
			Assert.InRange(faded, 0.01, 0.2);
			Assert.True(Wait(3, () => this.form.Opacity > faded));
			Assert.True(this.form.Opacity < 0.25);
		}

		[Fact]
		public void FontPreviewsOnApplyKeepsOnOkAndTheWindowFits()
		{
			this.Open();
			float size = this.Time.Font.Size;
			this.ClickAnswering(new string[] { "Font..." }, dialog => {
				// The size list is found as the one whose selected item equals the current font
				// size, and 72 is picked.
				ListBox sizes = (ListBox)Find(dialog, c => c is ListBox && size.ToString().Equals("" + ((ListBox)c).SelectedItem));
				sizes.SelectedIndex = sizes.FindStringExact("72");
				Press(dialog, "Apply");
				Assert.Equal(72, this.Time.Font.Size);
				// Apply previews on the label but leaves the saved font unchanged; only OK saves
				// the "|size|Regular" ending.
				Assert.EndsWith("|" + size + "|Regular", Setting("font"));
				Press(dialog, "OK");
			});
			Assert.Equal(72, this.Time.Font.Size);
			Assert.EndsWith("|72|Regular", Setting("font"));
			// The client area is exactly as wide as the label, and the label is sized to its
			// preferred width.
			Assert.Equal(this.form.Width - this.form.ClientSize.Width + this.Time.Width, this.form.Width);
			Assert.Equal(this.Time.PreferredWidth, this.Time.Width);
			Assert.Equal("Pocket Presentation Timer", this.form.Text);
		}

		[Fact]
		public void AlwaysOnTopToggles()
		{
			this.Open();
			this.Click("Always on top");
			Assert.False(this.form.TopMost);
			Assert.False(this.Item("Always on top").Checked);
			// Saved as the text form of the bool.
			Assert.Equal("False", Setting("alwaysOnTop"));
			this.Click("Always on top");
			Assert.True(this.form.TopMost);
		}

		[Fact]
		public void HideBorderTogglesAndTheWindowFits()
		{
			this.Open();
			this.Click("Hide border");
			// Without a border the form is exactly the label's width and its caption becomes
			// "PPTimer"; with the border back it is FixedToolWindow.
			Assert.Equal(FormBorderStyle.None, this.form.FormBorderStyle);
			Assert.True(this.Item("Hide border").Checked);
			Assert.Equal(this.Time.Width, this.form.Width);
			Assert.Equal("PPTimer", this.form.Text);
			this.Click("Hide border");
			Assert.Equal(FormBorderStyle.FixedToolWindow, this.form.FormBorderStyle);
			Assert.True(this.form.Width > this.Time.Width);
		}

		[Fact]
		public void DraggingTheTimeMovesTheWindowAndSavesIt()
		{
			this.Open();
			Point start = this.form.Location;
			MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
			// Two left-button moves from (50,30) to (20,70) should shift the window by (-30, +40);
			// the result is saved as "x,y".
			mouseMove.Invoke(this.Time, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 50, 30, 0) });
			mouseMove.Invoke(this.Time, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 20, 70, 0) });
			Application.DoEvents();
			Assert.Equal(new Point(start.X - 30, start.Y + 40), this.form.Location);
			Assert.Equal((start.X - 30) + "," + (start.Y + 40), Setting("position"));
		}

		[Fact]
		public void SettingsAreKeptAtTheNextStart()
		{
			this.Open();
			this.Click("On timeout", "Count up");
			this.Click("Opacity", "50%");
			this.Click("Opacity", "During countdown", "Fade into selected opacity");
			this.Click("Always on top");
			this.Click("Hide border");
			this.form.Location = new Point(100, 200);
			this.Reopen();
			Assert.True(this.Item("On timeout", "Count up").Checked);
			Assert.False(this.Item("On timeout", "Stop").Checked);
			Assert.True(this.Item("Opacity", "50%").Checked);
			Assert.Equal(0.5, this.form.Opacity);
			Assert.True(this.Item("Opacity", "During countdown", "Fade into selected opacity").Checked);
			Assert.False(this.form.TopMost);
			Assert.Equal(FormBorderStyle.None, this.form.FormBorderStyle);
			Assert.Equal(new Point(100, 200), this.form.Location);

			// An off-screen stored position is pulled back to the primary screen's bottom-right
			// corner.
			this.Open("position", "5000,5000");
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			Assert.Equal(new Point(screen.Width - this.form.Width, screen.Height - this.form.Height), this.form.Location);
		}

		[Fact]
		public void ExitCloses()
		{
			this.Open();
			this.Click("Exit");
			Assert.True(this.form.IsDisposed);
		}

		[Fact]
		public void BadStoredTimesFallBackToTheDefaults()
		{
			string[] defaults = { "5:00", "10:00", "15:00", "20:00", "30:00", "45:00", "60:00", "-", "Edit times..." };
			// Three bad lists: "1:5" with one seconds digit, "1:61" with too many seconds, and 21
			// entries, since joining 21 empty strings gives 20 commas, each replaced by "1:00,",
			// plus a final "1:00". Each bad list brings a message box, then the defaults are
			// restored and saved zero-padded.
			foreach (string times in new string[] { "1:00,1:5", "1:00,1:61", string.Join(",", new string[21]).Replace(",", "1:00,") + "1:00" }) {
				this.Answering(() => this.Open("times", times), Message("OK"));
				Assert.Equal(defaults, this.SetTimeTexts());
				Assert.Equal("05:00,10:00,15:00,20:00,30:00,45:00,60:00", Setting("times"));
			}
			// 60 seconds is accepted and shown rolled over, so 4:60 becomes 5:00, and 999:59 is
			// kept.
			this.Open("times", "4:60,999:59");
			Assert.Equal(new string[] { "5:00", "999:59", "-", "Edit times..." }, this.SetTimeTexts());
		}

		[Fact]
		public void EditorRefusesBadLinesAndTooManyAndReopens()
		{
			this.Open();
			// An over-long line and then 21 lines (20 line breaks, built the same way as above)
			// are each refused with a message, after which the editor reopens. The final Cancel
			// leaves the 7 defaults plus the separator and "Edit times...", 9 entries in all.
			this.ClickAnswering(new string[] { "Set time", "Edit times..." },
				Editor("1:00\r\n12345678901234", "OK"), Message("OK"),
				Editor(string.Join("\r\n", new string[21]).Replace("\r\n", "1:00\r\n") + "1:00", "OK"), Message("OK"),
				Editor("1:00", "Cancel"));
			Assert.Equal("05:00,10:00,15:00,20:00,30:00,45:00,60:00", Setting("times"));
			Assert.Equal(9, this.Item("Set time").MenuItems.Count);
		}
	}
}
