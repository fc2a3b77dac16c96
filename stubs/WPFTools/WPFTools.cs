// Stand-in for the WPFTools library, which is not served: the dialogs, filters, controls and tray icon that Trivia Retriever uses.
// TaskbarIcon hands on to H.NotifyIcon.Wpf; IntegerUpDown stands in for the XAML toolkit's control of that name.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

using Tools;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "WPFTools.Controls")]

namespace WPFTools
{
	public static class Dialogues
	{
		/// <summary>
		/// A message box whose buttons follow the type: Question asks Yes/No and runs OnYes or OnNo.
		/// </summary>
		public static void CallDialog(string Message, string Title, DialogType Type, Action OnYes = null, Action OnNo = null, Window Owner = null)
		{
			MessageBoxImage Image = Type == DialogType.Error ? MessageBoxImage.Error
				: Type == DialogType.Exclamation ? MessageBoxImage.Exclamation
				: Type == DialogType.Question ? MessageBoxImage.Question
				: MessageBoxImage.Information;
			MessageBoxButton Buttons = Type == DialogType.Question ? MessageBoxButton.YesNo : MessageBoxButton.OK;
			MessageBoxResult Result = Owner == null ? MessageBox.Show(Message, Title, Buttons, Image) : MessageBox.Show(Owner, Message, Title, Buttons, Image);
			if (Result == MessageBoxResult.Yes)
				OnYes?.Invoke();
			else if (Result == MessageBoxResult.No)
				OnNo?.Invoke();
		}
	}
}

namespace WPFTools.Classes
{
	public static class TextBoxFilterEvents
	{
		/// <summary>
		/// A PreviewTextInput handler that rejects anything but digits.
		/// </summary>
		public static void ForbidNonNumericInput(object Sender, TextCompositionEventArgs E) => E.Handled = !E.Text.All(C => C >= '0' && C <= '9');
	}
}

namespace WPFTools.Controls
{
	public class GlassButton : Button { }

	/// <summary>
	/// A box the user types a whole number into; Value is null when the text is no number, else kept within Minimum and Maximum.
	/// </summary>
	public class IntegerUpDown : TextBox
	{
		public int Minimum { get; set; } = int.MinValue;
		public int Maximum { get; set; } = int.MaxValue;

		public int? Value
		{
			get => int.TryParse(this.Text, out int Number) ? Math.Max(this.Minimum, Math.Min(this.Maximum, Number)) : (int?)null;
			set => this.Text = value?.ToString() ?? string.Empty;
		}
	}
}

namespace WPFTools.Components
{
	public class StrokedText : TextBlock { }
}

namespace WPFTools.TaskbarNotification
{
	public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
	{
		/// <summary>
		/// The icon lives in the application's resources, so it is created here rather than when loaded.
		/// </summary>
		public TaskbarIcon() => this.ForceCreate(false);

		/// <summary>
		/// Shows the balloon until it is closed.
		/// </summary>
		public void ShowCustomBalloon(UIElement Balloon, PopupAnimation Animation) => this.ShowCustomBalloon(Balloon, Animation, null);
	}
}
