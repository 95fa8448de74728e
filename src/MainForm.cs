/*
 * A small always-on-top countdown timer window: a context menu sets the time, starts and pauses
 * it, and picks what happens when it reaches zero, and the clock is redrawn on each tick of a
 * one-second timer. Each user setting is stored in the executable's appSettings through a property
 * that reads the stored value (with a default on any failure) and whose setter saves it and
 * applies it to the form and menu check marks. LoadOptions assigns each property to itself at
 * startup so that every stored or default value gets applied. The running countdown is kept in
 * start, interval and timerMode, which the menu handlers change and the tick handler reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Threading;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;

namespace PPTimer
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Upper limit on the number of preset times, checked both when the list is applied and
		/// when it is edited.
		/// </summary>
		private const int maxTimes = 20;
		/// <summary>
		/// Preset times used when none are stored or the stored list is rejected; each entry must
		/// match the minutes:seconds pattern of timeValidator.
		/// </summary>
		private const string defaultTimes = "05:00,10:00,15:00,20:00,30:00,45:00,60:00";
		/// <summary>
		/// Selects what each timer tick does: update a countdown, show time elapsed since timeout,
		/// or toggle the label's visibility.
		/// </summary>
		private enum TimerMode {
			CountDown,
			CountUp,
			Blink
		}
		/// <summary>
		/// Stored in the config as its integer value, so reordering the members changes what saved
		/// settings mean.
		/// </summary>
		private enum TimeoutMode {
			Stop,
			Blink,
			CountUp,
			Restart
		}
		private enum OpacityMode {
			Fixed,
			Proportional
		}
		private System.Windows.Forms.Label Time;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem ExitMenuItem;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Countdown length measured from start; a pause reduces it by the time already run, so it
		/// holds what remains at the next Start.
		/// </summary>
		TimeSpan interval = new TimeSpan(0, 0, 30, 0, 0);
		private System.Windows.Forms.MenuItem SetTimeMenuItem;
		private System.Windows.Forms.MenuItem HideUntil15MenuItem;
		private System.Windows.Forms.MenuItem HideUntil5MenuItem;
		private System.Windows.Forms.MenuItem HideUntil1MenuItem;
		private System.Windows.Forms.MenuItem HideMenuItem;
		private System.Windows.Forms.MenuItem OpacitySeparator;
		private System.Windows.Forms.MenuItem TimeoutMenuItem;
		private System.Windows.Forms.MenuItem StopMenuItem;
		private System.Windows.Forms.MenuItem BlinkMenuItem;
		private System.Windows.Forms.MenuItem CountUpMenuItem;
		private System.Windows.Forms.MenuItem FontMenuItem;
		private System.Windows.Forms.MenuItem OpacityMenuItem;
		private System.Windows.Forms.MenuItem OpacityModeMenuItem;
		private System.Windows.Forms.MenuItem HideBorderMenuItem;
		private System.Windows.Forms.MenuItem Opacity100;
		private System.Windows.Forms.MenuItem Opacity75;
		private System.Windows.Forms.MenuItem Opacity50;
		private System.Windows.Forms.MenuItem Opacity25;
		private System.Windows.Forms.MenuItem Opacity10;
		private System.Windows.Forms.MenuItem Opacity5;
		private System.Windows.Forms.MenuItem ConstantOpacity;
		private System.Windows.Forms.MenuItem ProportionalOpacity;
		private System.Windows.Forms.MenuItem AboutMenuItem;
		private System.Windows.Forms.MenuItem AboutSeparator;
		private System.Windows.Forms.MenuItem RestartMenuItem;
		/// <summary>
		/// Zero means no hide threshold; otherwise the minimized window is restored once the
		/// remaining time drops below it.
		/// </summary>
		TimeSpan hideTime = TimeSpan.Zero;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.MenuItem SoundSeparator;
		private System.Windows.Forms.MenuItem ChooseSoundMenuItem;
		private DateTime start;
		/// <summary>
		/// The time as last chosen, kept unchanged by pauses so a Restart timeout counts the full
		/// time again.
		/// </summary>
		private TimeSpan chosenInterval;
		private System.Windows.Forms.MenuItem StartMenuItem;
		/// <summary>
		/// Set by Pause so that the next Start resumes the current mode instead of starting a new
		/// countdown.
		/// </summary>
		private bool paused = false;
		SoundPlayer sp = new SoundPlayer();
		private System.Windows.Forms.MenuItem NoSoundMenuItem;
		private System.Windows.Forms.MenuItem EditTimeSeparator;
		private System.Windows.Forms.MenuItem EditTimesMenuItem;
		private System.Windows.Forms.MenuItem PauseMenuItem;
		private System.Windows.Forms.MenuItem HideUntil10MenuItem;
		private System.Windows.Forms.MenuItem HideUntil30MenuItem;
		private System.Windows.Forms.MenuItem AlwaysOnTopMenuItem;
		private TimerMode timerMode;

		/// <summary>
		/// Settings can only be replaced by removing and re-adding the key; the file is written on
		/// every call, so each option change is saved at once.
		/// </summary>
		private void SaveConfigString(string name, string value)
		{
			// Open App.Config of executable
			System.Configuration.Configuration config =
				ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

			// remove the existing key since we can't change the value
			// even if it's not there, no error occurs
			config.AppSettings.Settings.Remove(name);

			// add the new key
			config.AppSettings.Settings.Add(name, value);

			// Save the configuration file.
			config.Save(ConfigurationSaveMode.Modified);
		}

		private string LoadConfigString(string name)
		{
			// Open App.Config of executable
			System.Configuration.Configuration config =
				ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

			// A missing key gives null, which the option getters treat as a parse failure and
			// replace with their default.
			if (config.AppSettings.Settings[name] == null)
			return null;
			return config.AppSettings.Settings[name].Value;
		}

		private bool HideBorderOption {
			get {
				try
				{
					// With no stored value, ToLower throws and the catch returns the default, as
					// it does for any text bool.Parse rejects.
					return bool.Parse(LoadConfigString("hideBorder").ToLower());
				}
				catch
				{
					return false;
				}
			}
			set {
				SaveConfigString("hideBorder", value.ToString());
				HideBorderMenuItem.Checked = value;
				if (value) 
					this.FormBorderStyle = FormBorderStyle.None;
				else
					this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

				// The border style changes the outer size needed for the same client area, so the
				// form is sized again.
				SetFormSize();
			}
		}
		private bool AlwaysOnTopOption {
			get {
				try
				{
					return bool.Parse(LoadConfigString("alwaysOnTop").ToLower());
				}
				catch
				{
					return true;
				}
			}
			set {
				SaveConfigString("alwaysOnTop", value.ToString());
				AlwaysOnTopMenuItem.Checked = value;
				this.TopMost = value;
			}
		}
		private Font TimeFontOption {
			get {
				try
				{
					// Stored as name|size|style, where style is FontStyle's text such as "Bold,
					// Italic", e.g. "Arial|48|Bold, Italic".
					string[] fs = LoadConfigString("font").Split('|');
					string name = fs[0];
					float size = float.Parse(fs[1]);
					FontStyle style = FontStyle.Regular;
					// Splitting on both comma and space leaves empty parts for ", "; those match
					// no style name and are skipped.
					string[] styles = fs[2].Split(new char[]{',',' '});
					foreach (string s in styles)
					{
						if (s == "Bold")
							style |= FontStyle.Bold;
						else if (s == "Italic")
							style |= FontStyle.Italic;
						else if (s == "Strikeout")
							style |= FontStyle.Strikeout;
						else if (s == "Underline")
							style |= FontStyle.Underline;
					}

					return new Font(name, size, style);
				}
				catch
				{
					// Any missing field or parse error keeps the label's current font.
					return this.Time.Font;
				}

			}
			set {
				// Writes the format the getter parses; the style text is what FontStyle.ToString
				// gives for combined flags.
				string val = value.FontFamily.Name + "|" + value.Size.ToString() + "|" + value.Style.ToString();
				SaveConfigString("font", val);
				this.Time.Font = value;
				SetFormSize();
			}
		}
		private TimeoutMode TimeoutModeOption {
			get {
				try
				{
					return (TimeoutMode)int.Parse(LoadConfigString("timeoutOption"));
				}
				catch
				{
					return TimeoutMode.Stop;
				}
			}
			set {
				SaveConfigString("timeoutOption", ((int)value).ToString());
				// The check marks follow the mode read back from the config just written, with
				// exactly one of the four items checked.
				switch(TimeoutModeOption) {
					case TimeoutMode.Blink:
						CountUpMenuItem.Checked = false;
						RestartMenuItem.Checked = false;
						BlinkMenuItem.Checked = true;
						StopMenuItem.Checked = false;
						break;
					case TimeoutMode.CountUp:
						BlinkMenuItem.Checked = false;
						RestartMenuItem.Checked = false;
						CountUpMenuItem.Checked = true;
						StopMenuItem.Checked = false;
						break;
					case TimeoutMode.Restart:
						CountUpMenuItem.Checked = false;
						BlinkMenuItem.Checked = false;
						RestartMenuItem.Checked = true;
						StopMenuItem.Checked = false;
						break;
					case TimeoutMode.Stop: default:
						BlinkMenuItem.Checked = false;
						CountUpMenuItem.Checked = false;
						RestartMenuItem.Checked = false;
						StopMenuItem.Checked = true;
						break;
				}
			}
		}
		private OpacityMode OpacityModeOption {
			get {
				try
				{
					return (OpacityMode)int.Parse(LoadConfigString("opacityMode"));
				}
				catch
				{
					return OpacityMode.Fixed;
				}
			}
			set {
				SaveConfigString("opacityMode", ((int)value).ToString());
				switch(value) {
					case OpacityMode.Proportional:
						ProportionalOpacity.Checked = true;
						break;
					case OpacityMode.Fixed: default:
						ConstantOpacity.Checked = true;
						break;
				}
			}
		}
		/// <summary>
		/// Stored as a fraction from 0 to 1; 0.75 matches the form's designer opacity.
		/// </summary>
		private double OpacityOption {
			get {
				try
				{
					return double.Parse(LoadConfigString("opacity"));
				}
				catch
				{
					return .75;
				}
			}
			set {
				SaveConfigString("opacity", value.ToString());
				// Exactly one percentage item is checked; a value matching none of 1, .5, .25, .1
				// or .05 checks the 75% item.
				if (value == 1) {
					Opacity100.Checked = true;
					Opacity50.Checked = false;
					Opacity25.Checked = false;
					Opacity10.Checked = false;
					Opacity75.Checked = false;
				}
				else if (value == 0.5) {
					Opacity100.Checked = false;
					Opacity50.Checked = true;
					Opacity25.Checked = false;
					Opacity10.Checked = false;
					Opacity75.Checked = false;
				}
				else if (value == .25) {
					Opacity100.Checked = false;
					Opacity50.Checked = false;
					Opacity25.Checked = true;
					Opacity10.Checked = false;
					Opacity75.Checked = false;
				}
				else if (value == .1) {
					Opacity100.Checked = false;
					Opacity50.Checked = false;
					Opacity25.Checked = false;
					Opacity10.Checked = true;
					Opacity75.Checked = false;
				}
				else {
					Opacity100.Checked = false;
					Opacity50.Checked = false;
					Opacity25.Checked = false;
					Opacity10.Checked = false;
					Opacity75.Checked = true;
				}
				Opacity5.Checked = (value == .05);
				if (Opacity5.Checked)
					Opacity75.Checked = false;
				// Applied from the value read back from the config, the same source the tick
				// handler uses for proportional fading.
				this.Opacity = this.OpacityOption;
			}
		}
		private string TimeoutSoundOption {
			get {
				string value = LoadConfigString("timeoutSound");
				if (value == null)
				{
					// With no sound saved yet, the system notify.wav is used if it exists; otherwise
					// no sound plays. An empty value is "No sound".
					string file = Environment.SystemDirectory + @"\..\Media\notify.wav";
					if (File.Exists(file))
						return file;
					return "";
				}
				else
					return value;
			}
			set {
				SaveConfigString("timeoutSound", value);
				if (string.IsNullOrEmpty(value)) {
					ChooseSoundMenuItem.Checked = false;
					NoSoundMenuItem.Checked = true;
				}
				else {
					ChooseSoundMenuItem.Checked = true;
					NoSoundMenuItem.Checked = false;
				}
			}
		}
		/// <summary>
		/// Accepts one to three minute digits and exactly two second digits, e.g. "5:07" or
		/// "120:00", but not "5:7" or "1000:00".
		/// </summary>
		private static Regex timeValidator = new Regex(@"^(\d{1,3}):(\d{2,2})$", RegexOptions.Compiled);
		private string TimesOption {
			get {
				string times = LoadConfigString("times");
				if (string.IsNullOrEmpty(times))
					return defaultTimes;
				else
					return times;
			}
			set {
				string[] times = value.Split(',');
				// A list over maxTimes entries is rejected as a whole and the defaults are applied
				// instead; Split never gives zero entries.
				if (times.Length > maxTimes || times.Length == 0) {
					MessageBox.Show("Error: invalid time options. Restoring default.");
					this.TimesOption = defaultTimes;
					return;
				}
				// Room for one item per time plus the separator and "Edit times..." item that
				// always close the submenu.
				MenuItem[] menuItems = new MenuItem[times.Length + 2];
				int i;
				for (i = 0; i < times.Length; i++) {
					// Any invalid entry rejects the whole list before anything is saved, so a
					// partly applied menu never occurs.
					TimeSpan interval = this.ConvertTimeString(times[i]);
					if (interval == TimeSpan.MinValue) {
						MessageBox.Show("Error: invalid time options. Restoring default.");
						this.TimesOption = defaultTimes;
						return;
					}

					menuItems[i] = new MenuItem();
					menuItems[i].Index = i;
					// The item text is normalised, e.g. "05:00" shows as "5:00"; SetTime later
					// parses this text back.
					menuItems[i].Text = BuildTimeString(interval);
					menuItems[i].Click += new EventHandler(this.SetTime);
				}
				// After the loop i equals times.Length, the first slot after the time items.
				menuItems[i] = this.EditTimeSeparator;
				menuItems[i + 1] = this.EditTimesMenuItem;
				this.SetTimeMenuItem.MenuItems.Clear();
				this.SetTimeMenuItem.MenuItems.AddRange(menuItems);
				SaveConfigString("times", value);
			}
		}
		private Point PositionOption {
			get {
				try
				{
					string[] loadedPosition = LoadConfigString("position").Split(',');
					Point retValue = new Point(int.Parse(loadedPosition[0]), int.Parse(loadedPosition[1]));
					// Only the right and bottom edges are limited, so a saved point that would
					// push the window off the primary screen is pulled back, e.g. X 1900 with
					// width 200 on a 1920-wide screen becomes 1720.
					if (retValue.X > Screen.PrimaryScreen.Bounds.Width - this.Width)
						retValue.X = Screen.PrimaryScreen.Bounds.Width - this.Width;
					if (retValue.Y > Screen.PrimaryScreen.Bounds.Height - this.Height)
						retValue.Y = Screen.PrimaryScreen.Bounds.Height - this.Height;
					return retValue;
				}
				catch
				{
					// Without a stored position the window goes to the top-right corner of the
					// primary screen.
					return new Point(Screen.PrimaryScreen.Bounds.Width - this.Width, 0);
				}
			}
			set {
				SaveConfigString("position", value.X.ToString() + "," + value.Y.ToString());
				this.Location = value;
			}
		}

		private bool isFirst = true;
		private Point prevLeftClick;
		private bool toBlock = false;

		/// <summary>
		/// The form starts on a 30-minute countdown, and stored options then replace the defaults.
		/// </summary>
		public MainForm()
		{
			this.InitializeComponent();
			this.SetTime("30:00");
			this.SetFormSize();
			this.LoadOptions();
		}

		/// <summary>
		/// Each self-assignment reads the stored or default value and runs the setter to apply and
		/// save it; position comes last because its getter clamps against the form size that the
		/// font and border setters have just set.
		/// </summary>
		private void LoadOptions()
		{
			this.TimesOption = this.TimesOption;
			this.TimeoutSoundOption = this.TimeoutSoundOption;
			this.TimeFontOption = this.TimeFontOption;
			this.TimeoutModeOption = this.TimeoutModeOption;
			this.OpacityOption = this.OpacityOption;
			this.OpacityModeOption = this.OpacityModeOption;
			this.HideBorderOption = this.HideBorderOption;
			this.AlwaysOnTopOption = this.AlwaysOnTopOption;
			this.PositionOption = this.PositionOption;
		}
		/// <summary>
		/// The label auto-sizes to its text and font, so the form's outer size is set to the label
		/// plus whatever the border and title bar take.
		/// </summary>
		private void SetFormSize() {
			int borderWidth = this.Width - this.ClientSize.Width;
			int borderHeight = this.Height - this.ClientSize.Height;
			this.Width = Time.Width + borderWidth;
			this.Height = Time.Height + borderHeight;
			this.SetTitle();
		}

		private void SetTitle() {
			// Below this width the short title is used.
			if (this.Width < 184) // ugly hard-coding
				this.Text = "PPTimer";
			else
				this.Text = "Pocket Presentation Timer";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			// The sound player is not held in components, so it is disposed here separately.
			sp.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Time = new System.Windows.Forms.Label();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.StartMenuItem = new System.Windows.Forms.MenuItem();
			this.PauseMenuItem = new System.Windows.Forms.MenuItem();
			this.SetTimeMenuItem = new System.Windows.Forms.MenuItem();
			this.EditTimeSeparator = new System.Windows.Forms.MenuItem();
			this.EditTimesMenuItem = new System.Windows.Forms.MenuItem();
			this.HideMenuItem = new System.Windows.Forms.MenuItem();
			this.HideUntil1MenuItem = new System.Windows.Forms.MenuItem();
			this.HideUntil5MenuItem = new System.Windows.Forms.MenuItem();
			this.HideUntil10MenuItem = new System.Windows.Forms.MenuItem();
			this.HideUntil15MenuItem = new System.Windows.Forms.MenuItem();
			this.HideUntil30MenuItem = new System.Windows.Forms.MenuItem();
			this.OpacitySeparator = new System.Windows.Forms.MenuItem();
			this.OpacityMenuItem = new System.Windows.Forms.MenuItem();
			this.Opacity100 = new System.Windows.Forms.MenuItem();
			this.Opacity75 = new System.Windows.Forms.MenuItem();
			this.Opacity50 = new System.Windows.Forms.MenuItem();
			this.Opacity25 = new System.Windows.Forms.MenuItem();
			this.Opacity10 = new System.Windows.Forms.MenuItem();
			this.Opacity5 = new System.Windows.Forms.MenuItem();
			this.OpacityModeMenuItem = new System.Windows.Forms.MenuItem();
			this.ConstantOpacity = new System.Windows.Forms.MenuItem();
			this.ProportionalOpacity = new System.Windows.Forms.MenuItem();
			this.TimeoutMenuItem = new System.Windows.Forms.MenuItem();
			this.StopMenuItem = new System.Windows.Forms.MenuItem();
			this.BlinkMenuItem = new System.Windows.Forms.MenuItem();
			this.CountUpMenuItem = new System.Windows.Forms.MenuItem();
			this.RestartMenuItem = new System.Windows.Forms.MenuItem();
			this.SoundSeparator = new System.Windows.Forms.MenuItem();
			this.ChooseSoundMenuItem = new System.Windows.Forms.MenuItem();
			this.NoSoundMenuItem = new System.Windows.Forms.MenuItem();
			this.FontMenuItem = new System.Windows.Forms.MenuItem();
			this.AlwaysOnTopMenuItem = new System.Windows.Forms.MenuItem();
			this.HideBorderMenuItem = new System.Windows.Forms.MenuItem();
			this.AboutSeparator = new System.Windows.Forms.MenuItem();
			this.AboutMenuItem = new System.Windows.Forms.MenuItem();
			this.ExitMenuItem = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// Time
			// 
			this.Time.AutoSize = true;
			this.Time.BackColor = System.Drawing.SystemColors.Control;
			this.Time.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Time.Font = new System.Drawing.Font("Times New Roman", 48F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Time.Location = new System.Drawing.Point(0, 0);
			this.Time.Name = "Time";
			this.Time.Size = new System.Drawing.Size(177, 73);
			this.Time.TabIndex = 0;
			this.Time.Text = "30:00";
			this.Time.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.Time.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			// 
			// fontDialog1
			// 
			this.fontDialog1.ShowApply = true;
			this.fontDialog1.Apply += new System.EventHandler(this.fontDialog1_Apply);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.StartMenuItem,
            this.PauseMenuItem,
            this.SetTimeMenuItem,
            this.HideMenuItem,
            this.OpacitySeparator,
            this.OpacityMenuItem,
            this.TimeoutMenuItem,
            this.FontMenuItem,
            this.AlwaysOnTopMenuItem,
            this.HideBorderMenuItem,
            this.AboutSeparator,
            this.AboutMenuItem,
            this.ExitMenuItem});
			// 
			// StartMenuItem
			// 
			this.StartMenuItem.Index = 0;
			this.StartMenuItem.Text = "&Start";
			this.StartMenuItem.Click += new System.EventHandler(this.StartMenuItem_Click);
			// 
			// PauseMenuItem
			// 
			this.PauseMenuItem.Enabled = false;
			this.PauseMenuItem.Index = 1;
			this.PauseMenuItem.Text = "&Pause";
			this.PauseMenuItem.Click += new System.EventHandler(this.PauseMenuItem_Click);
			// 
			// SetTimeMenuItem
			// 
			this.SetTimeMenuItem.Index = 2;
			this.SetTimeMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.EditTimeSeparator,
            this.EditTimesMenuItem});
			this.SetTimeMenuItem.Text = "Set &time";
			// 
			// EditTimeSeparator
			// 
			this.EditTimeSeparator.Index = 0;
			this.EditTimeSeparator.Text = "-";
			// 
			// EditTimesMenuItem
			// 
			this.EditTimesMenuItem.Index = 1;
			this.EditTimesMenuItem.Text = "&Edit times...";
			this.EditTimesMenuItem.Click += new System.EventHandler(this.EditTimesMenuItem_Click);
			// 
			// HideMenuItem
			// 
			this.HideMenuItem.Enabled = false;
			this.HideMenuItem.Index = 3;
			this.HideMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.HideUntil1MenuItem,
            this.HideUntil5MenuItem,
            this.HideUntil10MenuItem,
            this.HideUntil15MenuItem,
            this.HideUntil30MenuItem});
			this.HideMenuItem.Text = "&Hide until";
			// 
			// HideUntil1MenuItem
			// 
			this.HideUntil1MenuItem.Index = 0;
			this.HideUntil1MenuItem.Text = "1 minute remaining";
			this.HideUntil1MenuItem.Click += new System.EventHandler(this.SetHideTime);
			// 
			// HideUntil5MenuItem
			// 
			this.HideUntil5MenuItem.Index = 1;
			this.HideUntil5MenuItem.Text = "5 minutes remaining";
			this.HideUntil5MenuItem.Click += new System.EventHandler(this.SetHideTime);
			// 
			// HideUntil10MenuItem
			// 
			this.HideUntil10MenuItem.Index = 2;
			this.HideUntil10MenuItem.Text = "10 minutes remaining";
			this.HideUntil10MenuItem.Click += new System.EventHandler(this.SetHideTime);
			// 
			// HideUntil15MenuItem
			// 
			this.HideUntil15MenuItem.Index = 3;
			this.HideUntil15MenuItem.Text = "15 minutes remaining";
			this.HideUntil15MenuItem.Click += new System.EventHandler(this.SetHideTime);
			// 
			// HideUntil30MenuItem
			// 
			this.HideUntil30MenuItem.Index = 4;
			this.HideUntil30MenuItem.Text = "30 minutes remaining";
			this.HideUntil30MenuItem.Click += new System.EventHandler(this.SetHideTime);
			// 
			// OpacitySeparator
			// 
			this.OpacitySeparator.Index = 4;
			this.OpacitySeparator.Text = "-";
			// 
			// OpacityMenuItem
			// 
			this.OpacityMenuItem.Index = 5;
			this.OpacityMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Opacity100,
            this.Opacity75,
            this.Opacity50,
            this.Opacity25,
            this.Opacity10,
            this.Opacity5,
            this.OpacityModeMenuItem});
			this.OpacityMenuItem.Text = "&Opacity";
			// 
			// Opacity100
			// 
			this.Opacity100.Index = 0;
			this.Opacity100.Text = "100%";
			this.Opacity100.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// Opacity75
			// 
			this.Opacity75.Index = 1;
			this.Opacity75.Text = "75%";
			this.Opacity75.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// Opacity50
			// 
			this.Opacity50.Index = 2;
			this.Opacity50.Text = "50%";
			this.Opacity50.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// Opacity25
			// 
			this.Opacity25.Index = 3;
			this.Opacity25.Text = "25%";
			this.Opacity25.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// Opacity10
			// 
			this.Opacity10.Index = 4;
			this.Opacity10.Text = "10%";
			this.Opacity10.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// Opacity5
			// 
			this.Opacity5.Index = 5;
			this.Opacity5.Text = "5%";
			this.Opacity5.Click += new System.EventHandler(this.Opacity_Click);
			// 
			// OpacityModeMenuItem
			// 
			this.OpacityModeMenuItem.Index = 6;
			this.OpacityModeMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ConstantOpacity,
            this.ProportionalOpacity});
			this.OpacityModeMenuItem.Text = "&During countdown";
			// 
			// ConstantOpacity
			// 
			this.ConstantOpacity.Index = 0;
			this.ConstantOpacity.Text = "&Selected opacity";
			this.ConstantOpacity.Click += new System.EventHandler(this.ConstantOpacity_Click);
			// 
			// ProportionalOpacity
			// 
			this.ProportionalOpacity.Index = 1;
			this.ProportionalOpacity.Text = "&Fade into selected opacity";
			this.ProportionalOpacity.Click += new System.EventHandler(this.ProportionalOpacity_Click);
			// 
			// TimeoutMenuItem
			// 
			this.TimeoutMenuItem.Index = 6;
			this.TimeoutMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.StopMenuItem,
            this.BlinkMenuItem,
            this.CountUpMenuItem,
            this.RestartMenuItem,
            this.SoundSeparator,
            this.ChooseSoundMenuItem,
            this.NoSoundMenuItem});
			this.TimeoutMenuItem.Text = "O&n timeout";
			// 
			// StopMenuItem
			// 
			this.StopMenuItem.Index = 0;
			this.StopMenuItem.Text = "&Stop";
			this.StopMenuItem.Click += new System.EventHandler(this.StopMenuItem_Click);
			// 
			// BlinkMenuItem
			// 
			this.BlinkMenuItem.Index = 1;
			this.BlinkMenuItem.Text = "&Blink";
			this.BlinkMenuItem.Click += new System.EventHandler(this.BlinkMenuItem_Click);
			// 
			// CountUpMenuItem
			// 
			this.CountUpMenuItem.Index = 2;
			this.CountUpMenuItem.Text = "&Count up";
			this.CountUpMenuItem.Click += new System.EventHandler(this.CountUpMenuItem_Click);
			// 
			// RestartMenuItem
			// 
			this.RestartMenuItem.Index = 3;
			this.RestartMenuItem.Text = "&Restart";
			this.RestartMenuItem.Click += new System.EventHandler(this.RestartMenuItem_Click);
			// 
			// SoundSeparator
			// 
			this.SoundSeparator.Index = 4;
			this.SoundSeparator.Text = "-";
			// 
			// ChooseSoundMenuItem
			// 
			this.ChooseSoundMenuItem.Index = 5;
			this.ChooseSoundMenuItem.Text = "&Play sound...";
			this.ChooseSoundMenuItem.Click += new System.EventHandler(this.ChooseSoundMenuItem_Click);
			// 
			// NoSoundMenuItem
			// 
			this.NoSoundMenuItem.Index = 6;
			this.NoSoundMenuItem.Text = "&No sound";
			this.NoSoundMenuItem.Click += new System.EventHandler(this.NoSoundMenuItem_Click);
			// 
			// FontMenuItem
			// 
			this.FontMenuItem.Index = 7;
			this.FontMenuItem.Text = "&Font...";
			this.FontMenuItem.Click += new System.EventHandler(this.FontMenuItem_Click);
			// 
			// AlwaysOnTopMenuItem
			// 
			this.AlwaysOnTopMenuItem.Index = 8;
			this.AlwaysOnTopMenuItem.Text = "&Always on top";
			this.AlwaysOnTopMenuItem.Click += new System.EventHandler(this.AlwaysOnTopMenuItem_Click);
			// 
			// HideBorderMenuItem
			// 
			this.HideBorderMenuItem.Index = 9;
			this.HideBorderMenuItem.Text = "&Hide border";
			this.HideBorderMenuItem.Click += new System.EventHandler(this.HideBorderMenuItem_Click);
			// 
			// AboutSeparator
			// 
			this.AboutSeparator.Index = 10;
			this.AboutSeparator.Text = "-";
			// 
			// AboutMenuItem
			// 
			this.AboutMenuItem.Index = 11;
			this.AboutMenuItem.Text = "&About...";
			this.AboutMenuItem.Click += new System.EventHandler(this.AboutMenuItem_Click);
			// 
			// ExitMenuItem
			// 
			this.ExitMenuItem.Index = 12;
			this.ExitMenuItem.Text = "E&xit";
			this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// openFileDialog
			// 
			this.openFileDialog.AddExtension = false;
			this.openFileDialog.Filter = ".wav files|*.wav|All files|*.*";
			this.openFileDialog.Title = "Select a sound file";
			// 
			// MainForm
			// 
			this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.ClientSize = new System.Drawing.Size(200, 94);
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.Time);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Opacity = 0.75;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Pocket Presentation Timer";
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.Move += new System.EventHandler(this.MainForm_Move);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Previews the font on the clock without saving it; only OK in FontMenuItem_Click stores
		/// it.
		/// </summary>
		private void fontDialog1_Apply(object sender, System.EventArgs e)
		{
			Time.Font = fontDialog1.Font;
		}

		private void ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void FontMenuItem_Click(object sender, System.EventArgs e)
		{
			// Opens the dialog on the stored font, which falls back to the label's font if none is
			// stored.
			this.fontDialog1.Font = this.TimeFontOption;
			if (fontDialog1.ShowDialog() != DialogResult.OK)
				return;
			this.TimeFontOption = fontDialog1.Font;
		}

		private void PlayTimeoutSound() {
			// An empty setting means "No sound" was chosen or no default sound file was found.
			if (string.IsNullOrEmpty(this.TimeoutSoundOption))
				return;
			try {
				sp.SoundLocation = TimeoutSoundOption;
				// SoundPlayer loads and plays without blocking the tick; load or play errors are
				// shown to the user instead of stopping the timer.
				sp.Play();
			}
			catch(Exception e) {
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Elapsed time comes from the clock against start, not from counting ticks, so the display
		/// stays right even when ticks arrive late.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			switch(this.timerMode) {
				case TimerMode.CountDown:
					TimeSpan runningTime = DateTime.Now - this.start;
					// At timeout the display shows 0:00 and the sound plays once before the chosen
					// timeout behaviour takes over.
					if (runningTime > this.interval) {
						this.PlayTimeoutSound();
						this.UpdateTime(TimeSpan.Zero);
						switch(this.TimeoutModeOption) {
							case TimeoutMode.Blink:
								// Blinking toggles the label four times a second until a new time
								// is set, which puts the interval back to 1000.
								this.timer1.Interval = 250;
								this.timerMode = TimerMode.Blink;
								this.Time.ForeColor = Color.Red;
								break;
							case TimeoutMode.Stop:
								this.timer1.Enabled = false;
								this.Time.ForeColor = Color.Red;
								break;
							case TimeoutMode.CountUp:
								this.start = DateTime.Now;
								// Counting up shows the time since start less the interval, which a
								// pause shrinks by the time counted, so a resume goes on from it.
								this.interval = TimeSpan.Zero;
								this.Time.ForeColor = Color.Red;
								this.timerMode = TimerMode.CountUp;
								break;
							case TimeoutMode.Restart:
								this.start = DateTime.Now;
								// Restart counts down the chosen time again, also after a pause
								// shortened the interval.
								this.interval = this.chosenInterval;
								this.timerMode = TimerMode.CountDown;
								this.UpdateTime(this.interval);
								break;
						}
					}
					else {
						TimeSpan displayInterval = this.interval - runningTime;
						// E.g. with "Hide until 5 minutes" the minimized window is restored at the
						// first tick showing less than 5:00 remaining.
						if (this.hideTime != TimeSpan.Zero && displayInterval < this.hideTime 
							&& this.WindowState == FormWindowState.Minimized) {
							this.WindowState = FormWindowState.Normal;
						}
						this.UpdateTime(displayInterval);
						if (this.OpacityModeOption == OpacityMode.Proportional) {
							// The fraction of the countdown already run, from 0 to 1, so the
							// window fades in toward the chosen opacity: at 75% opacity and
							// halfway through, opacity is 0.375.
							float factor = ((float)runningTime.TotalMilliseconds)/(float)(this.interval.TotalMilliseconds);
							this.Opacity = this.OpacityOption * factor;
						}
					}
					break;
				case TimerMode.CountUp:
					this.UpdateTime(DateTime.Now - this.start - this.interval);
					break;
				case TimerMode.Blink:
					this.Time.Visible = !Time.Visible;
					break;
			}
			// The text width changes as digits change, e.g. "10:00" to "9:59", so the form is
			// sized again each tick.
			this.SetFormSize();
		}

		private void UpdateTime(TimeSpan interval)
		{
			Time.Text = this.BuildTimeString(interval);
		}

		/// <summary>
		/// Hours are folded into minutes and seconds are padded to two digits, e.g. 1 h 30 min 5 s
		/// gives "90:05".
		/// </summary>
		private string BuildTimeString(TimeSpan interval) {
			string seconds;
			if (interval.Seconds < 10)
				seconds = "0" + interval.Seconds.ToString();
			else
				seconds = interval.Seconds.ToString();
			return interval.Hours*60 + interval.Minutes + ":" + seconds;
		}

		private void SetHideTime(object sender, System.EventArgs e)
		{
			// Uses the number before the first space of the item text, e.g. "15 minutes remaining"
			// gives 15 minutes.
			string text = ((MenuItem)sender).Text;
			text = text.Substring(0, text.IndexOf(" "));
			hideTime = new TimeSpan(0, int.Parse(text), 0);
			WindowState = FormWindowState.Minimized;
		}

		private void SetTime(object sender, System.EventArgs e)
		{
			// The text of a preset time item is the normalised time string that TimesOption built.
			this.SetTime(((MenuItem)sender).Text);
		}
		private void SetTime(string time)
		{
			// The interval and chosen time are both reset, so any earlier pause or count-up state
			// is discarded.
			interval = chosenInterval = ConvertTimeString(time);
			Time.Text = time;
			timer1.Enabled = false;
			// A pause before the new time is set must not carry over, so Start counts it down.
			paused = false;
			// Undoes the faster blink rate, hidden label and red text that a timeout may have
			// left.
			timer1.Interval = 1000;
			Time.Visible = true;
			StartMenuItem.Enabled = true;
			PauseMenuItem.Enabled = false;
			HideMenuItem.Enabled = false;
			Time.ForeColor = Color.Black;
			hideTime = TimeSpan.Zero;
			SetFormSize();
		}

		/// <summary>
		/// Returns TimeSpan.MinValue when the text does not match; callers test for that value
		/// instead of catching an exception.
		/// </summary>
		private TimeSpan ConvertTimeString(string time)
		{
			Match match = timeValidator.Match(time);
			if (!match.Success)
				return TimeSpan.MinValue;
			int minutes = Convert.ToInt32(match.Groups[1].Value);
			int seconds = Convert.ToInt32(match.Groups[2].Value);
			// Only seconds above 60 are rejected, e.g. "10:75" returns MinValue.
			if (seconds > 60)
				return TimeSpan.MinValue;
			return new TimeSpan(0, minutes, seconds);
		}

		private void StopMenuItem_Click(object sender, System.EventArgs e)
		{
			this.TimeoutModeOption = TimeoutMode.Stop;
		}

		private void BlinkMenuItem_Click(object sender, System.EventArgs e)
		{
			this.TimeoutModeOption = TimeoutMode.Blink;
		}

		private void CountUpMenuItem_Click(object sender, System.EventArgs e)
		{
			this.TimeoutModeOption = TimeoutMode.CountUp;
		}

		private void RestartMenuItem_Click(object sender, System.EventArgs e)
		{
			this.TimeoutModeOption = TimeoutMode.Restart;
		}

		private void StartMenuItem_Click(object sender, System.EventArgs e)
		{
			this.StartMenuItem.Enabled = false;
			this.PauseMenuItem.Enabled = true;
			this.HideMenuItem.Enabled = true;
			this.timer1.Enabled = true;
			// Start always restarts the clock; after a pause interval already holds only what
			// remained.
			this.start = DateTime.Now;
			if (!this.paused)
				this.timerMode = TimerMode.CountDown;
			else
				this.paused = false;
		}

		private void PauseMenuItem_Click(object sender, System.EventArgs e)
		{
			// E.g. a 10:00 countdown paused after 3 minutes keeps 7:00, which the next Start
			// counts from the new start.
			this.interval -= DateTime.Now - this.start;
			this.paused = true;
			this.timer1.Enabled = false;
			this.PauseMenuItem.Enabled = false;
			this.HideMenuItem.Enabled = false;
			this.StartMenuItem.Enabled = true;
		}

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space) {
				// Space starts or pauses depending on which of those menu items is enabled.
				if (this.PauseMenuItem.Enabled)
					PauseMenuItem_Click(null, null);
				else
					StartMenuItem_Click(null, null);
			}
		}

		private void Opacity_Click(object sender, System.EventArgs e)
		{
			string text = ((MenuItem)sender).Text;
			// Reads the number before "%" in the item text, e.g. "25%" gives 0.25.
			text = text.Substring(0, text.IndexOf("%"));
			this.OpacityOption = double.Parse(text) * .01;
		}

		private void ProportionalOpacity_Click(object sender, System.EventArgs e)
		{
			ConstantOpacity.Checked = false;
			ProportionalOpacity.Checked = true;
			this.OpacityModeOption = OpacityMode.Proportional;
		}

		private void ConstantOpacity_Click(object sender, System.EventArgs e)
		{
			ConstantOpacity.Checked = true;
			ProportionalOpacity.Checked = false;
			this.OpacityModeOption = OpacityMode.Fixed;
		}

		private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				// The first move with the left button down only records the anchor point;
				// releasing the button resets this.
				if (isFirst) {
					prevLeftClick = new Point(e.X, e.Y);
					isFirst = false;
				}
				else {
					// The window moves only on every other event, while the reference point is
					// updated on each one.
					if (!toBlock)
						Location = new Point(Location.X + e.X - prevLeftClick.X, Location.Y + e.Y - prevLeftClick.Y);
					prevLeftClick = new Point(e.X, e.Y);
					toBlock = !toBlock;
				}

			}
			else {
				isFirst = true;
			}
		}

		private void HideBorderMenuItem_Click(object sender, System.EventArgs e)
		{
			this.HideBorderOption = !this.HideBorderOption;
		}

		private void AboutMenuItem_Click(object sender, System.EventArgs e)
		{
			// The dialog is disposed when it closes.
			using (AboutDialog dlg = new AboutDialog())
			{
				dlg.BuildLabel.Text = "Build " + Application.ProductVersion;
				dlg.ShowDialog(this);
			}
		}

		private void ChooseSoundMenuItem_Click(object sender, System.EventArgs e)
		{
			// The file dialog opens on the Windows Media folder next to the system directory.
			this.openFileDialog.InitialDirectory = Environment.SystemDirectory + @"\..\Media";
			if (openFileDialog.ShowDialog() != DialogResult.OK)
				return;
			try {
				// The chosen file is played first and saved only if that succeeds, so a file that
				// fails to load is never stored.
				sp.SoundLocation = openFileDialog.FileName;
				sp.Play();
				this.TimeoutSoundOption = openFileDialog.FileName;
			}
			catch(Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}

		private void NoSoundMenuItem_Click(object sender, System.EventArgs e)
		{
			// An empty string is stored rather than removing the key, since a missing key brings
			// back the default sound.
			this.TimeoutSoundOption = "";
		}

		private void EditTimesMenuItem_Click(object sender, System.EventArgs e)
		{
			using (TimeEditor dlg = new TimeEditor())
			{
				// Shows one time per line; the joined text is split again on '\n' and trimmed,
				// which also removes the '\r' of each line.
				dlg.TimesTextBox.Text = this.TimesOption.Replace(",", "\r\n");
				string[] lines;
				StringBuilder sb;
				// The dialog is shown again after each rejected entry until the list is valid or
				// the user cancels.
				while (true) {
					if (dlg.ShowDialog() == DialogResult.Cancel)
						return;
					string text = dlg.TimesTextBox.Text;
					lines = text.Split('\n');
					if (lines.Length > maxTimes)
						MessageBox.Show("Please enter no more than " + maxTimes + " time values");
					else {
						sb = new StringBuilder();
						bool atLeastOne = false;
						for (int i = 0; i < lines.Length; i++) {
							if (atLeastOne)
								sb.Append(",");
							else 
								atLeastOne = true;
							// An empty or blank line fails the time pattern and rejects the whole
							// list.
							lines[i] = lines[i].Trim();
							TimeSpan interval = this.ConvertTimeString(lines[i]);
							if (interval == TimeSpan.MinValue) {
								string line = lines[i];
								if (line.Length > 10)
									line = line.Substring(0, 10) + "...";
								MessageBox.Show("Invalid time \"" + line + "\"");
								sb = null;
								break;
							}
							// Each entry is normalised before saving, e.g. "05:00" is stored as
							// "5:00".
							sb.Append(this.BuildTimeString(interval));
						}
						if (sb != null)
							break;
					}
				}
				// The setter rebuilds the "Set time" submenu and saves the list.
				this.TimesOption = sb.ToString();
			}
		}

		private void MainForm_Shown(object sender, System.EventArgs e)
		{
			// The form is sized again once shown, when its border size has been applied.
			this.SetFormSize();
		}

		private void AlwaysOnTopMenuItem_Click(object sender, System.EventArgs e)
		{
			this.AlwaysOnTopOption = !this.AlwaysOnTopOption;
		}

		private void MainForm_Move(object sender, System.EventArgs e)
		{
			// Every move, including drags and the position applied at startup, writes the position
			// to the config.
			this.PositionOption = this.Location;
		}
	}
}
