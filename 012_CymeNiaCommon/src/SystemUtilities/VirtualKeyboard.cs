/*
 * Shows and hides the TabTip on-screen keyboard and keeps a target window clear of it. Show starts
 * a fresh TabTip process, waits for the keyboard window, then shrinks and moves the window above
 * the keyboard's rectangle. A 500 ms timer then polls until the keyboard disappears and restores
 * the saved window state. The first Show also writes TabTip registry values, which are put back
 * when the application's main window closes. Window lookups try the legacy window class first and
 * then the 1709 parent/child window pair.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.Threading;
using CymeNia.Common.Wpf;
using Microsoft.Win32;
using Timer = System.Timers.Timer;

namespace CymeNia.Common.SystemUtilities
{
	[UsedImplicitly]
	public class VirtualKeyboard : IVirtualKeyboard
	{
		/// <summary>
		/// System-command message and close command posted to the keyboard window by Hide.
		/// </summary>
		const uint WmSysCommand = 0x0112;
		const int ScClose = 0xF060;

		const string TabTipWindowParentClass1709 = "ApplicationFrameWindow";
		const string TabTipWindowClass1709 = "Windows.UI.Core.CoreWindow";
		const string TabTipWindowCaption1709 = "Microsoft Text Input Application";

		const string VirtualKeyboardExeRelativePath = "Common Files\\Microsoft Shared\\ink\\TabTip.exe";
		const string TabTipWindowName = "IPTip_Main_Window";
		const string TabTipProcessName = "TabTip";
		const string TabTipRegistryPath = "Software\\Microsoft\\TabletTip\\1.7";

		const string EnableCompatibilityKeyboardName = "EnableCompatibilityKeyboard";
		const string KeyboardLayoutPreferenceName = "KeyboardLayoutPreference";
		const int PreferredEnableCompatibilityKeyboardValue = 1;
		const int PreferredKeyboardLayoutPreferenceValue = 2;

		/// <summary>
		/// In milliseconds; used both as the close-polling period and as the delay between
		/// window-handle lookup attempts.
		/// </summary>
		const int IsKeyboardClosedCheckInterval = 500;
		const int GetKeyboardWindowHandleMaxAttemptCount = 10;

		readonly IEnvironmentInfoService _environmentInfoService;
		readonly ILauncher _launcher;
		readonly IApplicationDispatcher _applicationDispatcher;
		readonly IWpfMeasureManager _wpfMeasureManager;
		/// <summary>
		/// Height of the whole virtual screen in pixels; it spans every monitor, not just the one
		/// holding the window.
		/// </summary>
		readonly int _screenHeight;

		/// <summary>
		/// Snapshot taken before the window is resized. It is cleared after Restore so a later
		/// timer tick or Hide does not restore twice.
		/// </summary>
		ApplicationState _previousWindowState;
		readonly Timer _isKeyboardClosedTimer;

		/// <summary>
		/// Becomes false once the main window starts closing; this stops all further window
		/// adjustment and state restoring.
		/// </summary>
		bool _isMainWindowActive;
		bool _isFirstKeyboardAppearance;
		/// <summary>
		/// Tells MainWindowOnClosing whether to write the original compatibility value back or
		/// delete the value it created.
		/// </summary>
		bool _doesCompatibilityKeyboardValueExist;
		int _currentCompatibilityKeyboardValue;
		int _currentKeyboardLayoutValue;
		bool _wasRegistryChanged;

		public bool IsShown { get; private set; }

		public event EventHandler Showing;
		public event EventHandler Hidden;

		public VirtualKeyboard(IEnvironmentInfoService environmentInfoService, ILauncher launcher, IApplicationDispatcher applicationDispatcher, IWpfMeasureManager wpfMeasureManager)
		{
			_environmentInfoService = environmentInfoService;
			_launcher = launcher;
			_applicationDispatcher = applicationDispatcher;
			_wpfMeasureManager = wpfMeasureManager;

			_screenHeight = System.Windows.Forms.SystemInformation.VirtualScreen.Height;

			_isKeyboardClosedTimer = new Timer
			{
				Interval = IsKeyboardClosedCheckInterval
			};
			_isKeyboardClosedTimer.Elapsed += IsKeyboardClosedTimerOnElapsed;

			_isFirstKeyboardAppearance = true;
			_isMainWindowActive = true;
		}

		/// <summary>
		/// Async void, so failures are caught here rather than by callers. A catchable failure is
		/// logged, and HideKeyboard resets IsShown and raises Hidden.
		/// </summary>
		public async void Show(Window targetWindow)
		{
			try
			{
				if (IsShown)
				{
					return;
				}

				// Set before any awaits so a second Show that arrives while this one is still
				// waiting returns early.
				IsShown = true;

				if (_isFirstKeyboardAppearance)
				{
					ConfigureStandardKeyboardLayout();

					Application.Current.MainWindow.Closing += MainWindowOnClosing;

					_isFirstKeyboardAppearance = false;
				}

				// Stops polling from an earlier Show so it cannot see the relaunch gap as a closed
				// keyboard.
				if (_isKeyboardClosedTimer.Enabled)
				{
					_isKeyboardClosedTimer.Stop();
				}

				LaunchTabTipProcess();

				_applicationDispatcher.Invoke(() => Showing.RaiseEvent(this));

				var keyboardRectangleResult = await GetKeyboardWindowRectangleAsync();
				// If no keyboard rectangle is found, IsShown stays true and polling is not
				// started.
				if (!keyboardRectangleResult.IsSuccessful)
				{
					return;
				}

				var keyboardRectangle = keyboardRectangleResult.Result;
				AdjustWindowToKeyboard(keyboardRectangle, targetWindow);

				_isKeyboardClosedTimer.Start();
			}
			catch (Exception ex)
			{
				if (!ex.IsCatchableExceptionType())
				{
					throw;
				}

				LoggerContext.Current.LogError("Failed to start TabTip.exe", ex);
				HideKeyboard();
			}
		}

		/// <summary>
		/// Finds the keyboard window (retrying for up to 11 attempts), asks it to close, then
		/// restores the window and raises Hidden. Lookup or post failures are only logged.
		/// </summary>
		public async void Hide()
		{
			if (!IsShown)
			{
				return;
			}

			try
			{
				var keyboardWindowHandle = await GetKeyboardWindowHandleAsync(() =>
				{
					var legacyHandle = GetKeyboardWindowHandleLegacy();
					return legacyHandle != IntPtr.Zero ? legacyHandle : GetKeyboardWindowHandle1709();
				});
				NativeMethods.PostMessage(keyboardWindowHandle, WmSysCommand, ScClose, 0);

				RestoreAppStateAndHideKeyboard();
			}
			catch (Exception ex)
			{
				if (!ex.IsCatchableExceptionType())
				{
					throw;
				}

				LoggerContext.Current.LogError("Failed to close TabTip.exe", ex);
			}
		}

		public void Close()
		{
			KillAllTabTipProcesses();
		}

		/// <summary>
		/// Any running instance is killed first, so each Show starts from a newly launched process.
		/// </summary>
		void LaunchTabTipProcess()
		{
			if (_launcher.CheckIfLaunched(TabTipProcessName))
			{
				KillAllTabTipProcesses();
			}

			var virtualKeyboardPath = Path.Combine(_environmentInfoService.ProgramFilesDirectory, VirtualKeyboardExeRelativePath);
			_launcher.LaunchFile(virtualKeyboardPath, null, false, true);
		}

		/// <summary>
		/// Resizes the window so its bottom edge sits on the keyboard's top edge. If the window
		/// shrinks by itself within 200 ms of MinHeight being cleared, that result is kept and
		/// nothing else is done.
		/// </summary>
		async void AdjustWindowToKeyboard(NativeMethods.Rect keyboardRectangle, Window targetWindow)
		{
			if (!_isMainWindowActive)
			{
				return;
			}

			_previousWindowState = new ApplicationState(targetWindow);

			// Any window state change, such as maximizing, hides the keyboard; OnHidden removes
			// both handlers when Hidden is raised.
			targetWindow.StateChanged += TargetWindowOnStateChanged;
			Hidden += OnHidden;

			// Cleared so that a later MaxHeight smaller than the old minimum can take effect.
			targetWindow.MinHeight = 0;
			if (await CheckIfWindowAdjustsItselfAsync(targetWindow, w => w.ActualHeight, GetAdjustedMainWindowHeightAsync))
			{
				return;
			}

			await AdjustWindowTopAsync(targetWindow, keyboardRectangle);
			if (!NativeMethods.GetWindowRect(new WindowInteropHelper(targetWindow).Handle, out var previousWindowRectangle))
			{
				return;
			}

			// Example: a 1080 px screen and a 300 px keyboard give a bottom of 780. A window whose
			// top is at 100 then gets 680 px, converted to WPF units plus the top resize border.
			var windowBottom = _screenHeight - keyboardRectangle.Height;
			var visibleWindowHeight = windowBottom - previousWindowRectangle.Top;
			targetWindow.MaxHeight = _wpfMeasureManager.ConvertYAxisPixelsToWpfUnits(visibleWindowHeight) + SystemParameters.WindowResizeBorderThickness.Top;

			// Runs a second time because the new MaxHeight can shrink the window and change how
			// much it still overlaps the keyboard.
			await AdjustWindowTopAsync(targetWindow, keyboardRectangle);

			void OnHidden(object s, EventArgs e)
			{
				targetWindow.StateChanged -= TargetWindowOnStateChanged;
				Hidden -= OnHidden;
			}
		}

		/// <summary>
		/// Moves a non-maximized window up by the amount it overlaps the keyboard, clamped to the
		/// work-area top. This is skipped if the window moves by itself within 200 ms.
		/// </summary>
		async Task AdjustWindowTopAsync(Window targetWindow, NativeMethods.Rect keyboardRectangle)
		{
			if (targetWindow.WindowState == WindowState.Maximized)
			{
				return;
			}

			if (await CheckIfWindowAdjustsItselfAsync(targetWindow, w => w.Top, GetAdjustedWindowTopAsync))
			{
				return;
			}

			// Example: Top 400 and height 500 put the bottom at 900. With the keyboard top at 780
			// this gives 120, so Top becomes 280. A negative result means there is no overlap.
			var keyboardDistanceFromWindowBottom = (targetWindow.Top + targetWindow.ActualHeight) - _wpfMeasureManager.ConvertYAxisPixelsToWpfUnits(keyboardRectangle.Top);
			if (keyboardDistanceFromWindowBottom < 0)
			{
				return;
			}

			var windowTopAdjustment = targetWindow.Top - keyboardDistanceFromWindowBottom;
			var workAreaTop = SystemParameters.WorkArea.Top;
			targetWindow.Top = windowTopAdjustment < workAreaTop ? workAreaTop : windowTopAdjustment;
		}

		void TargetWindowOnStateChanged(object sender, EventArgs e)
		{
			((Window)sender).StateChanged -= TargetWindowOnStateChanged;
			Hide();
		}

		/// <summary>
		/// A missing key or value reads as -1, which never matches the preferred values, so the
		/// values are written in that case.
		/// </summary>
		void ConfigureStandardKeyboardLayout()
		{
			_doesCompatibilityKeyboardValueExist = TryGetTabTipRegistryValue(EnableCompatibilityKeyboardName, out _currentCompatibilityKeyboardValue);
			TryGetTabTipRegistryValue(KeyboardLayoutPreferenceName, out _currentKeyboardLayoutValue);
			if (_currentCompatibilityKeyboardValue == PreferredEnableCompatibilityKeyboardValue && _currentKeyboardLayoutValue == PreferredKeyboardLayoutPreferenceValue)
			{
				_wasRegistryChanged = false;
				return;
			}

			SetTabTipRegistryValue(EnableCompatibilityKeyboardName, PreferredEnableCompatibilityKeyboardValue);
			SetTabTipRegistryValue(KeyboardLayoutPreferenceName, PreferredKeyboardLayoutPreferenceValue);

			_wasRegistryChanged = true;

			// Running instances are ended so the next launch starts with the new values.
			KillAllTabTipProcesses();
		}

		/// <summary>
		/// Runs on a timer thread, so window restoring is sent to the dispatcher. The keyboard
		/// counts as open if either lookup finds it.
		/// </summary>
		void IsKeyboardClosedTimerOnElapsed(object sender, ElapsedEventArgs e)
		{
			if (GetIsKeyboardOpen())
			{
				return;
			}

			_isKeyboardClosedTimer.Stop();
			RestoreAppStateAndHideKeyboard();
		}

		static bool GetIsKeyboardOpen()
		{
			return GetIsKeyboardOpen1709() || GetIsKeyboardOpenLegacy();
		}

		static bool GetIsKeyboardOpen1709()
		{
			return GetKeyboardWindowHandle1709() != IntPtr.Zero;
		}

		static bool GetIsKeyboardOpenLegacy()
		{
			var hWnd = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, TabTipWindowName, null);
			if (hWnd == IntPtr.Zero)
			{
				return false;
			}

			var windowStyle = GetWindowStyle(hWnd);

			// Open means the window has the visible style bit set and the disabled bit clear.
			return windowStyle.HasFlag(WindowStyle.Visible) && !windowStyle.HasFlag(WindowStyle.Disabled);
		}

		static WindowStyle GetWindowStyle(IntPtr wnd)
		{
			return (WindowStyle)NativeMethods.GetWindowLong(wnd, NativeMethods.GwlStyle);
		}

		/// <summary>
		/// Uses the legacy window if it gives a rectangle; otherwise searches for the 1709 window.
		/// Each search retries through GetKeyboardWindowHandleAsync.
		/// </summary>
		static async Task<OperationResult<NativeMethods.Rect>> GetKeyboardWindowRectangleAsync()
		{
			var legacyResult = await GetKeyboardWindowRectangleLegacyAsync();
			if (legacyResult.IsSuccessful)
			{
				return legacyResult.Result;
			}

			var result1709 = await GetKeyboardWindowRectangle1709Async();
			return result1709;
		}

		static async Task<OperationResult<NativeMethods.Rect>> GetKeyboardWindowRectangleLegacyAsync()
		{
			var hWnd = await GetKeyboardWindowHandleAsync(GetKeyboardWindowHandleLegacy);
			// A zero handle from exhausted retries makes GetWindowRect fail, so this path reports
			// failure.
			if (!NativeMethods.GetWindowRect(hWnd, out var keyboardRectangle))
			{
				return OperationResult<NativeMethods.Rect>.CreateUnsuccessful();
			}

			if (keyboardRectangle.Height == 0)
			{
				//If keyboard can't adjust to layout
				return OperationResult<NativeMethods.Rect>.CreateUnsuccessful();
			}

			return keyboardRectangle;
		}

		static async Task<OperationResult<NativeMethods.Rect>> GetKeyboardWindowRectangle1709Async()
		{
			var hWnd = await GetKeyboardWindowHandleAsync(GetKeyboardWindowHandle1709);
			if (hWnd == IntPtr.Zero)
			{
				return OperationResult<NativeMethods.Rect>.CreateUnsuccessful();
			}

			return NativeMethods.GetWindowRect(hWnd, out var keyboardRectangle)
				? keyboardRectangle
				: OperationResult<NativeMethods.Rect>.CreateUnsuccessful();
		}

		void RestoreAppStateAndHideKeyboard()
		{
			_applicationDispatcher.BeginInvoke((Action)RestorePreviousApplicationState);

			HideKeyboard();
		}

		/// <summary>
		/// Runs through the dispatcher because the timer and Hide can reach this off the UI thread.
		/// </summary>
		void RestorePreviousApplicationState()
		{
			if (!_isMainWindowActive || _previousWindowState == null)
			{
				return;
			}

			_previousWindowState.Restore();
			_previousWindowState = null;
		}

		void MainWindowOnClosing(object sender, CancelEventArgs e)
		{
			// Stops further adjustment and polling before the registry values are put back.
			_isMainWindowActive = false;
			_isKeyboardClosedTimer.Stop();

			if (!_wasRegistryChanged)
			{
				return;
			}

			if (_doesCompatibilityKeyboardValueExist)
			{
				SetTabTipRegistryValue(EnableCompatibilityKeyboardName, _currentCompatibilityKeyboardValue);
			}
			else
			{
				RemoveTabTipRegistryValue(EnableCompatibilityKeyboardName);
			}

			SetTabTipRegistryValue(KeyboardLayoutPreferenceName, _currentKeyboardLayoutValue);

			KillAllTabTipProcesses();
		}

		/// <summary>
		/// Opens the key for writing. It returns false with -1 when the key or value is missing; a
		/// stored value that is not an int throws on the cast.
		/// </summary>
		static bool TryGetTabTipRegistryValue(string name, out int value)
		{
			using (var hkcu = Registry.CurrentUser)
			using (var tabTipKey = hkcu.OpenSubKey(TabTipRegistryPath, true))
			{
				if (tabTipKey == null)
				{
					value = -1;
					return false;
				}

				var rawValue = tabTipKey.GetValue(name);
				var doesValueExist = rawValue != null;
				value = doesValueExist
					? (int)rawValue
					: -1;

				return doesValueExist;
			}
		}

		static void SetTabTipRegistryValue(string name, object value)
		{
			using (var hkcu = Registry.CurrentUser)
			using (var tabTipKey = hkcu.CreateSubKey(TabTipRegistryPath))
			{
				tabTipKey.SetValue(name, value);
			}
		}

		static void RemoveTabTipRegistryValue(string name)
		{
			using (var hkcu = Registry.CurrentUser)
			using (var tabTipKey = hkcu.OpenSubKey(TabTipRegistryPath, true))
			{
				if (tabTipKey == null)
				{
					return;
				}

				tabTipKey.DeleteValue(name, false);
			}
		}

		static void KillAllTabTipProcesses()
		{
			try
			{
				var runningProcesses = Process.GetProcessesByName(TabTipProcessName);
				foreach (var process in runningProcesses)
				{
					process.Kill();
				}
			}
			catch (Exception ex)
			{
				if (!ex.IsCatchableExceptionType())
				{
					throw;
				}

				LoggerContext.Current.LogError("Failed to stop TabTip.exe", ex);
			}
		}

		/// <summary>
		/// Calls the lookup up to 11 times (the counter runs 0 through 10 inclusive) with a 500 ms
		/// wait after each miss. It returns IntPtr.Zero if every attempt fails.
		/// </summary>
		static Task<IntPtr> GetKeyboardWindowHandleAsync(Func<IntPtr> getKeyboardWindowHandle)
		{
			return Task.Run(async () =>
			{
				var currentAttemptCount = 0;
				var tabTipWindowHandle = IntPtr.Zero;
				while (currentAttemptCount <= GetKeyboardWindowHandleMaxAttemptCount)
				{
					currentAttemptCount++;

					tabTipWindowHandle = getKeyboardWindowHandle();
					if (tabTipWindowHandle != IntPtr.Zero)
					{
						break;
					}

					await Task.Delay(IsKeyboardClosedCheckInterval);
				}

				return tabTipWindowHandle;
			});
		}

		static IntPtr GetKeyboardWindowHandleLegacy()
		{
			return NativeMethods.FindWindow(TabTipWindowName, null);
		}

		/// <summary>
		/// Walks each top-level window of the parent class and returns the first child matching
		/// both the class and the caption. Returns IntPtr.Zero once no parent windows remain.
		/// </summary>
		static IntPtr GetKeyboardWindowHandle1709()
		{
			var hwnd = IntPtr.Zero;

			IntPtr hwndChild;
			do
			{
				hwnd = NativeMethods.FindWindowEx(IntPtr.Zero, hwnd, TabTipWindowParentClass1709, null);

				if (hwnd == IntPtr.Zero)
				{
					return IntPtr.Zero;
				}

				hwndChild = NativeMethods.FindWindowEx(hwnd, IntPtr.Zero, TabTipWindowClass1709, TabTipWindowCaption1709);
			}
			while (hwndChild == IntPtr.Zero);

			return hwndChild;
		}

		void HideKeyboard()
		{
			IsShown = false;
			// Invoked synchronously on the dispatcher so Hidden handlers, such as OnHidden, run on
			// the UI thread.
			_applicationDispatcher.Invoke(() => Hidden.RaiseEvent(this));
		}

		/// <summary>
		/// Reports whether the window changed the given metric by more than 5 units within 200 ms.
		/// On timeout the token is cancelled, which completes the waiting task as cancelled and
		/// removes its event handler.
		/// </summary>
		static async Task<bool> CheckIfWindowAdjustsItselfAsync(Window targetWindow, Func<Window, double> getWindowMetric, Func<Window, CancellationToken, Task<double>> getAdjustedWindowMetric)
		{
			var windowMetricBeforeAdjustment = getWindowMetric(targetWindow);

			var getAdjustedWindowMetricCancellationTokenSource = new CancellationTokenSource();
			var getAdjustedWindowMetricTask = getAdjustedWindowMetric(targetWindow, getAdjustedWindowMetricCancellationTokenSource.Token);
			if (await getAdjustedWindowMetricTask.WithTimeout(200))
			{
				var adjustedWindowMetric = getAdjustedWindowMetricTask.Result;
				if (Math.Abs(windowMetricBeforeAdjustment - adjustedWindowMetric) > 5)
				{
					return true;
				}
			}
			else
			{
				getAdjustedWindowMetricCancellationTokenSource.Cancel();
			}

			return false;
		}

		/// <summary>
		/// Completes with the window's Top at the next LocationChanged; TrySet calls keep a late
		/// event and a cancellation from conflicting.
		/// </summary>
		static Task<double> GetAdjustedWindowTopAsync(Window targetWindow, CancellationToken cancellationToken)
		{
			var getAdjustedWindowTopTaskCompletionSource = new TaskCompletionSource<double>();

			cancellationToken.Register(() =>
			{
				getAdjustedWindowTopTaskCompletionSource.TrySetCanceled();
				targetWindow.LocationChanged -= OnLocationChanged;
			});

			targetWindow.LocationChanged += OnLocationChanged;

			return getAdjustedWindowTopTaskCompletionSource.Task;

			void OnLocationChanged(object s, EventArgs e)
			{
				getAdjustedWindowTopTaskCompletionSource.TrySetResult(targetWindow.Top);
				targetWindow.LocationChanged -= OnLocationChanged;
			}
		}

		static Task<double> GetAdjustedMainWindowHeightAsync(Window targetWindow, CancellationToken cancellationToken)
		{
			var getAdjustedMainWindowHeightTaskCompletionSource = new TaskCompletionSource<double>();

			cancellationToken.Register(() =>
			{
				getAdjustedMainWindowHeightTaskCompletionSource.TrySetCanceled();
				targetWindow.SizeChanged -= OnSizeChanged;
			});

			targetWindow.SizeChanged += OnSizeChanged;

			return getAdjustedMainWindowHeightTaskCompletionSource.Task;

			void OnSizeChanged(object s, SizeChangedEventArgs e)
			{
				// Uses the new height only when the height itself changed; a width-only change
				// reports the current ActualHeight.
				var adjustedHeight = e.HeightChanged
					? e.NewSize.Height
					: targetWindow.ActualHeight;
				getAdjustedMainWindowHeightTaskCompletionSource.TrySetResult(adjustedHeight);
				targetWindow.SizeChanged -= OnSizeChanged;
			}
		}

		/// <summary>
		/// Captures the window's placement and height limits before adjustment so Restore can undo
		/// it. The restored height comes from ActualHeight.
		/// </summary>
		class ApplicationState
		{
			readonly Window _window;
			readonly double _top;
			readonly double _minHeight;
			readonly double _maxHeight;
			readonly double _height;

			public ApplicationState(Window window)
			{
				_window = window;
				_top = window.Top;
				_minHeight = window.MinHeight;
				_maxHeight = window.MaxHeight;
				_height = window.ActualHeight;
			}

			public void Restore()
			{
				_window.Top = _top;
				_window.MinHeight = _minHeight;
				_window.MaxHeight = _maxHeight;
				_window.Height = _height;
			}
		}

		enum WindowStyle : uint
		{
			Disabled = 0x08000000,
			Visible = 0x10000000
		}
	}
}
