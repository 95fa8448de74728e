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
		private MainForm form;

		public void Dispose()
		{
			if (this.form != null)
				this.form.Dispose();
		}

		private static System.Configuration.Configuration Config()
		{
			return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
		}

		private static string Setting(string name)
		{
			KeyValueConfigurationElement element = Config().AppSettings.Settings[name];
			return element == null ? null : element.Value;
		}

		/// <summary>Starts from default settings, plus the given name/value pairs.</summary>
		private void Open(params string[] settings)
		{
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
			this.form = new MainForm();
			this.form.Show();
			Application.DoEvents();
		}

		private Label Time
		{
			get { return (Label)this.form.Controls[0]; }
		}

		private MenuItem Item(params string[] path)
		{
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
			Application.DoEvents();
		}

		private void Space()
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(this.form, new object[] { new KeyEventArgs(Keys.Space) });
		}

		/// <summary>Runs the message loop until the condition holds or the seconds pass.</summary>
		private static bool Wait(double seconds, Func<bool> condition)
		{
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
			Wait(seconds, () => false);
		}

		/// <summary>Clicks the menu item, and answers each modal dialog it opens in turn.</summary>
		private void ClickAnswering(string[] path, params Action<Form>[] answers)
		{
			int answered = 0;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += (sender, e) => {
				foreach (Form open in new System.Collections.ArrayList(Application.OpenForms))
					if (open != this.form && open.Visible && answered < answers.Length) {
						timer.Stop();
						answers[answered++](open);
						timer.Start();
						return;
					}
			};
			timer.Start();
			this.Click(path);
			timer.Dispose();
			Assert.Equal(answers.Length, answered);
		}

		private static Control Find(Control parent, Func<Control, bool> match)
		{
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
			return dialog => {
				((TimeEditor)dialog).TimesTextBox.Text = text;
				Press(dialog, button);
			};
		}

		private static Action<Form> Message(string button)
		{
			return dialog => {
				Assert.Contains("MessageBox", dialog.GetType().FullName);
				Press(dialog, button);
			};
		}

		private string[] SetTimeTexts()
		{
			MenuItem setTime = this.Item("Set time");
			string[] texts = new string[setTime.MenuItems.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = setTime.MenuItems[i].Text.Replace("&", "");
			return texts;
		}

		[Fact]
		public void StartShowsThirtyMinutesAtTopRightOnTop()
		{
			this.Open();
			Assert.Equal("30:00", this.Time.Text);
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
			this.ClickAnswering(new string[] { "Set time", "Edit times..." }, Editor("1:00\r\n 2:30 \r\n100:05", "OK"));
			Assert.Equal(new string[] { "1:00", "2:30", "100:05", "-", "Edit times..." }, this.SetTimeTexts());
			Assert.Equal("1:00,2:30,100:05", Setting("times"));

			this.ClickAnswering(new string[] { "Set time", "Edit times..." }, dialog => {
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
				Assert.Matches(@"^Build \d+\.\d+\.\d+", ((AboutDialog)dialog).BuildLabel.Text);
				Press(dialog, "OK");
			});
		}
	}
}
