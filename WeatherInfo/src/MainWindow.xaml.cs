/*
 * Hosts the main view model in a chromeless window and adds a tray icon with Open, Update and Exit
 * menu items. Clicking the tray icon shows or hides the window, and a middle click starts an
 * update. Closing the window only hides it unless Exit was chosen. Each ForecastUpdated event from
 * the view model redraws the tray icon and tooltip with the current temperature. The Loaded
 * handler shows the icon and starts view model initialization.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using CyvaRia;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using WeatherInfo.Properties;
using WinForms = System.Windows.Forms;

namespace WeatherInfo
{
	/// <summary>
	///   Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : ChromelessWindow
	{
		public MainViewModel ViewModel => DataContext as MainViewModel;

		private readonly WinForms.NotifyIcon notifyIcon = new WinForms.NotifyIcon();
		private readonly IconImage iconImage;
		private bool exitRequested;

		/// <summary>
		/// ViewModel is read just after InitializeComponent, so the DataContext must already be a
		/// MainViewModel at that point.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			var contextMenu = new WinForms.ContextMenu();
			var menuOpen = new WinForms.MenuItem { Text = "Open" };
			menuOpen.Click += ContextMenu_Open_Click;
			contextMenu.MenuItems.Add(menuOpen);

			var menuUpdate = new WinForms.MenuItem { Text = "Update" };
			menuUpdate.Click += ContextMenu_Update_Click;
			contextMenu.MenuItems.Add(menuUpdate);

			// A WinForms menu item whose text is "-" is drawn as a separator.
			var separator = new WinForms.MenuItem { Text = "-" };
			contextMenu.MenuItems.Add(separator);

			var menuExit = new WinForms.MenuItem { Text = "Exit" };
			menuExit.Click += (sender, args) =>
			{
				Exit();
			};
			contextMenu.MenuItems.Add(menuExit);

			iconImage = new IconImage
			{
				BckColor = Settings.Default.TrayBackground,
				FgColor = Settings.Default.TrayColor,
				Font = Settings.Default.TrayFont,
				IsTransparent = Settings.Default.TrayIsTransparent,
				UseDegreeSymbol = Settings.Default.ShowDegree,
			};

			notifyIcon.ContextMenu = contextMenu;

			notifyIcon.Click += NotifyIconOnClick;
			ViewModel.ForecastUpdated += ForecastUpdated;
		}

		/// <summary>
		/// A right click returns early and leaves the context menu to handle it. A middle click
		/// runs an update. Any other click, or a click without mouse arguments, toggles the
		/// window's visibility.
		/// </summary>
		private async void NotifyIconOnClick(object sender, EventArgs args)
		{
			if (args is WinForms.MouseEventArgs mea)
			{
				if (mea.Button == WinForms.MouseButtons.Right)
					return;

				if (mea.Button == WinForms.MouseButtons.Middle)
				{
					await ViewModel.Update();
					return;
				}
			}

			if (Visibility == Visibility.Hidden)
			{
				Visibility = Visibility.Visible;
				Activate();
			}
			else
			{
				Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// The tray colours and font are read from settings again each time, because the settings
		/// dialog also raises this event after changes. "N0" rounds to a whole number, so 21.6 is
		/// shown as "22". Stale data shows "NA" without a degree sign.
		/// </summary>
		private void ForecastUpdated()
		{
			iconImage.BckColor = Settings.Default.TrayBackground;
			iconImage.FgColor = Settings.Default.TrayColor;
			iconImage.Font = Settings.Default.TrayFont;
			iconImage.IsTransparent = Settings.Default.TrayIsTransparent;

			if (ViewModel.ValidData)
			{
				iconImage.UseDegreeSymbol = Settings.Default.ShowDegree;
				iconImage.Text = ViewModel.CurrentWeatherData.Temperature.ToString("N0");
			}
			else
			{
				iconImage.UseDegreeSymbol = false;
				iconImage.Text = "NA";
			}

			notifyIcon.Icon = iconImage.Ico;
			var tip = $@"WeatherInfo - {ViewModel.CurrentStation.GeoName}: {iconImage.Text}";
			// The tray refuses a tooltip of more than 63 characters.
			notifyIcon.Text = tip.Length > 63 ? tip.Substring(0, 63) : tip;
		}

		/// <summary>
		/// The flag lets MainWindow_OnClosing allow the close during shutdown. The icon is hidden
		/// first so it does not stay in the tray.
		/// </summary>
		private void Exit()
		{
			exitRequested = true;
			notifyIcon.Visible = false;
			Application.Current.Shutdown((int)ExitCodes.NormalExit);
		}

		public static System.Globalization.CultureInfo CurrentCulture => System.Threading.Thread.CurrentThread
			.CurrentCulture;

		private void ContextMenu_Open_Click(object sender, EventArgs e)
		{
			if (Visibility == Visibility.Hidden)
				Visibility = Visibility.Visible;

			Activate();
		}

		private async void ContextMenu_Update_Click(object sender, EventArgs e)
		{
			await ViewModel.Update();
		}

		/// <summary>
		/// Initialize is async void and is not awaited, so the window is registered with the
		/// navigation manager before the first fetch finishes.
		/// </summary>
		private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (Settings.Default.StartMinimized)
				Visibility = Visibility.Hidden;

			notifyIcon.Icon = iconImage.Ico;
			notifyIcon.Visible = true;
			ViewModel.Initialize();
			App.NavigationManager.MainWindow = this;
		}

		private void MainWindow_OnClosing(object sender, CancelEventArgs e)
		{
			if (!exitRequested)
			{
				Visibility = Visibility.Hidden;
				e.Cancel = true;
			}
		}

		private void ExitButton_OnClick(object sender, RoutedEventArgs e)
		{
			Exit();
		}

		/// <summary>
		/// Only the "Val" column, compared without regard to case, gets a fixed width and wrapping
		/// text.
		/// </summary>
		private void CurrentDataGrid_OnAutoGeneratingColumn(object sender, AutoGeneratingColumnArgs e)
		{
			if (!string.Equals(e.Column.MappingName, @"Val", StringComparison.InvariantCultureIgnoreCase)) return;

			if (e.Column is GridTextColumn c)
			{
				c.Width = 208;
				c.TextWrapping = TextWrapping.Wrap;
			}
		}

		private void CurrentDataGrid_OnQueryRowHeight(object sender, QueryRowHeightEventArgs e)
		{
			// Only row index 2 is resized, and only when its content needs more than 24 pixels.
			if (e.RowIndex != 2)
				return;
			if (((SfDataGrid) sender).GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(),
				    out var autoSize) && autoSize > 24)
			{
				e.Height = autoSize;
				e.Handled = true;
			}
		}
	}
}
