using System.Windows;
using System.Windows.Controls;

namespace WPFSolution.UserControls
{
	/// <summary>
	/// A <see cref="TabItem"/> control that has a close button for 
	/// indicating that the tab will be closed.
	/// </summary>
	[TemplatePart(Name = "PART_Close", Type = typeof(Button))]
	internal class CloseableTabItem : TabItem
	{
		/// <summary>
		/// Identifies the <see cref="CloseTab"/> routed event.
		/// </summary>
		public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
			"CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));

		/// <summary>
		/// Points the default style key at this type so its own theme template, which holds
		/// PART_Close, is applied instead of TabItem's.
		/// </summary>
		static CloseableTabItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(CloseableTabItem), new FrameworkPropertyMetadata(typeof(CloseableTabItem)));
		}

		/// <summary>
		/// Occurs when the user clicks on the Close button of a CloseableTabItem control.
		/// </summary>
		public event RoutedEventHandler CloseTab
		{
			add { AddHandler(CloseTabEvent, value); }
			remove { RemoveHandler(CloseTabEvent, value); }
		}

		/// <summary>
		/// When overridden in a derived class,
		/// is invoked whenever application code 
		///	or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
		///	In simplest terms, this means the method is called just before a UI element 
		///	displays in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The close part is optional: a template without a Button named PART_Close yields a
			// tab with no close action and no error.
			if (GetTemplateChild("PART_Close") is Button closeButton)
			{
				closeButton.Click += closeButton_Click;
			}
		}

		#region Private Methods

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			// Bubbles up so a parent such as the TabControl can remove the tab; this control never
			// removes itself.
			RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
		}

		#endregion
	}
}
