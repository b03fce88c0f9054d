/*
 * Counts down once per second from five in a warning window's text, then closes the window.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace RalreLia.Wpf.Assets.Controls
{
	public partial class AppExitWarningWindow : ProjectWindowBase
	{
		private readonly DispatcherTimer _timer;
		private int _countdown = 5;

		public AppExitWarningWindow()
		{
			InitializeComponent();

			_timer = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(1) };
			_timer.Tick += Timer_Tick;
			_timer.Start();
		}

		private void Timer_Tick(object sender, System.EventArgs e)
		{
			// Decrementing before writing makes ticks show 4 to 0, closing on the fifth.
			_countdown--;
			CountdownText.Text = $"{_countdown} seconds.";
			if (_countdown <= 0)
			{
				_timer.Stop();
				Close();
			}
		}
	}
}
