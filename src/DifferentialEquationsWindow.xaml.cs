/*
 * Checks the Cauchy problem built in systemBuilder and, if it is valid, opens a closeable tab for
 * it. Each tab's header holds a summary label and a progress bar tied to a new BackgroundWorker,
 * which is handed to the ODEManipulatorControl in the tab. Progress and completion events find
 * their bar through a dictionary keyed by the worker's hash code. Closing a tab cancels a worker
 * that has not finished, removes its entry and disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFSolution.UserControls;
using NumericalData.DifferentialEquations.Data;

namespace WPFSolution
{
	/// <summary>
	/// Interaction logic for DifferentialEquationsWindow.xaml
	/// </summary>
	public partial class DifferentialEquationsWindow : Window
	{
		/// <summary>
		/// Entries are added when a tab header is built and removed when that tab closes.
		/// </summary>
		private Dictionary<Int32, ProgressBar> _progressBarDictionary = new Dictionary<int, ProgressBar>();
		public DifferentialEquationsWindow()
		{
			InitializeComponent();
		}

		public void CloseableTabClose(object sender, RoutedEventArgs e)
		{
			CloseableTabItem item = (CloseableTabItem)sender;
			// This relies on the layout built by CreateTabHeaderContent, where child 0 is the
			// label and child 1 is the progress bar; any other header shape makes the casts throw.
			ProgressBar progressBar = (ProgressBar)((StackPanel)item.Header).Children[1];
			BackgroundWorker worker = progressBar.Tag as BackgroundWorker;
			if (worker != null)
			{
				// The bar is collapsed only on completion, so a visible bar means the worker has
				// not finished and can still be cancelled.
				if (progressBar.Visibility == Visibility.Visible && worker.WorkerSupportsCancellation)
				{
					worker.CancelAsync();
				}
				Int32 hash = worker.GetHashCode();
				// The entry is removed before disposing, so later events from this worker find no
				// bar and are ignored.
				_progressBarDictionary.Remove(hash);
				worker.Dispose();
			}
			mainTab.Items.Remove(item);
		}

		private void solveSystemButton_Click(object sender, RoutedEventArgs e)
		{
			CauchyProblemContainer container = systemBuilder.GetCauchyProblemContainer();
			// An invalid system only shows its message, and no worker or tab is created.
			if (container.SystemIsValid == false)
			{
				createdSystemError.Text = container.StateMessage;
				return;
			}
			container.IsAdaptive = systemBuilder.AdaptiveStepUsed;
			createdSystemError.Text = "";

			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;

			CloseableTabItem tabItem = new CloseableTabItem();
			tabItem.Header = CreateTabHeaderContent(container, worker);
			// The worker is not started in this method; it goes to the control together with the
			// start step and epsilon.
			tabItem.Content = new ODEManipulatorControl(systemBuilder.StartStep,systemBuilder.Epsilon, container,worker);
			tabItem.CloseTab += new RoutedEventHandler(CloseableTabClose);
			
			mainTab.Items.Add(tabItem);
		}

		private StackPanel CreateTabHeaderContent(CauchyProblemContainer container, BackgroundWorker worker)
		{
			StackPanel panel = new StackPanel();
			Label label = new Label();
			label.Content = String.Format("dimensity: {0}\nfrom {1} to {2}\nIsAdaptive {3}",
				container.Expressions.Count, container.TimeIntervalStart,container.TimeIntervalStop,container.IsAdaptive);
			ProgressBar progressBar = new ProgressBar();
			progressBar.IsIndeterminate = false;
			progressBar.Maximum = 100;
			progressBar.Minimum = 0;
			progressBar.Width = 100;
			progressBar.Height = 10;
			progressBar.Tag = worker;
			// Dictionary.Add throws if the same hash code is already present.
			_progressBarDictionary.Add(worker.GetHashCode(), progressBar);
			worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
			panel.Children.Add(label);
			panel.Children.Add(progressBar);
			return panel;
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Int32 hash = sender.GetHashCode();
			ProgressBar bar;
			// TryGetValue is used because the tab, and so its entry, may already be gone.
			if (_progressBarDictionary.TryGetValue(hash, out bar))
			{
				bar.Visibility = Visibility.Collapsed;
			}
		}

		void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Int32 hash = sender.GetHashCode();
			ProgressBar bar;
			if (_progressBarDictionary.TryGetValue(hash, out bar))
			{
				// A collapsed bar is made visible again if progress arrives after completion;
				// ProgressPercentage matches the 0 to 100 range set on the bar.
				if (bar.Visibility == Visibility.Collapsed)
				{
					bar.Visibility = Visibility.Visible;
				}
				bar.Value = e.ProgressPercentage;
			}
		}
	}
}
